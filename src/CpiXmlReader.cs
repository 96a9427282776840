/*
 * Builds an in-memory CPI model from a CPI XML file. The base reader walks the document and calls
 * the overridden Create* and Close* hooks here, which make each object through ModelFactory and
 * attach it to CPIObjects or to the section held in _currentSection. Nesting is tracked with
 * stacks for containers, BS types, BS items, items and view containers: create hooks push and
 * close hooks pop, so the hooks must arrive in document order. Many hooks get an XML fragment as a
 * string and parse it again with their own XmlReader or XPathNavigator. 3D geometry is built
 * inline on STA threads and on the thread pool otherwise, and OnEndDocument waits for every queued
 * build before reading returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using System.IO;
    using System.Text;
    using CALBETO.Visual.Components.CPI;
    using CALBETO.Visual.Components.CPI.Common;
    using CALBETO.Visual.Components.CPI.Core;
    using CALBETO.Visual.Components.CPI.Xml;
    using CALBETO.Visual.Components.Model.Geometry3D;
    using CALBETO.Visual.Components.Util;
    using CALBETO.Visual.Components.Util.VMP;
    using CALBETO.Visual.Components.Util.Geometry3D;
    using CALBETO.Visual.Components.Model.WorkingSpaces;

    ///<summary>
    /// This class is a specialized class to implement building smart xml file reading functions based on CpiXmlReaderDefault.
    ///</summary>
    public class CpiXmlReader : CpiXmlReaderDefault
    {
        /// <summary>
        /// Shared by all instances; SetGeometryAsCompressedXmlString uses it to turn geometry XML
        /// text into the bytes stored in ICpiGeometryData.
        /// </summary>
        private static ASCIIEncoding _encoding = new ASCIIEncoding();
        /// <summary>
        /// Only a single space splits vertex, color and working-space values, so tabs or line
        /// breaks inside such attributes are not treated as separators.
        /// </summary>
        private static char[] _separator = new char[] { ' ' };

        /// <summary>
        /// Format strings for ReadXMLFileStream; {0} is the path, and {1} is the message of the
        /// exception that was caught.
        /// </summary>
        private static string fileNotFoundInfo = "CPI XML File '{0:s}' not be found";
        private static string parseFileFailed = "reading CPI XML File '{0:s}' failed\n{1:s}";

        /// <summary>
        /// Set by CreateViewContainer to the container created most recently; CreateView adds each
        /// new view to it, so a view belongs to the last view container opened before it.
        /// </summary>
        private IViewContainer _currentViewContainer;
        /// <summary>
        /// The batch that new sync events go into. It holds at most 64 events, the most
        /// WaitHandle.WaitAll accepts at once. Access is guarded by the lock on _syncEvents.
        /// </summary>
        private List<ManualResetEvent> _currentSyncEvents;
        /// <summary>
        /// Namespace URI passed to XPath attribute lookups in the clash, pixmap, stack, report and
        /// logging parsers.
        /// </summary>
        private string _nameSpaceURI = "";
        /// <summary>
        /// CreateContainer pushes and CloseElementContainer pops; the top is the parent of new
        /// containers, geometry objects and generic objects. Reset clears it.
        /// </summary>
        private Stack<IContainer> _containerStack = new Stack<IContainer>();
        /// <summary>
        /// Parent chain for nested BS items; CreateBsItem pushes, CloseElementBsItem pops,
        /// CreateBsSection clears.
        /// </summary>
        private Stack<IBsItem> _bsItemStack = new Stack<IBsItem>();
        /// <summary>
        /// Parent chain for nested BS types; CreateBsType pushes, CloseElementBsType pops,
        /// CreateBsSection clears.
        /// </summary>
        private Stack<IBsType> _bsTypeStack = new Stack<IBsType>();
        /// <summary>
        /// All batches of pending geometry-build events. The list is also the lock object for both
        /// event fields.
        /// </summary>
        private List<List<ManualResetEvent>> _syncEvents = new List<List<ManualResetEvent>>();
        /// <summary>
        /// First exception thrown by a background geometry build. It is written only through
        /// Interlocked and rethrown by FinishBuildingGeometry.
        /// </summary>
        private Exception _buildGeometryError;

        /// <summary>
        /// Uses a new CpiModelFactory and leaves CpiModel unset, so CallPostInit passes a null
        /// model to PostInit.
        /// </summary>
        public CpiXmlReader()
            : base(new CALBETO.Visual.Components.Model.CPI.CpiModelFactory())
        {
        }

        /// <summary>
        /// Uses the given model and makes sure it has a Project, creating one with an empty name
        /// when it has none.
        /// </summary>
        public CpiXmlReader(ICpiModel cpiModel)
            : base(new CALBETO.Visual.Components.Model.CPI.CpiModelFactory())
        {
            this.CpiModel = cpiModel;
            if (this.CpiModel.Project == null)
            {
                this.CpiModel.Project = new CALBETO.Visual.Components.Model.CPI.Project(string.Empty);
            }

        }

        /// <summary>
        /// Uses the caller's factory and leaves CpiModel unset.
        /// </summary>
        public CpiXmlReader(Components.Model.CPI.CpiModelFactory modelFactory)
            : base(modelFactory)
        {
        }

        /// <summary>
        /// Combines the caller's factory with the given model, adding an empty-named Project when
        /// the model has none.
        /// </summary>
        public CpiXmlReader(CALBETO.Visual.Components.CPI.ICpiModel cpiModel, Components.Model.CPI.CpiModelFactory modelFactory)
            : base(modelFactory)
        {
            this.CpiModel = cpiModel;
            if (this.CpiModel.Project == null)
            {
                this.CpiModel.Project = new CALBETO.Visual.Components.Model.CPI.Project(string.Empty);
            }
        }

        /// <summary>
        /// Model handed to PostInit of each object that implements ICpiPostInit.
        /// </summary>
        protected CALBETO.Visual.Components.CPI.ICpiModel CpiModel { get; set; }
        /// <summary>
        /// Same object as the base CPIObjects. OnStartDocument replaces it and Reset clears it,
        /// except in CacheHelperPath mode.
        /// </summary>
        protected CALBETO.Visual.Components.CPI.Common.CpiObjects Objects
        {
            get
            {
                return this.CPIObjects;
            }
        }
        /// <summary>
        /// Exposes _containerStack to derived readers; both names refer to the same stack.
        /// </summary>
        protected Stack<IContainer> ContainerStack
        {
            get
            {
                return this._containerStack;
            }
        }

        /// <summary>
        /// Reads the ctgy element the reader stands on into a category of the given WBS. ID and
        /// rNoPart are required; an empty value returns false before anything is created. The loop
        /// then reads forward, reading pos children and nested ctgy children. Each nested call
        /// consumes its own end tag, so the first end ctgy seen here is this element's own. The
        /// category is added only after all its children were read, so a failing child leaves it
        /// out entirely.
        /// </summary>
        private bool ReadWbsCategory(XmlReader reader, IWbs wbs)
        {
            string id = GetExternalID(reader.GetAttribute("ID"));
            if (string.IsNullOrEmpty(id)) return false;

            string name = reader.GetAttribute("name");
            string rNoPart = reader.GetAttribute("rNoPart");
            if (string.IsNullOrEmpty(rNoPart)) return false;

            var cat = this.ModelFactory.CreateCategoryInstance(id, name);
            cat.RNoPart = rNoPart;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "pos")
                    {
                        // A false result from any child aborts the whole chain, up to
                        // CreateWbsSectionWbs.
                        if (!ReadWbsCategoryPos(reader, cat)) return false;
                    }
                    else if (reader.Name == "ctgy")
                        if (!ReadWbsCategory(reader, cat)) return false;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "ctgy")
                    break;
            }

            // Added last, so the owner gets a category whose positions and subcategories are
            // already complete.
            wbs.AddCategory(cat);

            return true;
        }

        /// <summary>
        /// Same as the WBS overload, except that the finished category is added to a parent
        /// category. Recursion through this overload builds category trees of any depth.
        /// </summary>
        private bool ReadWbsCategory(XmlReader reader, ICategory ctgy)
        {
            string id = this.GetExternalID(reader.GetAttribute("ID"));
            if (string.IsNullOrEmpty(id)) return false;

            string name = reader.GetAttribute("name");
            string rNoPart = reader.GetAttribute("rNoPart");
            if (string.IsNullOrEmpty(rNoPart)) return false;

            var cat = this.ModelFactory.CreateCategoryInstance(id, name);
            cat.RNoPart = rNoPart;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "pos")
                    {
                        if (!ReadWbsCategoryPos(reader, cat)) return false;
                    }
                    else if (reader.Name == "ctgy")
                        if (!ReadWbsCategory(reader, cat)) return false;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "ctgy")
                    break;
            }

            ctgy.AddCategory(cat);

            return true;
        }

        /// <summary>
        /// A position is a leaf built only from attributes. ID and rNoPart are required and an
        /// empty value returns false; name, UP, curr and unit are optional, and UP stays null when
        /// the reader returns none.
        /// </summary>
        private bool ReadWbsCategoryPos(XmlReader reader, ICategory cat)
        {
            string id = GetExternalID(reader.GetAttribute("ID"));
            if (string.IsNullOrEmpty(id)) return false;

            string rNoPart = reader.GetAttribute("rNoPart");
            if (string.IsNullOrEmpty(rNoPart)) return false;

            string name = reader.GetAttribute("name");
            double? up = reader.GetAttributeAsDouble("UP");
            string curr = reader.GetAttribute("curr");
            string unit = reader.GetAttribute("unit");

            var pos = this.ModelFactory.CreatePositionInstance(id, name);
            pos.RNoPart = rNoPart;
            pos.UP = up;
            pos.Unit = unit;
            pos.Currency = curr;

            cat.AddPosition(pos);

            return true;
        }

        /// <summary>
        /// Parses the fragment in prop.Data and fills effort, crew size and equipment on the given
        /// factor. Every start element is visited whatever its depth, so a second effort or
        /// crewSize element overwrites the values of the first. Effort and CrewSize are created on
        /// first use; Equipment is used as the factor already holds it. Crew and equipment counts
        /// are read as Int32 and cast to uint?.
        /// </summary>
        private bool ReadPerformanceFactor(PerformanceFactorProperties prop, IPerformanceFactor ppf)
        {
            XmlReader reader = XmlReader.Create(new StringReader(prop.Data));
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "effort")
                    {
                        if (ppf.Effort == null)
                            ppf.Effort = this.ModelFactory.CreateEffortInstance();
                        ppf.Effort.Min = reader.GetAttributeAsDouble("min");
                        ppf.Effort.Max = reader.GetAttributeAsDouble("max");
                        ppf.Effort.Unit = reader.GetAttribute("unit");
                    }
                    if (reader.Name == "crewSize")
                    {
                        if (ppf.CrewSize == null)
                            ppf.CrewSize = this.ModelFactory.CreateCrewSizeInstance();
                        ppf.CrewSize.Min = (uint?)reader.GetAttributeAsInt32("min");
                        ppf.CrewSize.Max = (uint?)reader.GetAttributeAsInt32("max");
                    }
                    if (reader.Name == "equipment")
                    {
                        ppf.Equipment.Name = reader.GetAttribute("name");
                        ppf.Equipment.Max = (uint?)reader.GetAttributeAsInt32("max");
                        ppf.Equipment.Min = (uint?)reader.GetAttributeAsInt32("min");
                        ppf.Equipment.Description = reader.GetAttribute("desc");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one activity from a string that holds a single activity element as outer XML. The
        /// first Read moves onto that root, whose attributes are taken before the child loop.
        /// Nested activities are cut out with ReadOuterXml and parsed by a recursive call on their
        /// own text, so each call sees only its own subtree and stops at its own end tag.
        /// </summary>
        private IActivity ReadScheduleActivity(string xmls)
        {
            XmlReader reader = XmlReader.Create(new StringReader(xmls));
            reader.Read(); // Move to <activity>
            string id = GetExternalID(reader.GetAttribute("ID"));
            string name = reader.GetAttribute("name");
            string wbs = reader.GetAttribute("wbs");
            string durationString = reader.GetAttribute("duration");
            string refIDString = reader.GetAttribute("refID");
            string visType = reader.GetAttribute("visType");

            IActivity activity = this.ModelFactory.CreateActivityInstance(id, name, wbs);
            if (!string.IsNullOrEmpty(durationString))
            {
                // duration is an xs:duration. For example, "PT1H30M" gives 90 minutes, and "PT90S"
                // gives 1.5, which the int cast truncates to 1.
                TimeSpan duration = XmlConvert.ToTimeSpan(durationString);
                activity.Duration = (int)duration.TotalMinutes;
            }
            if (!string.IsNullOrEmpty(refIDString))
            {
                // When GetExternalID returns empty, RefID keeps its default rather than being set
                // to an empty string.
                string refID = GetExternalID(refIDString);
                if (!string.IsNullOrEmpty(refID)) activity.RefID = refID;
            }

            // Enum.IsDefined matches names with exact case, so an unknown or differently cased
            // visType leaves VisType at its default instead of throwing.
            if ((!string.IsNullOrEmpty(visType)) && (Enum.IsDefined(typeof(EVisualisationType), visType)))
            {
                activity.VisType = (EVisualisationType)Enum.Parse(typeof(EVisualisationType), visType);
            }

            // nextNodeRead skips one Read after ReadOuterXml, which already moved the reader;
            // without it the node that follows a subactivity would be lost.
            bool nextNodeRead = false;
            while (nextNodeRead || reader.Read())
            {
                nextNodeRead = false;
                if (reader.IsStartElement())
                {
                    if (reader.Name == "start")
                    {
                        // Without a date attribute the start element is ignored. The date is read
                        // in local time.
                        string dateString = reader.GetAttribute("date");
                        if (!string.IsNullOrEmpty(dateString))
                        {
                            if (activity.StartDate == null) activity.StartDate = this.ModelFactory.CreateDateTimeGroupInstance();
                            activity.StartDate.Date = XmlConvert.ToDateTime(dateString, XmlDateTimeSerializationMode.Local);
                            // GetAttributeAsDateTime only tests whether a time is present; the
                            // value itself is parsed again with XmlConvert as local time.
                            DateTime? timeDateTime = reader.GetAttributeAsDateTime("time");
                            if (timeDateTime != null)
                                activity.StartDate.Time = XmlConvert.ToDateTime(reader.GetAttribute("time"), XmlDateTimeSerializationMode.Local);
                        }
                    }
                    else if (reader.Name == "end")
                    {
                        string dateString = reader.GetAttribute("date");
                        if (!string.IsNullOrEmpty(dateString))
                        {
                            if (activity.EndDate == null) activity.EndDate = this.ModelFactory.CreateDateTimeGroupInstance();
                            activity.EndDate.Date = XmlConvert.ToDateTime(dateString, XmlDateTimeSerializationMode.Local);
                            DateTime? timeDateTime = reader.GetAttributeAsDateTime("time");
                            if (timeDateTime != null)
                                activity.EndDate.Time = XmlConvert.ToDateTime(reader.GetAttribute("time"), XmlDateTimeSerializationMode.Local);
                        }
                    }
                    else if (reader.Name == "activity")
                    {
                        string subXmlDoc = reader.ReadOuterXml();
                        // ReadOuterXml has already moved to the next node.
                        nextNodeRead = true;
                        IActivity subActivity = this.ReadScheduleActivity(subXmlDoc);
                        if (subActivity != null) activity.AddSubActivity(subActivity);
                    }
                }
                else
                {
                    // The schedule end tag also ends the loop, so a fragment that reaches its
                    // parent's end cannot read past it.
                    if (reader.NodeType == XmlNodeType.EndElement && (reader.Name == "activity" || reader.Name == "schedule"))
                        break;
                }
            }

            return activity;
        }

        /// <summary>
        /// Depth-first search of a type and its subtypes in order. Returns the first type whose ID
        /// equals typeID, or null when none does. A subtype is checked directly before the search
        /// goes into its own subtypes.
        /// </summary>
        private IBsType FindBsTypeByTypeID(IBsType bsType, string typeID)
        {
            IBsType type = null;

            if (bsType.ID == typeID)
                type = bsType;
            else
            {
                foreach (IBsType subType in bsType.SubTypes)
                {
                    if (subType.ID == typeID)
                    {
                        type = subType;
                        break;
                    }
                    else
                    {
                        type = FindBsTypeByTypeID(subType, typeID);
                        if (type != null) break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Builds a clash group from the clashGrp node the navigator stands on, together with its
        /// notes and pixmaps. ID and refID go through GetExternalID. A missing rs gives
        /// EReviewState.NONE; a value that is not an exact enum name makes Enum.Parse throw. A
        /// missing prio is stored as -1.
        /// </summary>
        private CALBETO.Visual.Components.CPI.IClashGroup ParseGroup(System.Xml.XPath.XPathNavigator navigator)
        {

            string id = navigator.GetAttribute("ID", "");
            string name = navigator.GetAttribute("name", "");
            string key = navigator.GetAttribute("key", "");
            string reviewState = navigator.GetAttribute("rs", "");

            CALBETO.Visual.Components.CPI.IClashGroup clashGrp = base.ModelFactory.CreateClashGroupInstance(GetExternalID(id), name);
            clashGrp.SetRefID(GetExternalID(navigator.GetAttribute("refID", "")));

            if (!string.IsNullOrEmpty(reviewState))
                clashGrp.ReviewState = (CALBETO.Visual.Components.CPI.EReviewState)Enum.Parse(typeof(CALBETO.Visual.Components.CPI.EReviewState), reviewState);
            else
                clashGrp.ReviewState = EReviewState.NONE;

            int? prio = navigator.GetAttributeAsInt32("prio", "");
            if (prio != null)
                clashGrp.Priority = prio.Value;
            else
                clashGrp.Priority = -1;
            clashGrp.Key = key;

            // Each note needs a type attribute that names a NoteType. The text is the string value
            // of the note element, which joins all of its text content.
            System.Xml.XPath.XPathNodeIterator noteNodes = navigator.Select("note");
            while (noteNodes.MoveNext())
            {
                CALBETO.Visual.Components.CPI.INote note = base.ModelFactory.CreateNoteInstance();
                note.Type = (CALBETO.Visual.Components.CPI.NoteType)Enum.Parse(typeof(CALBETO.Visual.Components.CPI.NoteType), noteNodes.Current.GetAttribute("type", ""));
                note.Text = noteNodes.Current.ToString();
                note.Created = noteNodes.Current.GetAttributeAsDateTime("created");
                note.Author = noteNodes.Current.GetAttribute("author", "");

                clashGrp.AddNote(note);
            }

            ParsePixmaps(clashGrp, navigator);
            return clashGrp;
        }

        /// <summary>
        /// Reads unit and value from the first child of the node it receives. It then moves that
        /// same navigator to the child's next sibling, so the caller's navigator no longer points
        /// at the node it passed in. The value attribute is required, because a null cast to double
        /// throws.
        /// </summary>
        private CALBETO.Visual.Components.CPI.IEpsValue ParseEpsValue(System.Xml.XPath.XPathNavigator navigator)
        {
            CALBETO.Visual.Components.CPI.IEpsValue epsValue = base.ModelFactory.CreateEpsValueInstance();
            navigator.MoveToFirstChild();
            epsValue.Unit = navigator.GetAttribute("unit", "");
            epsValue.Value = (double)navigator.GetAttributeAsDouble("value", "");
            navigator.MoveToNext();
            return epsValue;
        }

        /// <summary>
        /// Builds a clash from its attributes. The ids of the left and right objects go through
        /// GetExternalID. cs is optional but must be an exact EClashState name when present. Points
        /// and lines are read by ParseClashGraphicData.
        /// </summary>
        private CALBETO.Visual.Components.CPI.IClash ParseClash(System.Xml.XPath.XPathNavigator navigator)
        {
            string id = navigator.GetAttribute("ID", "");
            string name = navigator.GetAttribute("name", "");
            string left = navigator.GetAttribute("L", "");
            string right = navigator.GetAttribute("R", "");
            string clashState = navigator.GetAttribute("cs", "");
            string key = navigator.GetAttribute("key", "");

            CALBETO.Visual.Components.CPI.IClash clash = base.ModelFactory.CreateClashInstance(GetExternalID(id), name);
            clash.IDLeft = GetExternalID(left);
            clash.IDRight = GetExternalID(right);
            clash.Key = key;

            if (!string.IsNullOrEmpty(clashState))
                clash.ClashState = (CALBETO.Visual.Components.CPI.EClashState)Enum.Parse(typeof(CALBETO.Visual.Components.CPI.EClashState), clashState);
            clash.Detected = navigator.GetAttributeAsDateTime("detected");

            ParseClashGraphicData(clash, navigator);
            return clash;
        }

        /// <summary>
        /// nr is required, because the cast of a null int? throws. off is optional and leaves the
        /// factory default when absent.
        /// </summary>
        private ILight ReadLight(System.Xml.XmlReader xmlReader)
        {
            ILight light = base.ModelFactory.CreateLightInstance();
            light.Name = xmlReader.GetAttribute("name");
            light.Nr = (int)xmlReader.GetAttributeAsInt32("nr");
            bool? off = xmlReader.GetAttributeAsBoolean("off");
            if (off != null) light.Off = (bool)off;
            return light;
        }
        /// <summary>
        /// r, g and b are required, since each cast of a null byte? throws. Alpha is optional and
        /// keeps the factory default when absent.
        /// </summary>
        private IColor ReadColor(System.Xml.XmlReader xmlReader)
        {
            IColor color = this.ModelFactory.CreateColorInstance();
            color.G = (byte)xmlReader.GetAttributeAsByte("g");
            color.R = (byte)xmlReader.GetAttributeAsByte("r");
            color.B = (byte)xmlReader.GetAttributeAsByte("b");
            float? attrA = xmlReader.GetAttributeAsFloat("a");
            if (attrA != null) color.A = (float)attrA;
            return color;
        }
        /// <summary>
        /// Returns null when the attribute is missing or empty. A value of only whitespace gives a
        /// vertex with default coordinates. Otherwise the first three space-separated numbers
        /// become X, Y and Z; "1 2.5 -3" gives (1, 2.5, -3), and any further numbers are ignored.
        /// No unit conversion is applied.
        /// </summary>
        private IVertex GetAttributeAsVertex(System.Xml.XmlReader xmlReader, string attrname)
        {
            IVertex vertex = this.ModelFactory.CreateVertexInstance();

            string valueString = xmlReader.GetAttribute(attrname);
            if (!string.IsNullOrEmpty(valueString))
            {
                if (valueString.Trim().Length > 0)
                {
                    string[] valueStrings = valueString.Split(_separator, StringSplitOptions.RemoveEmptyEntries);
                    vertex.X = (double)CpiXmlConvert.ToDouble(valueStrings[0]);
                    vertex.Y = (double)CpiXmlConvert.ToDouble(valueStrings[1]);
                    vertex.Z = (double)CpiXmlConvert.ToDouble(valueStrings[2]);
                }
                return vertex;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The result name is the text of the element. refID goes through GetExternalID. datatype
        /// is normalized only when present; value and quality are optional and keep factory
        /// defaults when absent.
        /// </summary>
        private IResult ParseResult(System.Xml.XPath.XPathNavigator navigator)
        {
            IResult result = this.ModelFactory.CreateResultInstance();
            result.Name = navigator.ToString();
            result.ObjID = this.GetExternalID(navigator.GetAttribute("refID", ""));

            string datatype = navigator.GetAttribute("datatype", "");
            if (!string.IsNullOrEmpty(datatype)) result.DataType = GetNormalizedDataType(datatype);

            double? value = navigator.GetAttributeAsDouble("value", "");
            if (value != null) result.Value = (double)value;

            int? quality = navigator.GetAttributeAsInt32("quality", "");
            if (quality != null) result.Quality = (int)quality;

            return result;
        }

        /// <summary>
        /// Parses an item-data fragment rooted at itemData and appends one formula per
        /// itemData/formula element to the given object, which is also returned. qto and orig are
        /// required booleans. text and var pass through GetStringInstance. PostInit runs after all
        /// results were added, so it sees the complete formula, and only then is the formula added
        /// to the list.
        /// </summary>
        private IItemData AnalyseItemDataData(IItemData itemdata, string XmlData)
        {
            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(XmlReader.Create(new StringReader(XmlData)));
            System.Xml.XPath.XPathNavigator navigator = document.CreateNavigator();

            System.Xml.XPath.XPathNodeIterator formulaNodes = navigator.Select("itemData/formula");
            while (formulaNodes.MoveNext())
            {
                IFormula formula = this.ModelFactory.CreateFormulaInstance();
                formula.Qto = (bool)formulaNodes.Current.GetAttributeAsBoolean("qto", "");
                formula.Orig = (bool)formulaNodes.Current.GetAttributeAsBoolean("orig", "");
                formula.Text = GetStringInstance(formulaNodes.Current.GetAttribute("text", ""));
                formula.Var = GetStringInstance(formulaNodes.Current.GetAttribute("var", ""));

                System.Xml.XPath.XPathNodeIterator resultNodes = formulaNodes.Current.Select("result");
                IResult res;
                while (resultNodes.MoveNext())
                {
                    res = ParseResult(resultNodes.Current);
                    if (res != null) formula.AddResult(res);
                }
                CallPostInit(formula as ICpiPostInit);

                itemdata.FormulaList.Add(formula);
            }
            return itemdata;
        }

        private ICamera ReadCamera(System.Xml.XmlReader xmlReader)
        {
            ICamera camera = this.ModelFactory.CreateCameraInstance();
            ReadCamera(camera, xmlReader);
            return camera;
        }

        /// <summary>
        /// viewAngle and nearPlane are required, since a null cast to double throws. farPlane may
        /// stay null and aspectRatio is optional. projType changes only when non-empty. eye, up and
        /// lookat become null when their attributes are missing.
        /// </summary>
        public void ReadCamera(ICamera camera, System.Xml.XmlReader xmlReader)
        {
            camera.ViewAngle = (double)xmlReader.GetAttributeAsDouble("viewAngle");
            double? attrAspect = xmlReader.GetAttributeAsDouble("aspectRatio");
            if (attrAspect != null) camera.AspectRatio = (double)attrAspect;
            camera.Eye = GetAttributeAsVertex(xmlReader, "eye");
            camera.FarPlane = xmlReader.GetAttributeAsDouble("farPlane");
            camera.NearPlane = (double)xmlReader.GetAttributeAsDouble("nearPlane");
            if (!string.IsNullOrEmpty(xmlReader.GetAttribute("projType"))) camera.ProjType = xmlReader.GetAttribute("projType");
            camera.Up = GetAttributeAsVertex(xmlReader, "up");
            camera.LookAt = GetAttributeAsVertex(xmlReader, "lookat");
        }

        private ISpot ReadSpot(System.Xml.XmlReader xmlReader)
        {
            ISpot spot = this.ModelFactory.CreateSpotInstance();
            ReadSpot(spot, xmlReader);
            return spot;
        }

        /// <summary>
        /// cutoff is required; dir and pos become null when absent.
        /// </summary>
        public void ReadSpot(ISpot spot, System.Xml.XmlReader xmlReader)
        {
            spot.Dir = GetAttributeAsVertex(xmlReader, "dir");
            spot.Cutoff = (double)xmlReader.GetAttributeAsDouble("cutoff");
            spot.Pos = GetAttributeAsVertex(xmlReader, "pos");
        }

        private IPositional ReadPositional(System.Xml.XmlReader xmlReader)
        {
            IPositional position = this.ModelFactory.CreatePositionalInstance();
            ReadPositional(position, xmlReader);
            return position;
        }

        /// <summary>
        /// The as cast gives null when the factory's vertex is not a Geometry3D.Vertex, or when pos
        /// is missing.
        /// </summary>
        public void ReadPositional(IPositional position, System.Xml.XmlReader xmlReader)
        {
            position.Pos = GetAttributeAsVertex(xmlReader, "pos") as CALBETO.Visual.Components.Model.Geometry3D.Vertex;
        }

        private IClpPlane ReadClpPlane(System.Xml.XmlReader xmlReader)
        {
            IClpPlane clpPlane = this.ModelFactory.CreateClpPlaneInstance();
            ReadClpPlane(clpPlane, xmlReader);
            return clpPlane;
        }

        /// <summary>
        /// d is required; n becomes null when absent; off keeps the default when absent.
        /// </summary>
        public void ReadClpPlane(IClpPlane clpPlane, System.Xml.XmlReader xmlReader)
        {
            clpPlane.D = (double)xmlReader.GetAttributeAsDouble("d");
            clpPlane.N = GetAttributeAsVertex(xmlReader, "n");
            bool? off = xmlReader.GetAttributeAsBoolean("off");
            if (off != null) clpPlane.Off = (bool)off;
        }

        /// <summary>
        /// Public counterpart of the inline code in CreateView that fills a directional light's
        /// direction.
        /// </summary>
        public void ReadDirectional(IDirectional dir, System.Xml.XmlReader xmlReader)
        {
            dir.Dir = GetAttributeAsVertex(xmlReader, "dir");
        }

        /// <summary>
        /// Accepts null so that callers can pass obj as ICpiPostInit; objects without the interface
        /// are left alone. PostInit receives CpiModel, which the parameterless constructors leave
        /// unset.
        /// </summary>
        private void CallPostInit(ICpiPostInit cpiPostInitObj)
        {
            if (cpiPostInitObj == null) return;

            cpiPostInitObj.PostInit(this.CpiModel);
        }

        /// <summary>
        /// Parses "r g b" or "r g b a" from one attribute, as in "255 128 0 0.5". At most four
        /// parts are taken. The three channels must convert, since .Value on a null byte? throws.
        /// Alpha is set only when a fourth part exists and converts.
        /// </summary>
        private IColor ParseColor(string colorString)
        {
            IColor color = this.ModelFactory.CreateColorInstance();
            if (color == null) return null;
            string[] arguments = colorString.Split(_separator, 4, StringSplitOptions.RemoveEmptyEntries);
            color.R = CpiXmlConvert.ToByte(arguments[0]).Value;
            color.G = CpiXmlConvert.ToByte(arguments[1]).Value;
            color.B = CpiXmlConvert.ToByte(arguments[2]).Value;
            if (arguments.Length == 4)
            {
                float? fA = CpiXmlConvert.ToFloat(arguments[3]);
                if (fA != null) color.A = (float)fA;
            }
            return color;
        }

        /// <summary>
        /// Creates a 2D or 3D object under the container on top of ContainerStack and registers it
        /// in the current object section's cache, where CreateData3D later finds it by RefID to
        /// attach geometry. The current section must be a CpiObjectSection, or false is returned.
        /// The material is looked up by id first in the section's own material set, then through
        /// ModelMerger, so materials must be read before the objects that refer to them.
        /// </summary>
        protected bool CreateGeometryObject(GeometryObjectProperties prop, Type geoObjectType)
        {
            IContainer container = ContainerStack.Peek();
            if (container == null) return false;

            CpiObjectSection section = _currentSection as CpiObjectSection;
            if (section == null) return false;

            IGeometryObject geoObject = null;

            if (geoObjectType.Equals(typeof(IObject2D)))
            {
                geoObject = ModelFactory.CreateObject2DInstance(prop.ExternalId, prop.Name, prop.UoM);
                if (geoObject != null)
                {
                    container.AddObject2D(geoObject as IObject2D);
                    section.RegisterCacheObject(geoObject);
                }

            }
            if (geoObjectType.Equals(typeof(IObject3D)))
            {
                geoObject = ModelFactory.CreateObject3DInstance(prop.ExternalId, prop.Name, prop.UoM);

                container.AddObject3D(geoObject as IObject3D);
                // Stack enumeration starts at the top, and any composite container among the open
                // ancestors marks the object as belonging to a composite container.
                foreach (var item in _containerStack)
                {
                    if (item.IsComposite)
                    {
                        (geoObject as Object3D).BelongsToCompositeContainer = item.IsComposite;
                        break;
                    }
                }
                section.RegisterCacheObject(geoObject);
            }
            if (geoObject == null) return false;

            if (prop.IsNegative != null)
                geoObject.Negative = prop.IsNegative.Value;
            geoObject.RefID = prop.RefID;
            IMaterial material = null;
            if (prop.MaterialId != null)
            {
                if (_currentSection is ICpiObjectSection)
                {
                    (this._currentSection as ICpiObjectSection).MaterialSection.MaterialSet.TryGetValue(prop.MaterialId, out material);
                }

                // ModelMerger is used only when the section has no material with this id; if
                // neither has one, the object gets a null material.
                if (material == null && ModelMerger != null)
                {
                    material = ModelMerger.GetMergedMaterial(prop.MaterialId);
                }
            }
            geoObject.Material = material;

            // Runs last, so PostInit sees the finished object, including its material.
            CallPostInit(geoObject as ICpiPostInit);
            return true;
        }

        /// <summary>
        /// Stores the XML as bytes and records the uncompressed size. IsCompressed is cleared first
        /// so that CompressGeometryData will act even on an object that held compressed data
        /// before.
        /// </summary>
        protected void SetGeometryAsCompressedXmlString(ICpiGeometryData geoData, string xmlString, bool compressIt)
        {
            geoData.XMLData = _encoding.GetBytes(xmlString);

            geoData.XMLDataOriginSize = geoData.XMLData.Length;
            geoData.IsCompressed = false;
            if (compressIt)
                CompressGeometryData(geoData);
        }

        /// <summary>
        /// Keeps the compressed bytes only when they are smaller. For example, 1000 bytes that
        /// compress to 400 give data of 400 bytes, an origin size of 1000 and IsCompressed true. If
        /// they would grow to 1020, the data stays raw. Data already marked compressed is never
        /// compressed again. The return value is the resulting state.
        /// </summary>
        protected bool CompressGeometryData(ICpiGeometryData geoData)
        {
            if (!geoData.IsCompressed)
            {
                byte[] compressedData = CALBETO.Visual.Components.CPI.Common.Common.Compress(geoData.XMLData);
                if (compressedData.Length < geoData.XMLData.Length)
                {
                    geoData.XMLDataOriginSize = geoData.XMLData.Length;
                    geoData.XMLData = compressedData;
                    geoData.IsCompressed = true;
                }
            }

            return geoData.IsCompressed;
        }

        /// <summary>
        /// Returns a navigator on the first child of the document node. When hasRoot is false, the
        /// bytes are wrapped in a dummyroot element so that a fragment with several top-level
        /// elements parses as one document; the navigator then stands on that wrapper. The source
        /// bytes are copied unchanged between a UTF-8 head and tail, so they must be in a matching
        /// encoding.
        /// </summary>
        public static System.Xml.XPath.XPathNavigator CreateByteArrayNavigator(byte[] source, bool hasRoot)
        {
            System.Xml.XPath.XPathNavigator navigator;
            MemoryStream stream;
            if (hasRoot)
            {
                stream = new MemoryStream(source);
            }
            else
            {
                stream = new MemoryStream();
                byte[] head = System.Text.Encoding.UTF8.GetBytes("<dummyroot>");
                byte[] tail = System.Text.Encoding.UTF8.GetBytes("</dummyroot>");
                stream.Write(head, 0, head.Length);
                stream.Write(source, 0, source.Length);
                stream.Write(tail, 0, tail.Length);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
            }
            navigator = new System.Xml.XPath.XPathDocument(XmlReader.Create(stream)).CreateNavigator();
            navigator.MoveToFirstChild();
            return navigator;
        }
        /// <summary>
        /// Same wrapping as CreateByteArrayNavigator, but returns an XmlReader that has already
        /// been advanced by one node.
        /// </summary>
        public static XmlReader CreateByteArraryXmlReader(byte[] source, bool hasRoot)
        {
            XmlReader reader;
            MemoryStream stream;
            if (hasRoot)
            {
                stream = new MemoryStream(source);
            }
            else
            {
                stream = new MemoryStream();
                byte[] head = System.Text.Encoding.UTF8.GetBytes("<dummyroot>");
                byte[] tail = System.Text.Encoding.UTF8.GetBytes("</dummyroot>");
                stream.Write(head, 0, head.Length);
                stream.Write(source, 0, source.Length);
                stream.Write(tail, 0, tail.Length);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
            }
            reader = XmlReader.Create(stream);
            reader.Read();
            return reader;
        }
        /// <summary>
        /// Reads the whole file through the base reader's hooks and returns the resulting object
        /// graph. Unless ReadMode is CacheHelperPath, that graph is a new CpiObjects made in
        /// OnStartDocument.
        /// </summary>
        public CpiObjects ReadFromFile(string cpixmlfilename)
        {

            try
            {
                base.ReadCpiFile(cpixmlfilename);
                return Objects;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the p points and then the l lines of a clash. Points are cached by their nr
        /// attribute; a repeated nr makes Dictionary.Add throw. Each line looks up its p1 and p2,
        /// and an unknown index gives null. A line is added only when the two ends differ: p1="3",
        /// p2="3" is skipped, and so is a line with two unknown ends (null equals null). A line
        /// with one unknown end is added with a null point.
        /// </summary>
        public void ParseClashGraphicData(CALBETO.Visual.Components.CPI.IClash clash, System.Xml.XPath.XPathNavigator navigator)
        {
            System.Xml.XPath.XPathNodeIterator vertexNodes = navigator.Select("p");
            Dictionary<string, CALBETO.Visual.Components.CPI.IVertex> cachedVertices = new Dictionary<string, CALBETO.Visual.Components.CPI.IVertex>();
            CALBETO.Visual.Components.CPI.IVertex vertex;
            string index;
            while (vertexNodes.MoveNext())
            {
                vertex = base.ModelFactory.CreateVertexInstance();
                index = vertexNodes.Current.GetAttribute("nr", this._nameSpaceURI);
                vertex.X = (double)vertexNodes.Current.GetAttributeAsDouble("x", this._nameSpaceURI);
                vertex.Y = (double)vertexNodes.Current.GetAttributeAsDouble("y", this._nameSpaceURI);
                vertex.Z = (double)vertexNodes.Current.GetAttributeAsDouble("z", this._nameSpaceURI);
                cachedVertices.Add(index, vertex);
                clash.AddVertex(vertex);
            }

            System.Xml.XPath.XPathNodeIterator lineNodes = navigator.Select("l");
            CALBETO.Visual.Components.CPI.ILine line;
            string indexA;
            string indexB;
            CALBETO.Visual.Components.CPI.IVertex pointA;
            CALBETO.Visual.Components.CPI.IVertex pointB;
            while (lineNodes.MoveNext())
            {
                line = base.ModelFactory.CreateLineInstance();
                indexA = lineNodes.Current.GetAttribute("p1", this._nameSpaceURI);
                indexB = lineNodes.Current.GetAttribute("p2", this._nameSpaceURI);
                pointA = null;
                cachedVertices.TryGetValue(indexA, out pointA);
                pointB = null;
                cachedVertices.TryGetValue(indexB, out pointB);
                if (pointA != pointB)
                {
                    line.PointA = pointA;
                    line.PointB = pointB;
                    clash.AddLine(line);
                }
            }
        }

        /// <summary>
        /// Value is the inner XML of each pixmap element, so its content, markup included, is kept
        /// as escaped text.
        /// </summary>
        public void ParsePixmaps(CALBETO.Visual.Components.CPI.IClashGroup group, System.Xml.XPath.XPathNavigator navigator)
        {
            System.Xml.XPath.XPathNodeIterator pixmapNodes = navigator.Select("pixmap");
            while (pixmapNodes.MoveNext())
            {
                CALBETO.Visual.Components.CPI.IPixmap pixmap = base.ModelFactory.CreatePixmapInstance();
                pixmap.Type = pixmapNodes.Current.GetAttribute("type", this._nameSpaceURI);
                pixmap.Name = pixmapNodes.Current.GetAttribute("name", this._nameSpaceURI);
                pixmap.Value = pixmapNodes.Current.InnerXml;
                group.AddPixmap(pixmap);
            }
        }

        /// <summary>
        /// Collects the refIDs of the L and R children of the node the navigator stands on. It then
        /// moves that navigator to its next sibling, which AnalyseReportData depends on.
        /// </summary>
        public CALBETO.Visual.Components.CPI.IClashStack ParseStack(System.Xml.XPath.XPathNavigator navigator)
        {
            CALBETO.Visual.Components.CPI.IClashStack stack = base.ModelFactory.CreateClashStackInstance();
            System.Xml.XPath.XPathNodeIterator iteratorLeft = navigator.Select("L");
            while (iteratorLeft.MoveNext())
                stack.AddLeftID(GetExternalID(iteratorLeft.Current.GetAttribute("refID", this._nameSpaceURI)));
            System.Xml.XPath.XPathNodeIterator iteratorRight = navigator.Select("R");
            while (iteratorRight.MoveNext())
                stack.AddRightID(GetExternalID(iteratorRight.Current.GetAttribute("refID", this._nameSpaceURI)));
            navigator.MoveToNext();
            return stack;
        }

        /// <summary>
        /// Parses a report fragment rooted at report: first every report/run with its eps value,
        /// stack and clashes, then every report/groups/clashGrp. A run's state must be an exact
        /// CalculationState name when present.
        /// </summary>
        public void AnalyseReportData(CALBETO.Visual.Components.CPI.IClashReport ownerReport, string xmlData)
        {
            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(XmlReader.Create(new StringReader(xmlData)));
            System.Xml.XPath.XPathNavigator navigator = document.CreateNavigator();

            System.Xml.XPath.XPathNodeIterator noteNodes = navigator.Select("report/run");
            while (noteNodes.MoveNext())
            {
                System.Xml.XPath.XPathNavigator n = noteNodes.Current;

                string id = n.GetAttribute("ID", _nameSpaceURI);
                string name = n.GetAttribute("name", _nameSpaceURI);
                string createdBy = n.GetAttribute("createdBy", _nameSpaceURI);
                Nullable<DateTime> calcDate = n.GetAttributeAsDateTime("calcDate");
                string calculationState = n.GetAttribute("state", _nameSpaceURI);

                CALBETO.Visual.Components.CPI.IClashRun clashRun = base.ModelFactory.CreateClashRunInstance(GetExternalID(id), name);
                clashRun.CreatedBy = createdBy;
                clashRun.CalcDate = calcDate;

                if (!string.IsNullOrEmpty(calculationState))
                    clashRun.CalculationState = (CALBETO.Visual.Components.CPI.CalculationState)Enum.Parse(typeof(CALBETO.Visual.Components.CPI.CalculationState), calculationState);

                // ParseEpsValue and ParseStack each move the navigator they are given, so their
                // order here decides which node each one reads and where the clashes lookup below
                // starts.
                clashRun.EpsValue = ParseEpsValue(n);
                clashRun.Stack = ParseStack(n);

                System.Xml.XPath.XPathNodeIterator result = n.Select("clashes");
                // Only the first match is used; clash elements are read from it.
                result.MoveNext();
                System.Xml.XPath.XPathNodeIterator clashNodes = result.Current.Select("clash");
                while (clashNodes.MoveNext())
                {
                    clashRun.AddClash(ParseClash(clashNodes.Current));
                }
                ownerReport.AddRun(clashRun);
            }

            string xpath = "report/groups/clashGrp";
            System.Xml.XPath.XPathNodeIterator groupNodes = navigator.Select(xpath);
            while (groupNodes.MoveNext())
            {
                ownerReport.AddClashGroup(ParseGroup(groupNodes.Current));
            }
        }
        /// <summary>
        /// Returns the whole file as text, with the encoding chosen by StreamReader. A missing
        /// file, or any read error, surfaces as a plain Exception whose message holds the path and
        /// the caught message; a missing file shows up in the read-failed form, since the not-found
        /// exception is caught and wrapped too.
        /// </summary>
        public string ReadXMLFileStream(string filePath, bool isCompressed)
        {
            string outstring = string.Empty;
            try
            {
                if (File.Exists(filePath))
                {
                    using (StreamReader streamReader = new StreamReader(filePath))
                    {
                        outstring = streamReader.ReadToEnd();
                    }
                }
                else
                {
                    throw new Exception(String.Format(fileNotFoundInfo, filePath));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(parseFileFailed, filePath, ex.Message));
            }
           return outstring;
        }
        
        /// <summary>
        /// In CacheHelperPath mode the existing CPIObjects is kept and new content is added to it;
        /// otherwise each document starts from an empty graph.
        /// </summary>
        protected override void OnStartDocument()
        {
            if (ReadMode != EReadMode.CacheHelperPath)
                CPIObjects = new CALBETO.Visual.Components.CPI.Common.CpiObjects();
        }

        /// <summary>
        /// The context object is owned by CPIObjects and only initialized here; false when
        /// CPIObjects has none.
        /// </summary>
        protected override bool CreateCPIContext(CpiContextProperties prop)
        {
            ICpiContext context = Objects.Context;
            if (context == null) return false;
            context.Init(prop);
            return true;
        }

        /// <summary>
        /// Reading is not complete until every queued geometry build has finished; any build error
        /// is rethrown from here.
        /// </summary>
        protected override void OnEndDocument()
        {
            FinishBuildingGeometry();
        }

        /// <summary>
        /// The ambient, specular and diffuse strings are optional and parsed by ParseColor. The
        /// material goes into the given section's MaterialSection, where CreateGeometryObject looks
        /// it up by id.
        /// </summary>
        protected override bool CreateMaterial(MaterialProperties prop, ICpiSection section)
        {
            IMaterial material = ModelFactory.CreateMaterialInstance(prop.ExternalId, prop.Name);
            if (material == null) return false;
            material.TextureFilename = prop.TextureFileName;
            if (!string.IsNullOrEmpty(prop.Ambient))
            {
                material.Ambient = ParseColor(prop.Ambient);
            }
            if (!string.IsNullOrEmpty(prop.Specular))
            {
                material.Specular = ParseColor(prop.Specular);
            }
            if (!string.IsNullOrEmpty(prop.Diffuse))
            {
                material.Diffuse = ParseColor(prop.Diffuse);
            }
            material.Transparency = prop.Transparency;
            material.Shininess = prop.Shininess;
            section.MaterialSection.AddMaterial(material);
            CallPostInit(material as ICpiPostInit);
            return true;
        }
        /// <summary>
        /// Attached to the container on top of ContainerStack, so it must appear inside a container
        /// element.
        /// </summary>
        protected override bool CreateGenericObject(GenericObjectProperties prop)
        {
            CALBETO.Visual.Components.CPI.IGenericObject genericObject = ModelFactory.CreateGenericObjectInstance(prop.ExternalId, prop.Name);
            if (genericObject == null) return false;

            CALBETO.Visual.Components.CPI.IContainer container = ContainerStack.Peek();
            container.AddGenericObject(genericObject);
            CallPostInit(genericObject as ICpiPostInit);
            return true;
        }
        /// <summary>
        /// Queues BuildGeometry on the thread pool and registers a reset event first, so
        /// FinishBuildingGeometry can wait for it. The first exception inside a build is kept for
        /// FinishBuildingGeometry to throw, and the event is still set in finally, so the final
        /// wait cannot hang.
        /// </summary>
        private void StartBuildingGeometry(IObject3D object3D, GeometryProperties prop, string currUnit, AMatrix rotationMatrix, Point translationVector)
        {
            ManualResetEvent doneEvent = CreateSyncEvent();
            ThreadPool.QueueUserWorkItem((p) =>
            {
                try
                {
                    BuildGeometry(object3D, prop, currUnit, rotationMatrix, translationVector);
                }
                catch (Exception ex)
                {
                    Interlocked.CompareExchange(ref _buildGeometryError, ex, null);
                }
                finally
                {
                    doneEvent.Set();
                }
            });
        }


        /// <summary>
        /// Blocks until every queued background geometry build has signalled. OnEndDocument calls
        /// this, so the model is complete only when reading returns. The lists are copied under the
        /// lock so the waits happen outside it; the events are then disposed, and the first build
        /// error, if any, is thrown as the synchronous build would throw it.
        /// </summary>
        private void FinishBuildingGeometry()
        {
            List<ManualResetEvent[]> syncsPackages = new List<ManualResetEvent[]>();
            lock (_syncEvents)
            {
                foreach (List<ManualResetEvent> syncEvents in _syncEvents)
                {
                    syncsPackages.Add(syncEvents.ToArray());
                }
                _syncEvents.Clear();
                _currentSyncEvents = null;
            }
            foreach (ManualResetEvent[] array in syncsPackages)
            {
                // Each array holds at most 64 handles, the limit of WaitHandle.WaitAll. WaitAll
                // with several handles is not supported on an STA thread; CreateData3D builds on
                // STA threads synchronously and queues no events there.
                WaitHandle.WaitAll(array);
                foreach (ManualResetEvent doneEvent in array) doneEvent.Dispose();
            }
            Exception buildGeometryError = Interlocked.Exchange(ref _buildGeometryError, null);
            if (buildGeometryError != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(buildGeometryError).Throw();

        }

        /// <summary>
        /// Creates an unsignaled event and files it in the current batch, opening a new batch when
        /// none exists or the current one holds 64. For example, 130 queued builds give batches of
        /// 64, 64 and 2.
        /// </summary>
        private ManualResetEvent CreateSyncEvent()
        {
            ManualResetEvent result = new ManualResetEvent(false);
            lock (_syncEvents)
            {
                if (_currentSyncEvents == null || _currentSyncEvents.Count == 64)
                {
                    _currentSyncEvents = new List<ManualResetEvent>();
                    _syncEvents.Add(_currentSyncEvents);
                }
                _currentSyncEvents.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Override used by the base reader: it looks up any root-container transformation for the
        /// object first, then builds with it.
        /// </summary>
        public override void BuildGeometry(IObject3D object3D, GeometryProperties prop, string unit)
        {
            AMatrix rotationMatrix = null;
            Point translationVector = null;
            GetRootContainerTransformation(object3D, out rotationMatrix, out translationVector);
            this.BuildGeometry(object3D, prop, unit, rotationMatrix, translationVector);
        }

        /// <summary>
        /// Builds the object's geometry in base units. Objects that are not Object3D are skipped.
        /// The parse block converts the XML into vertices, applying the unit conversion and any
        /// root transformation. The on-demand block keeps compressed XML instead of vertices. For
        /// example, on-demand with a unit other than BaseUnit parses and converts, regenerates the
        /// XML from the converted object, compresses it and then clears the parsed geometry.
        /// </summary>
        public void BuildGeometry(IObject3D object3D, GeometryProperties prop, string unit, AMatrix rotationMatrix, Point translationVector)
        {
            EUnit unitObj = Unit.ToUnit(unit);
            Object3D impl = object3D as Object3D;
            if (impl == null) return;
            bool hasRootTransformation = (rotationMatrix != null && translationVector != null);
            impl.InitGeometry(Components.Model.CPI.Core.BaseUnit);
            // In on-demand mode the vertices are parsed only when a unit conversion or
            // transformation is needed. Otherwise the raw XML is stored unchanged. As grouped, the
            // || binds looser than &&, so hasRootTransformation triggers parsing in any mode.
            if (GeometryOption == EGeometryOption.DefaultVertexStructure ||
                GeometryOption == EGeometryOption.ACapMinVertexStructure ||
                GeometryOption == EGeometryOption.AllInOneVertexStructure ||
                (GeometryOption == EGeometryOption.OnDemandVertexStructure && unitObj != Components.Model.CPI.Core.BaseUnit || hasRootTransformation))
            {
                XmlHelper helper = new XmlHelper();
                helper.AnalyseGeometryData(object3D, prop.GeometryXMLData, unitObj, rotationMatrix, translationVector, base.ModelFactory);

                (object3D as ICpiPersistenceData).Data = null;
                if (GeometryOption == EGeometryOption.ACapMinVertexStructure)
                    impl.IsReadOnly = true;
                
            }

            if (prop.GeometryXMLData != null &&
                GeometryOption == EGeometryOption.OnDemandVertexStructure)
            {
                ICpiGeometryData geoData = ModelFactory.CreateGeometryDataInstance();
                if (geoData != null)
                {
                    (object3D as ICpiPersistenceData).Data = geoData;
                    geoData.UnitOfMeasure = unitObj.ToString();
                    geoData.IsNegative = object3D.Negative;
                    // The stored XML must match the converted geometry, so after a conversion or
                    // transformation it is rewritten from the object; in base units and without a
                    // transformation, the source XML is stored as it is.
                    if (unitObj != Components.Model.CPI.Core.BaseUnit || hasRootTransformation)
                    {
                        prop.GeometryXMLData = CpiXmlStreamGenerator.WriteToString(object3D, CpiXmlStreamGenerator.WriteObject3DData);
                    }
                    SetGeometryAsCompressedXmlString(geoData, prop.GeometryXMLData, (GeometryOption == EGeometryOption.OnDemandVertexStructure));
                }

                if (GeometryOption == EGeometryOption.OnDemandVertexStructure)
                    object3D.ClearGeometry();

            }
        }


        /// <summary>
        /// Outputs stay null unless DoRootContainerTransformation is set and a root container with
        /// a defined transformation contains the object. It searches the current section when that
        /// is an object section, else the main ObjectSection. The first such container decides:
        /// when its rotation and translation are both default, the search stops with null outputs.
        /// Otherwise a new AMatrix(3) is filled from its rotation, and a Point from its
        /// translation.
        /// </summary>
        private void GetRootContainerTransformation(IObject3D object3D, out AMatrix rotationMatrix, out Point translationVector)
        {
            rotationMatrix = null;
            translationVector = null;

            if (!this.DoRootContainerTransformation) return;

            bool hasRootContainerTransform = false;
            ICpiObjectSection section = this._currentSection as ICpiObjectSection ?? this.CPIObjects.ObjectSection;
            foreach (Components.Model.CPI.RootContainer rootContainer in section.RootContainers)
            {
                if (!rootContainer.IsTransformationDefined()) continue;

                hasRootContainerTransform = CALBETO.Visual.Components.CPI.Common.Common.LookForGeometryObjectInRootContainer(rootContainer, object3D);

                if (!hasRootContainerTransform) continue;

                hasRootContainerTransform = !rootContainer.IsMatrixRotationDefault() || !rootContainer.IsTranslationDefault();

                if (!hasRootContainerTransform) break;
                rotationMatrix = new AMatrix(3);
                rotationMatrix.CopyFrom(rootContainer.MatrixRotation);
                translationVector = new Point(rootContainer.Translation[0], rootContainer.Translation[1], rootContainer.Translation[2]);
                break;
            }
        }

        /// <summary>
        /// Attaches geometry to the object cached under prop.RefID. UnRegisterCacheObject also
        /// removes it from the cache. Without a cached object, only AllInOneVertexStructure goes
        /// on: it creates a base-unit placeholder and registers it in the cache again. Geometry
        /// that already exists is kept and true is returned, so a second geometry element for the
        /// same id changes nothing.
        /// </summary>
        protected override bool CreateData3D(GeometryProperties prop)
        {
            ICpiObject geoObject = null;

            CpiObjectSection objectSection = _currentSection as CpiObjectSection;

            geoObject = objectSection.UnRegisterCacheObject(prop.RefID);

            if (geoObject == null)
            {
                if (GeometryOption != EGeometryOption.AllInOneVertexStructure)
                    return false;
                geoObject = ModelFactory.CreateObject3DInstance(prop.RefID, string.Empty, Components.Model.CPI.Core.BaseUnitString);
                objectSection.RegisterCacheObject(geoObject);
            }

            Object3D object3D = geoObject as Object3D;
            if (object3D == null) return false;

            // Negative objects whose ids the filter excludes from the object data section get no
            // geometry.
            if (object3D.Negative && Filter.IsIdExcludedFromSection(object3D.RefID, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection)))
                return false;

            if (GeometryOption == EGeometryOption.OnDemandVertexStructure)
            {
                if ((object3D as ICpiPersistenceData).Data is ICpiGeometryData) return true;
            }
            else
            {
                if (object3D.Vertices.Count() > 0) return true;
            }
            // The object's own original unit, not the geometry element's, decides the conversion
            // in BuildGeometry.
            string unitString = Unit.ToString(object3D.OriginalUnit);

            object3D.InitGeometry(Components.Model.CPI.Core.BaseUnit);

            AMatrix rotationMatrix = null;
            Point translationVector = null;
            GetRootContainerTransformation(object3D, out rotationMatrix, out translationVector);

            // STA threads build inline. Other threads queue the build, so it can still be running
            // when this method returns; OnEndDocument waits for it.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                BuildGeometry(object3D, prop, unitString, rotationMatrix, translationVector);
            }
            else
            {
                this.StartBuildingGeometry(object3D, prop, unitString, rotationMatrix, translationVector);
            }
            return true;
        }
        /// <summary>
        /// 2D geometry takes the same path, so it is built only when the cached object is an
        /// Object3D; otherwise false is returned.
        /// </summary>
        protected override bool CreateData2D(GeometryProperties prop)
        {
            return CreateData3D(prop);
        }

        /// <summary>
        /// The translation is converted from prop.UoM to base units before it is stored. The new
        /// root container becomes RootContainer, which top-level containers attach to, and is also
        /// added to the current section when that is a CpiObjectSection.
        /// </summary>
        protected override bool CreateRootContainer(RootContainerProperties prop)
        {
            IRootContainer rootContainer = ModelFactory.CreateRootContainerInstance(prop.ExternalId, prop.Name);
            if (prop.mRotation != null)
            {
                rootContainer.MatrixRotation = prop.mRotation;
            }

            if (prop.vTranslation != null)
            {
                var trans = new Point(prop.vTranslation[0], prop.vTranslation[1], prop.vTranslation[2]);
                Components.Model.Geometry3D.Common.ConvertToBaseUnit(trans, Unit.ToUnit(prop.UoM));
                rootContainer.Translation = new[] { trans.X, trans.Y, trans.Z};
            }

            rootContainer.Parent = null;
            CpiObjectSection section = _currentSection as CpiObjectSection;
            if (section != null)
            {
                section.AddRootContainer(rootContainer);
            }
            this.RootContainer = rootContainer;
            return true;
        }
        /// <summary>
        /// The container's unit is always the base unit string, since geometry is converted on
        /// read. The parent is the top of ContainerStack, or RootContainer when the stack is empty.
        /// The container stays on the stack until CloseElementContainer.
        /// </summary>
        protected override bool CreateContainer(ContainerProperties prop)
        {
            IContainer container = ModelFactory.CreateContainerInstance(prop.ExternalId, prop.Name);
            if (prop.IsComposite != null)
                container.IsComposite = prop.IsComposite.Value;
            container.Unit = Unit.ToString(Components.Model.CPI.Core.BaseUnit);
            if (ContainerStack.Count == 0)
            {
                RootContainer.AddContainer(container);
            }
            else
            {
                ContainerStack.Peek().AddContainer(container);
            }
            ContainerStack.Push(container);
            CallPostInit(container as ICpiPostInit);
            return true;
        }
        /// <summary>
        /// Returns true even when no object was created, so reading goes on.
        /// </summary>
        protected override bool CreateObject2D(GeometryObjectProperties prop)
        {
            CreateGeometryObject(prop, typeof(IObject2D));
            return true;
        }
        protected override bool CreateObject3D(GeometryObjectProperties prop)
        {
            CreateGeometryObject(prop, typeof(IObject3D));
            return true;
        }
        /// <summary>
        /// The property keeps the raw CpiPropertyProperties. It is dropped without an error when
        /// the section has no PropertySection.
        /// </summary>
        protected override bool CreateCPIProperty(string refID, CpiPropertyProperties prop, ICpiSection section)
        {
            CALBETO.Visual.Components.CPI.IProperty property = ModelFactory.CreatePropertyInstance();
            property.ObjID = refID;
            property.Properties = prop;
            if (section != null && section.PropertySection != null)
            {
                section.PropertySection.AddProperty(property);
            }
            return true;
        }
        /// <summary>
        /// Matches OnStartDocument: CacheHelperPath keeps the object graph. The container stack is
        /// cleared before the base reset; the BS stacks are cleared by CreateBsSection instead.
        /// </summary>
        public override void Reset()
        {
            if (ReadMode != EReadMode.CacheHelperPath)
                CPIObjects = null;
            _containerStack.Clear();
            base.Reset();
        }

        protected override bool CreateFitSection(CpiFitSectionProperties prop)
        {
            _currentSection = CPIObjects.FitSection;
            return true;
        }
        /// <summary>
        /// Items nest through _itemsStack. With an empty stack the item is stored as
        /// FitSection.Item, so each top-level item replaces the one before it.
        /// </summary>
        protected override bool CreateItem(ItemProperties prop)
        {
            CALBETO.Visual.Components.CPI.IItem item = ModelFactory.CreateQtoItemInstance(prop.ID, prop.Name);
            item.Desc = prop.Desc;
            item.Key = prop.Key;
            item.MatchKey = prop.MatchKey;
            if (_itemsStack.Count > 0)
            {
                _itemsStack.Peek().AddItem(item);
            }
            else
            {
                Objects.FitSection.Item = item;
            }
            _itemsStack.Push(item);
            return true;
        }

        protected override bool CreateItemData(ItemDataProperties prop)
        {
            CALBETO.Visual.Components.CPI.IItemData data = ModelFactory.CreateQtoItemDataInstance();
            data.Desc = prop.Desc;
            data.ItemID = prop.ItemID;
            // The fragment's formulas are parsed into the item data before it is added to the fit
            // section.
            if (!string.IsNullOrEmpty(prop.ItemDataFragment)) AnalyseItemDataData(data, prop.ItemDataFragment);
            Objects.FitSection.AddQto(data);
            return true;
        }

        protected override bool CreateQtoInstance(QtoInstanceProperties prop)
        {
            CALBETO.Visual.Components.CPI.IQtoInstance instance = ModelFactory.CreateQtoInstanceInstance(prop.ID, prop.Name);
            instance.ItemID = prop.ItemID;
            instance.ObjID = prop.ObjID;
            instance.PosID = prop.PosID;
            // An empty unit keeps the factory default.
            if (!string.IsNullOrEmpty(prop.Unit)) instance.Unit = prop.Unit;
            instance.Value = prop.Value;
            Objects.FitSection.AddQtoInstance(instance);
            return true;
        }
        /// <summary>
        /// Eps, unit and sym are each set only when given.
        /// </summary>
        protected override bool CreateContactList(ContactListProperties prop)
        {
            CALBETO.Visual.Components.CPI.IContactList list = ModelFactory.CreateContactListInstance();
            if (prop.Eps != null)
            {
                list.Eps = prop.Eps.Value;
            }
            if (!string.IsNullOrEmpty(prop.Unit))
            {
                list.Unit = prop.Unit;
            }
            if (prop.Sym != null)
            {
                list.Sym = prop.Sym.Value;
            }
            Objects.TopologySection.AddContactList(list);
            return true;
        }
        /// <summary>
        /// Added to the most recently created contact list, and dropped when no list exists yet.
        /// </summary>
        protected override bool CreateContact(ContactProperties prop)
        {
            CALBETO.Visual.Components.CPI.IContact contact = ModelFactory.CreateContactInstance();
            contact.IDLeft = prop.IDLeft;
            contact.IDRight = prop.IDRight;
            int countOfContactLists = Objects.TopologySection.ListOfContactLists.Count;
            if (countOfContactLists > 0)
                Objects.TopologySection.ListOfContactLists[countOfContactLists - 1].AddContact(contact);
            return true;
        }
        /// <summary>
        /// Added to the most recently created intersection list, so intersection lists must come
        /// before their intersections.
        /// </summary>
        protected override bool CreateIntersection(IntersectionProperties prop)
        {
            CALBETO.Visual.Components.CPI.IIntersection intersection = ModelFactory.CreateIntersectionInstance();
            intersection.IDLeft = prop.IDLeft;
            intersection.IDRight = prop.IDRight;
            int numOfIntersectionList = Objects.TopologySection.ListOfIntersectionLists.Count;
            Objects.TopologySection.ListOfIntersectionLists[numOfIntersectionList - 1].AddIntersection(intersection);
            return true;
        }
        protected override bool CreateIntersectionList(IntersectionListProperties prop)
        {
            CALBETO.Visual.Components.CPI.IIntersectionList intersectionList = ModelFactory.CreateIntersectionListInstance();
            if (prop.Eps != null) intersectionList.Eps = prop.Eps.Value;
            if (prop.Sym != null) intersectionList.Sym = prop.Sym.Value;
            if (!string.IsNullOrEmpty(prop.Unit)) intersectionList.Unit = prop.Unit;
            Objects.TopologySection.AddIntersectionList(intersectionList);
            return true;
        }
        /// <summary>
        /// Z is converted only when a unit is given that differs from the base unit string;
        /// otherwise it is stored as read.
        /// </summary>
        protected override bool CreateHRef(HRefProperties prop)
        {
            IHRef href = ModelFactory.CreateHRefInstance(prop.ID);

            href.Z = prop.ZValue;
            if (!string.IsNullOrEmpty(prop.Unit) && prop.Unit != Components.Model.CPI.Core.BaseUnitString)
                href.Z = Components.Model.Geometry3D.Common.ConvertToBaseUnit(href.Z, Unit.ToUnit(prop.Unit));

            Objects.TopologySection.HRefList.Add(href);
            return true;
        }

        protected override bool CreateHRefRel(HRefRelProperties prop)
        {
            CALBETO.Visual.Components.CPI.IHRefRel hrefrel = ModelFactory.CreateHRefRelInstance();
            hrefrel.HRefL = prop.LowerHRef;
            hrefrel.HRefU = prop.UpperHRef;
            hrefrel.ObjID = prop.ObjID;
            Objects.TopologySection.AddHRefRel(hrefrel);
            return true;
        }
        protected override bool CreateUnitSection(CpiUnitSectionProperties prop)
        {
            Objects.UnitSection.Version = prop.Version;
            Objects.UnitSection.DefaultUnitLength = prop.DefaultUnitLength;
            Objects.UnitSection.DefaultUnitTime = prop.DefaultUnitTime;
            Objects.UnitSection.DefaultUnitWeight = prop.DefaultUnitWeight;
            return true;
        }
        /// <summary>
        /// RoundMode and DigitsMode are upper-cased before Enum.Parse, so "halfevenup" becomes
        /// HALFEVENUP. A missing round mode defaults to HALFEVENUP, while a missing digits mode
        /// keeps the factory default.
        /// </summary>
        protected override bool CreateUnit(UnitProperties prop)
        {
            CALBETO.Visual.Components.CPI.IUnit unit = ModelFactory.CreateUnitInstance();
            unit.BaseUnit = prop.BaseUnit;
            unit.ConvFactor = prop.ConvFactor;
            unit.Description = prop.Desc;
            unit.Dim = prop.Dim;
            unit.LinearBaseUnit = prop.LinearBaseUnit;
            if (!string.IsNullOrEmpty(prop.Name))
                unit.Name = prop.Name;
            if (prop.Digits != null)
                unit.Digits = prop.Digits.Value;
            if (!string.IsNullOrEmpty(prop.RoundMode))
                unit.RoundMode = (ERoundMode)Enum.Parse(typeof(ERoundMode), prop.RoundMode.ToUpper());
            else
                unit.RoundMode = ERoundMode.HALFEVENUP;

            if (!string.IsNullOrEmpty(prop.DigitsMode))
                unit.DigitsMode = (EDigitsMode)Enum.Parse(typeof(EDigitsMode), prop.DigitsMode.ToUpper());
            Objects.UnitSection.AddUnit(unit);
            return true;
        }
        /// <summary>
        /// The report's runs and groups are parsed before PostInit, so PostInit sees the complete
        /// report.
        /// </summary>
        protected override bool CreateClashReport(ClashReportProperties prop)
        {
            CALBETO.Visual.Components.CPI.IClashReport clashReport = ModelFactory.CreateClashReportInstance(prop.ExternalId, prop.Name);
            if (!string.IsNullOrEmpty(prop.ClashRunXmlData)) AnalyseReportData(clashReport, prop.ClashRunXmlData);
            CallPostInit(clashReport as ICpiPostInit);
            Objects.ClashSection.AddClashReport(clashReport);
            return true;
        }
        /// <summary>
        /// Returns null, not false, when there is no logging section; the caller gets no group to
        /// add messages to.
        /// </summary>
        protected override CALBETO.Visual.Components.CPI.IMsgGrp CreateMsgGrp(MsgGrpProperties prop)
        {
            if (CPIObjects == null || CPIObjects.LoggingSection == null) return null;
            CALBETO.Visual.Components.CPI.IMsgGrp msgGrp = ModelFactory.CreateMsgGrpInstance(prop.ID, prop.Description);
            Objects.LoggingSection.AddMsgGrp(msgGrp);
            return msgGrp;
        }
        /// <summary>
        /// Adds one level per levelDef/level. The level definition is created when the first level
        /// is added, so a levelDef without levels leaves it unset.
        /// </summary>
        protected override bool CreateLevelDef(LevelDefProperties prop)
        {
            if (CPIObjects == null || CPIObjects.LoggingSection == null) return false;
            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(XmlReader.Create(new StringReader(prop.xmlData)));
            System.Xml.XPath.XPathNavigator navigator = document.CreateNavigator();
            System.Xml.XPath.XPathNodeIterator levelNodes = navigator.Select("levelDef/level");
            while (levelNodes.MoveNext())
            {
                string id = GetExternalID(levelNodes.Current.GetAttribute("ID", _nameSpaceURI));
                string name = levelNodes.Current.GetAttribute("name", _nameSpaceURI);
                CALBETO.Visual.Components.CPI.ILevel level = ModelFactory.CreateMsgLevelInstance(id, name);
                if (Objects.LoggingSection.LevelDefinition == null)
                    Objects.LoggingSection.LevelDefinition = ModelFactory.CreateMsgLevelDefInstance();
                Objects.LoggingSection.LevelDefinition.AddLevel(level);
            }
            return true;
        }
        /// <summary>
        /// Builds one message and adds it to the given group. RefLevel is looked up by id in the
        /// level set and becomes null for an unknown id. Each msgTxt adds its text. Each msgSet
        /// refers to a set looked up first in the logging set section, then through ModelMerger,
        /// and it may stay null.
        /// </summary>
        protected override bool CreateMsgInfo(MsgInfoProperties prop, CALBETO.Visual.Components.CPI.IMsgGrp msgGrp)
        {
            if (CPIObjects == null || CPIObjects.LoggingSection == null) return false;

            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(XmlReader.Create(new StringReader(prop.xmlData)));
            System.Xml.XPath.XPathNavigator navigator = document.CreateNavigator();
            CALBETO.Visual.Components.CPI.IMsgInfo msgInfo = ModelFactory.CreateMsgInfoInstance();
            msgInfo.TimeStamp = prop.TimeStamp;
            msgInfo.Module = prop.Module;
            msgInfo.Type = prop.Type;
            CALBETO.Visual.Components.CPI.ILevel level;
            if (!string.IsNullOrEmpty(prop.RefLevelID))
            {
                level = null;
                Objects.LoggingSection.LevelDefinition.LevelSet.TryGetValue(prop.RefLevelID, out level);
                msgInfo.RefLevel = level;
            }

            System.Xml.XPath.XPathNodeIterator messageNodes = navigator.Select("msgInfo/msgTxt");
            CALBETO.Visual.Components.CPI.IMsgTxt message;
            while (messageNodes.MoveNext())
            {
                message = ModelFactory.CreateMsgTxtInstance();
                message.Content = GetStringInstance(messageNodes.Current.ToString());
                msgInfo.AddMsgTxt(message);
            }

            System.Xml.XPath.XPathNodeIterator messageObjectNodes = navigator.Select("msgInfo/msgSet");
            while (messageObjectNodes.MoveNext())
            {
                CALBETO.Visual.Components.CPI.IMsgSet messageObject = ModelFactory.CreateMsgSetInstance();
                string msgObjRefId = GetExternalID(messageObjectNodes.Current.GetAttribute("refID", ""));
                ISet msgRefSet = Objects.LoggingSection.SetSection.FindSet(msgObjRefId);
                if (msgRefSet == null && ModelMerger != null)
                {
                    msgRefSet = ModelMerger.GetMergedSet(msgObjRefId);
                }
                messageObject.RefSet = msgRefSet;
                msgInfo.AddMsgSet(messageObject);
            }

            msgGrp.AddMsgInfo(msgInfo);
            return true;
        }
        /// <summary>
        /// Inside a visualisation section, object data goes into that section's own ObjectSection
        /// instead of the main one. The unit is always set to the base unit.
        /// </summary>
        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateObjectSection(ObjectSectionProperties prop)
        {
            ICpiObjectSection section = this.CPIObjects.ObjectSection;
            if (this._currentSection is ICpiVisualisationSection)
            {
                section = this.CPIObjects.VisualisationSection.ObjectSection;
            }
            section.Unit = Unit.ToString(Components.Model.CPI.Core.BaseUnit);
            section.Version = prop.Version;
            return section;
        }
        /// <summary>
        /// Same choice of target section as CreateObjectSection, without touching unit or version.
        /// </summary>
        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateObjectDataSection(ObjectDataSectionProperties prop)
        {
            ICpiObjectSection section = this.CPIObjects.ObjectSection;
            if (this._currentSection is ICpiVisualisationSection)
            {
                section = this.CPIObjects.VisualisationSection.ObjectSection;
            }
            return section;
        }
        protected override bool CreateVisualisationSection(CpiVisualisationSectionProperties prop)
        {
            _currentSection = this.CPIObjects.VisualisationSection;
            return true;
        }
        protected override bool CloseElementContainer()
        {
            _containerStack.Pop();
            return true;
        }
        /// <summary>
        /// Resets every root container of the same section that GetRootContainerTransformation
        /// searches.
        /// </summary>
        protected override void ResetRootContainerTransformation()
        {
            if (!this.DoRootContainerTransformation) return;

            ICpiObjectSection section = this._currentSection as ICpiObjectSection ?? this.CPIObjects.ObjectSection;
            foreach (Components.Model.CPI.RootContainer rootContainer in section.RootContainers)
                rootContainer.ResetTransformation();
        }
        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateTopologySection(TopologySectionProperties prop)
        {
            return Objects.TopologySection;
        }
        /// <summary>
        /// Reuses a set with the same id from a BS or clash section, or from ModelMerger, and
        /// otherwise creates one and adds it to the section. For other section types a new set is
        /// always created. A reused set gets its name and content type overwritten, and ids are
        /// appended, so repeated set elements add up their ids. A set taken from ModelMerger is
        /// updated but not added to this section.
        /// </summary>
        protected override bool CreateObjectSet(SetProperties prop, ICpiSection section)
        {
            if (section == null || section.SetSection == null) return false;

            IObjectSet objectSet = null;

            ICpiBsSection bsSection = section as ICpiBsSection;
            if (bsSection != null)
            {
                ISet set = bsSection.SetSection.FindSet(prop.ExternalId);
                if (set == null && this.ModelMerger != null)
                {
                    set = this.ModelMerger.GetMergedSet(prop.ExternalId);
                }
                objectSet = set as IObjectSet;
            }

            ICpiClashSection clashSection = section as ICpiClashSection;
            if (clashSection != null)
            {
                ISet set = clashSection.SetSection.FindSet(prop.ExternalId);
                if (set == null && this.ModelMerger != null)
                {
                    set = this.ModelMerger.GetMergedSet(prop.ExternalId);
                }
                objectSet = set as IObjectSet;
            }

            if (objectSet == null)
            {
                objectSet = this.ModelFactory.CreateObjectSetInstance(prop.ExternalId, prop.Name);
                section.SetSection.AddSet(objectSet);
            }

            objectSet.ContentType = prop.ContentType;
            objectSet.Name = prop.Name;

            List<string> ids = prop.Ids;
            foreach (string id in ids)
            {
                objectSet.AddElementID(id);
            }
            //add unused groups id
            List<string> unusedIds = prop.UnusedIds;
            foreach (string unusedId in unusedIds)
            {
                objectSet.AddElementID(unusedId);
            }

            return true;

        }

        /// <summary>
        /// Uses the same lookup as CreateObjectSet. A found set that is not an ISmartSet gives null
        /// from the cast, so a new smart set with the same id is created and added. The rule
        /// replaces any earlier one.
        /// </summary>
        protected override bool CreateSmartSet(SetProperties prop, ICpiSection section)
        {
            if (section == null || section.SetSection == null) return false;

            ISmartSet smartset = null;
            ICpiBsSection bsSection = section as ICpiBsSection;
            if (bsSection != null)
            {
                ISet set = bsSection.SetSection.FindSet(prop.ExternalId);
                if (set == null && this.ModelMerger != null)
                {
                    set = this.ModelMerger.GetMergedSet(prop.ExternalId);
                }
                smartset = set as ISmartSet;
            }

            ICpiClashSection clashSection = section as ICpiClashSection;
            if (clashSection != null)
            {
                ISet set = clashSection.SetSection.FindSet(prop.ExternalId);
                if (set == null && this.ModelMerger != null)
                {
                    set = this.ModelMerger.GetMergedSet(prop.ExternalId);
                }
                smartset = set as ISmartSet;
            }

            if (smartset == null)
            {
                smartset = this.ModelFactory.CreateSmartSetInstance(prop.ExternalId, prop.Name);
                section.SetSection.AddSet(smartset);
            }

            smartset.ContentType = prop.ContentType;
            smartset.Name = prop.Name;

            smartset.Rule = prop.Rule;

            return true;
        }

        /// <summary>
        /// Clearing both stacks makes the first type and item of a new BS section top-level
        /// entries.
        /// </summary>
        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateBsSection(BsSectionProperties prop)
        {
            _bsItemStack.Clear();
            _bsTypeStack.Clear();
            return this.CPIObjects.BsSection;
        }

        /// <summary>
        /// A top-level type is added to the section and a nested one to the type on top of the
        /// stack. The type stays on the stack until CloseElementBsType. The section must be a
        /// CpiBsSection.
        /// </summary>
        protected override bool CreateBsType(BsTypeProperties prop, ICpiSection section)
        {
            IBsType type = this.ModelFactory.CreateBsTypeInstance(prop.ExternalId, prop.Name);
            type.Type = prop.Type;
            CpiBsSection bsSection = section as CpiBsSection;
            if (_bsTypeStack.Count == 0)
                bsSection.AddBsType(type);
            else
                _bsTypeStack.Peek().AddSubType(type);

            _bsTypeStack.Push(type);
            return true;
        }

        /// <summary>
        /// The type is found by a depth-first search of all section types for prop.TypeID. Types
        /// must therefore be read before the items that use them, and without a match item.Type
        /// stays unset. Nesting follows _bsItemStack, as with types.
        /// </summary>
        protected override bool CreateBsItem(BsItemProperties prop, ICpiSection section)
        {
            IBsItem item = this.ModelFactory.CreateBsItemInstance(prop.ExternalId, prop.Name);
            item.ContainerID= prop.RefID;

            CpiBsSection bsSection = section as CpiBsSection;
            IEnumerable<IBsType> types = bsSection.BsTypes;
            foreach (IBsType type in types)
            {
                IBsType findType = this.FindBsTypeByTypeID(type, prop.TypeID);
                if (findType != null)
                {
                    item.Type = findType;
                    break;
                }
            }

            if (_bsItemStack.Count == 0)
                this.CPIObjects.BsSection.AddBsItem(item);
            else
                _bsItemStack.Peek().AddChild(item);

            _bsItemStack.Push(item);
            return true;
        }

        /// <summary>
        /// Creates an object set with an empty name for refID, registers it in the BS set section
        /// and attaches it to the BS item that is open; a BS item must therefore be open.
        /// </summary>
        protected override bool CreateBsSet(string refID)
        {
            IBsItem bsItem = _bsItemStack.Peek();

            IObjectSet objectSet = this.ModelFactory.CreateObjectSetInstance(refID, string.Empty);
            this.CPIObjects.BsSection.SetSection.AddSet(objectSet);

            bsItem.AddBsSet(objectSet);
            return true;
        }

        protected override bool CloseElementBsItem()
        {
            _bsItemStack.Pop();
            return true;
        }

        protected override bool CloseElementBsType()
        {
            _bsTypeStack.Pop();
            return true;
        }

        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateWorkingSpaceSection(CALBETO.Visual.Components.CPI.WorkingSpaceSectionProperties prop)
        {
            return this.CPIObjects.WorkingSpaceSection;

        }

        /// <summary>
        /// The working space is added to the section before its fields are filled, so the section
        /// holds the same object that is then updated.
        /// </summary>
        protected override bool CreateWorkingSpace(CALBETO.Visual.Components.CPI.WorkingSpaceProperties prop)
        {
            WorkingSpace cpixmlWorkingSpace = new WorkingSpace();
            this.CPIObjects.WorkingSpaceSection.AddWorkingSpace(cpixmlWorkingSpace);

            cpixmlWorkingSpace.WorkingSpaceObjectID = prop.RefId;
            cpixmlWorkingSpace.ParentID = prop.ParentId;
            cpixmlWorkingSpace.Type = prop.Type;

            // The value holds up to nine space-separated numbers in a fixed order: right, left,
            // back, front, top, bottom, then rotations about X, Y and Z. Extra numbers are
            // ignored. Empty strings between doubled spaces are dropped.
            string[] vals = prop.Value.Trim().Split(_separator, StringSplitOptions.RemoveEmptyEntries);
            // i is the position of the number that is being stored. Fewer than nine numbers leave
            // the rest at their defaults: "1 2 3" sets only Right, Left and Back. Each number must
            // convert, since .Value on null throws, and every value, the rotations included, goes
            // through the same ConvertToBaseUnit call with BaseUnit as source.
            int i = 0;
            foreach (string strVal in vals)
            {
                double val = Components.Model.Geometry3D.Common.ConvertToBaseUnit(CpiXmlConvert.ToDouble(strVal).Value, Components.Model.CPI.Core.BaseUnit);

                switch (i)
                {
                    case 0:
                        cpixmlWorkingSpace.Right = val;
                        break;
                    case 1:
                        cpixmlWorkingSpace.Left = val;
                        break;
                    case 2:
                        cpixmlWorkingSpace.Back = val;
                        break;
                    case 3:
                        cpixmlWorkingSpace.Front = val;
                        break;
                    case 4:
                        cpixmlWorkingSpace.Top = val;
                        break;
                    case 5:
                        cpixmlWorkingSpace.Bottom = val;
                        break;
                    case 6:
                        cpixmlWorkingSpace.RotationX = val;
                        break;
                    case 7:
                        cpixmlWorkingSpace.RotationY = val;
                        break;
                    case 8:
                        cpixmlWorkingSpace.RotationZ = val;
                        break;
                    default:
                        break;

                }
                i++;
            }

            return true;
        }
        /// <summary>
        /// The view is added to the current view container first, then filled from the view data
        /// fragment. Elements are read in document order. spot, positional, directional, diff, spec
        /// and amb apply to the light read most recently, so they must follow a light element. A
        /// thumbnail element replaces prop.Thumbnail.
        /// </summary>
        protected override bool CreateView(ViewProperties prop)
        {
            CALBETO.Visual.Components.CPI.IView view = ModelFactory.CreateViewInstance(GetExternalID(prop.ID), prop.Name);

            view.Current = prop.Current;
            view.Thumbnail = prop.Thumbnail;

            _currentViewContainer.AddView(view);

            ILight light = null;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(prop.ViewData));
            bool nextNodeRead = false;
            while (nextNodeRead || reader.Read())
            {
                nextNodeRead = false;
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "light":
                            light = ReadLight(reader);
                            view.AddLight(light);
                            break;
                        case "camera":
                            view.Camera = ReadCamera(reader);
                            break;
                        case "spot":
                            light.Spot = ReadSpot(reader);
                            break;
                        case "clpPlane":
                            view.AddPlane(ReadClpPlane(reader));
                            break;
                        case "bgColor":
                            view.BgColor = ReadColor(reader);
                            break;
                        case "thumbnail":
                            view.Thumbnail = reader.ReadInnerXml();
                            // ReadInnerXml has already moved to the next node.
                            nextNodeRead = true;
                            break;
                        case "positional":
                            light.Pos = ReadPositional(reader);
                            break;
                        case "directional":
                            light.Dir = this.ModelFactory.CreateDirectionalInstance();
                            light.Dir.Dir = GetAttributeAsVertex(reader, "dir");
                            break;
                        case "diff":
                            light.Diff = ReadColor(reader);
                            break;
                        case "spec":
                            light.Spec = ReadColor(reader);
                            break;
                        case "amb":
                            light.Amb = ReadColor(reader);
                            break;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Adds one state per node named visState. matID goes through GetExternalID, visible is
        /// optional, and a missing state gives VisState.NONE. The type is added to the
        /// visualisation section after the whole fragment was read.
        /// </summary>
        protected override bool CreateVisualisationType(VisualisationTypeProperties prop)
        {
            CALBETO.Visual.Components.CPI.IVisualisationType visType = this.ModelFactory.CreateVisualisationTypeInstance();
            visType.ID = prop.ID;
            visType.Type = prop.Type;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(prop.visStateData));
            while (reader.Read())
            {
                if (reader.Name == "visState")
                {
                    CALBETO.Visual.Components.CPI.IVisualisationState visState = this.ModelFactory.CreateVisualisationStateInstance();
                    string matId = reader.GetAttribute("matID");
                    if (!string.IsNullOrEmpty(matId))
                        visState.MatID = GetExternalID(matId);
                    var isvisible = reader.GetAttributeAsBoolean("visible");
                    if (isvisible != null)
                        visState.Visible = (bool)isvisible;
                    if (!string.IsNullOrEmpty(reader.GetAttribute("state")))
                        visState.VisState = (VisState)Enum.Parse(typeof(VisState), reader.GetAttribute("state"));
                    else
                        visState.VisState = VisState.NONE;
                    visType.AddVisualisationState(visState);

                }
            }
            this.CPIObjects.VisualisationSection.AddVisualisationType(visType);

            return true;
        }

        /// <summary>
        /// Nested view containers are added to the one on top of the view container stack,
        /// top-level ones to the visualisation section. The new container also becomes the target
        /// of later CreateView calls.
        /// </summary>
        protected override bool CreateViewContainer(ViewContainerProperties prop)
        {
            CALBETO.Visual.Components.CPI.IViewContainer viewContainer = this.ModelFactory.CreateViewContainerInstance(GetExternalID(prop.ID), prop.Name);
            if (_viewContainerStack.Count > 0)
            {
                _viewContainerStack.Peek().AddViewContainer(viewContainer);
            }
            else
            {
                this.CPIObjects.VisualisationSection.AddViewContainer(viewContainer);
            }

            _viewContainerStack.Push(viewContainer);
            _currentViewContainer = viewContainer;
            return true;
        }

        /// <summary>
        /// Sets each option named by an element of the fragment. transparency and the boolean
        /// options read a value attribute, while renderMode, multiSelection and performance read an
        /// attribute named after the element. Empty or missing values leave an option unchanged; a
        /// value that is not an exact enum name makes Enum.Parse throw.
        /// </summary>
        protected override bool CreateVisualisationOptions(VisualisationOptionsProperties prop)
        {
            CALBETO.Visual.Components.CPI.IVisualisationOptions visOption = this.ModelFactory.CreateVisualisationOptionsInstance();
            visOption.Name = prop.Name;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(prop.VisualisationData));
            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case "windowColor":
                        visOption.WindowColor = ReadWindowColor(reader);
                        break;
                    case "transparency":
                        if (string.IsNullOrEmpty(reader.GetAttribute("value")))
                            break;
                        visOption.Transparency = (ETransparency)Enum.Parse(typeof(ETransparency), reader.GetAttribute("value"));
                        break;
                    case "renderMode":
                        if (string.IsNullOrEmpty(reader.GetAttribute("renderMode")))
                            break;
                        visOption.RenderMode = (ERenderMode)Enum.Parse(typeof(ERenderMode), reader.GetAttribute("renderMode"));
                        break;
                    case "bloom":
                        bool? bloomvalue = reader.GetAttributeAsBoolean("value");
                        if (bloomvalue == null)
                            break;
                        visOption.Bloom = reader.GetAttributeAsBoolean("value").Value;
                        break;
                    case "showAxis":
                        bool? showaxis = reader.GetAttributeAsBoolean("value");
                        if (showaxis == null) break;
                        visOption.ShowAxis = reader.GetAttributeAsBoolean("value").Value;
                        break;
                    case "shadow":
                        bool? shadowvalue = reader.GetAttributeAsBoolean("value");
                        if (shadowvalue == null) break;
                        visOption.Shadow = reader.GetAttributeAsBoolean("value").Value;
                        break;
                    case "multiSelection":
                        if (string.IsNullOrEmpty(reader.GetAttribute("multiSelection")))
                            break;
                        visOption.MultiSelection = (EMultiSelection)Enum.Parse(typeof(EMultiSelection), reader.GetAttribute("multiSelection"));
                        break;
                    case "performance":
                        if (string.IsNullOrEmpty(reader.GetAttribute("performance")))
                            break;
                        visOption.Performance = (EPerformance)Enum.Parse(typeof(EPerformance), reader.GetAttribute("performance"));
                        break;
                    case "silhouette":
                        bool? silhouettevalue = reader.GetAttributeAsBoolean("value");
                        if (silhouettevalue != null)
                            visOption.Silhouette = reader.GetAttributeAsBoolean("value").Value;
                        break;

                }
            }
            this.CPIObjects.VisualisationSection.AddVisualisationOptions(visOption);

            return true;
        }

        /// <summary>
        /// Creates the window color and reads its rgbTop and rgbBottom children from the reader's
        /// current position.
        /// </summary>
        private IWindowColor ReadWindowColor(System.Xml.XmlReader xmlReader)
        {
            IWindowColor windowColor = this.ModelFactory.CreateWindowColorInstance();
            ReadWindowColor(windowColor, xmlReader);
            return windowColor;
        }

        /// <summary>
        /// Reads forward from the windowColor element and stops at the first end element. With
        /// empty child elements, as in windowColor holding an empty rgbTop and rgbBottom, that is
        /// the windowColor end tag, since self-closing elements produce no end element.
        /// </summary>
        public void ReadWindowColor(IWindowColor windowColor, System.Xml.XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                if (xmlReader.Name == "rgbTop")
                {
                    windowColor.RgbTop = ReadColor(xmlReader);
                }
                if (xmlReader.Name == "rgbBottom")
                {
                    windowColor.RgbBottom = ReadColor(xmlReader);
                }
                if (xmlReader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }
        protected override bool CreateActivitySection(ActivitySectionProperties prop)
        {
            _currentSection = this.CPIObjects.ActivitySection;
            return true;
        }
        
        /// <summary>
        /// Duration minutes are truncated by the int cast. The fragment's desc, start, end and
        /// activity children fill the schedule. desc takes the value of the node after the desc
        /// start, which is its text. Activities are parsed recursively from their outer XML, and
        /// the loop stops at the schedule end tag.
        /// </summary>
        protected override bool CreateActivitySectionSchedule(ScheduleProperties prop)
        {
            CALBETO.Visual.Components.CPI.ISchedule schedule = this.ModelFactory.CreateScheduleInstance(prop.ID, prop.Name);
            schedule.Ref = prop.Ref;
            if (prop.Duration != null)
            {
                schedule.Duration = (int)(prop.Duration.Value.TotalMinutes);
            }

            XmlReader reader = XmlReader.Create(new StringReader(prop.Data));
            if (reader != null)
            {
                bool nextNodeRead = false;
                while (nextNodeRead || reader.Read())
                {
                    nextNodeRead = false;
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "desc")
                        {
                            if (reader.Read())
                            {
                                schedule.Desc = reader.Value;
                            }
                        }
                        else if (reader.Name == "start")
                        {
                            string dateString = reader.GetAttribute("date");
                            if (!string.IsNullOrEmpty(dateString))
                            {
                                if (schedule.StartDate == null) schedule.StartDate = this.ModelFactory.CreateDateTimeGroupInstance();
                                schedule.StartDate.Date = XmlConvert.ToDateTime(dateString, XmlDateTimeSerializationMode.Local);
                                DateTime? timeDateTime = reader.GetAttributeAsDateTime("time");
                                if (timeDateTime != null)
                                    schedule.StartDate.Time = XmlConvert.ToDateTime(reader.GetAttribute("time"), XmlDateTimeSerializationMode.Local);
                            }
                        }
                        else if (reader.Name == "end")
                        {
                            string dateString = reader.GetAttribute("date");
                            if (!string.IsNullOrEmpty(dateString))
                            {
                                if (schedule.EndDate == null) schedule.EndDate = this.ModelFactory.CreateDateTimeGroupInstance();
                                schedule.EndDate.Date = XmlConvert.ToDateTime(dateString, XmlDateTimeSerializationMode.Local);
                                DateTime? timeDateTime = reader.GetAttributeAsDateTime("time");
                                if (timeDateTime != null)
                                    schedule.EndDate.Time = XmlConvert.ToDateTime(reader.GetAttribute("time"), XmlDateTimeSerializationMode.Local);
                            }
                        }
                        else if (reader.Name == "activity")
                        {
                            string subXmlDoc = reader.ReadOuterXml();
                            // ReadOuterXml has already moved to the next node.
                            nextNodeRead = true;
                            CALBETO.Visual.Components.CPI.IActivity activity = this.ReadScheduleActivity(subXmlDoc);
                            if (activity != null) schedule.AddActivity(activity);
                        }
                    }
                    else
                    {
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "schedule")
                            break;
                    }
                }

                // The schedule is added only after its whole fragment was read.
                this.CPIObjects.ActivitySection.AddTimeschedule(schedule);
            }

            return true;
        }

        protected override bool CreatePerformanceFactorSection(CpiPerformanceFactorSectionProperties prop)
        {
            this.CPIObjects.PerformanceFactorSection.Version = prop.Version;
            return true;
        }

        /// <summary>
        /// A null parent makes the group top-level in the performance factor section; the group is
        /// returned so that the caller can pass it as the parent of nested groups and factors.
        /// </summary>
        protected override IPerformanceFactorGroup CreatePerformanceFactorGroup(PerformanceFactorGroupProperties prop, CALBETO.Visual.Components.CPI.IPerformanceFactorGroup parentGrp)
        {
            CALBETO.Visual.Components.CPI.IPerformanceFactorGroup group = this.ModelFactory.CreatePerformanceFactorGroupInstance(prop.ID, prop.Name);
            group.Description = prop.Desc;
            if (parentGrp == null)
            {
                this.CPIObjects.PerformanceFactorSection.AddPerfFactorGroup(group);
            }
            else
            {
                parentGrp.AddPerfFactorGroup(group);
            }

            return group;
        }



        /// <summary>
        /// The factor is added to the section only when ReadPerformanceFactor reports success.
        /// </summary>
        protected override bool CreatePerformanceFactor(PerformanceFactorProperties prop)
        {
            CALBETO.Visual.Components.CPI.IPerformanceFactor ppf = this.ModelFactory.CreatePerformanceFactorInstance(prop.ID, prop.Name);
            ppf.Unit = prop.Unit;
            ppf.Description = prop.Desc;

            if (this.ReadPerformanceFactor(prop, ppf))
            {
                this.CPIObjects.PerformanceFactorSection.AddPerfFactor(ppf);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as CreatePerformanceFactor, but the factor is added to the given group.
        /// </summary>
        protected override bool CreatePerformanceFactorForGroup(PerformanceFactorProperties prop, CALBETO.Visual.Components.CPI.IPerformanceFactorGroup group)
        {
            CALBETO.Visual.Components.CPI.IPerformanceFactor ppf = this.ModelFactory.CreatePerformanceFactorInstance(prop.ID, prop.Name);
            ppf.Unit = prop.Unit;
            ppf.Description = prop.Desc;

            if (this.ReadPerformanceFactor(prop, ppf))
            {
                group.AddPerfFactor(ppf);
                return true;
            }

            return false;
        }

        protected override bool CreateSim4DSection(CpiSim4DSectionProperties prop)
        {
            _currentSection = this.CPIObjects.Sim4DSection;
            return true;
        }

        /// <summary>
        /// Collects one set reference per setRef whose refID is non-empty after GetExternalID;
        /// other setRef elements are skipped. Reading stops at the act2qto end tag.
        /// </summary>
        protected override bool CreateSim4DAct2Qto(Act2QtoProperties prop)
        {
            CALBETO.Visual.Components.CPI.IAct2Qto act2Qto = this.ModelFactory.CreateAct2QtoInstance();
            act2Qto.ActID = prop.ActID;
            act2Qto.VtID = prop.VtID;


            XmlReader reader = XmlReader.Create(new StringReader(prop.Data));
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "setRef")
                    {
                        string refIDString = reader.GetAttribute("refID");
                        if (!string.IsNullOrEmpty(refIDString))
                        {
                            string refID = GetExternalID(refIDString);
                            if (!string.IsNullOrEmpty(refID))
                            {
                                CALBETO.Visual.Components.CPI.ISetRef setRef = this.ModelFactory.CreateSetRefInstance();
                                setRef.RefID = refID;
                                act2Qto.AddSetRef(setRef);
                            }
                        }
                    }
                }
                else
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "act2qto")
                        break;
                }
            }
            this.CPIObjects.Sim4DSection.AddAct2Qto(act2Qto);

            return true;
        }

        protected override bool CreateWbsSection(CpiWbsSectionProperties prop)
        {
            this.CPIObjects.WbsSection.Version = prop.Version;
            return true;
        }

        /// <summary>
        /// Reads each top-level ctgy of the fragment through ReadWbsCategory. A failing category
        /// returns false and leaves the whole WBS out of the section.
        /// </summary>
        protected override bool CreateWbsSectionWbs(CPIWbsProperties prop)
        {
            CALBETO.Visual.Components.CPI.IWbs wbs = this.ModelFactory.CreateWbsInstance(prop.ID, prop.Name);


            XmlReader reader = XmlReader.Create(new StringReader(prop.Data));
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "ctgy")
                        if (!ReadWbsCategory(reader, wbs)) return false;
                }
                else
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "wbs")
                        break;
                }
            }

            this.CPIObjects.WbsSection.AddWbs(wbs);

            return true;
        }

        /// <summary>
        /// Assigning replaces any base currency set earlier, so the last one read wins.
        /// </summary>
        protected override bool CreateBaseCurrency(BaseCurrencyProperties prop)
        {
            CALBETO.Visual.Components.CPI.IBaseCurrency bseCcy = this.ModelFactory.CreateBaseCurrencyInstance();
            bseCcy.Desc = prop.Desc;
            bseCcy.FracDigits = prop.FracDigits;
            bseCcy.Name = prop.Name;
            bseCcy.IsoCode = prop.IsoCode;
            this.CPIObjects.CurrencySection.BaseCurrency = bseCcy;
            return true;
        }

        protected override bool CreateCurrency(CurrencyProperties prop)
        {
            CALBETO.Visual.Components.CPI.ICurrency ccy = this.ModelFactory.CreateCurrencyInstance();
            ccy.Desc = prop.Desc;
            ccy.FracDigits = prop.FracDigits;
            ccy.Rate = prop.Rate;
            ccy.Name = prop.Name;
            ccy.IsoCode = prop.IsoCode;
            this.CPIObjects.CurrencySection.AddCurrency(ccy);
            return true;
        }

        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateClashSection(ClashSectionProperties prop)
        {
            return this.CPIObjects.ClashSection;
        }

        /// <summary>
        /// Returns null when there is no logging section; the logging hooks then return without
        /// adding anything.
        /// </summary>
        protected override CALBETO.Visual.Components.CPI.ICpiSection CreateLoggingSection(LoggingSectionProperties prop)
        {
            if (CPIObjects == null || CPIObjects.LoggingSection == null) return null;
            CPIObjects.LoggingSection.Version = prop.Version;
            return CPIObjects.LoggingSection;
        }

    }
}
