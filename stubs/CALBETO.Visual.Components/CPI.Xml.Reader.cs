// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Xml
{
  public enum EGeometryOption { DefaultVertexStructure, ACapMinVertexStructure, AllInOneVertexStructure, OnDemandVertexStructure }

  // Looks up materials and sets in the merged model of a project when the file being read does not hold them.
  public interface IModelMerger
  {
    IMaterial GetMergedMaterial(string id);
    ISet GetMergedSet(string id);
  }

  public abstract class CpiXmlReaderBase
  {
    public enum EReadMode { Read, Update, Append, CacheHelperPath }

    public EReadMode ReadMode { get; set; }
    public ModelFilter Filter { get; set; } = new ModelFilter();
  }

  // Walks a CPIXML file (layout: shared/cpixml-layout.md) element by element, fills the *Properties objects
  // from the attributes and calls the matching hook in document order.
  public abstract class CpiXmlReaderDefault : CpiXmlReaderBase
  {
    private static readonly char[] _whitespace = new char[] { ' ', '\t', '\r', '\n' };

    private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
    private readonly Stack<ICpiSection> _sectionStack = new Stack<ICpiSection>();  // sections enclosing the open one
    private readonly Stack<IPerformanceFactorGroup> _perfFactorGroupStack = new Stack<IPerformanceFactorGroup>();
    private IMsgGrp _currentMsgGrp;
    private SetProperties _currentSet;         // open objectSet, collecting its el / unused ids
    private string _currentPropertiesRefID;    // refID of the open properties element
    private string _currentDataRefID;          // refID of the open data3D / data2D element
    private bool _currentDataIs2D;

    protected ICpiSection _currentSection;
    protected Stack<IItem> _itemsStack = new Stack<IItem>();
    protected Stack<IViewContainer> _viewContainerStack = new Stack<IViewContainer>();

    protected CpiXmlReaderDefault(ICpiModelFactory modelFactory)
    {
      ModelFactory = modelFactory;
    }

    protected ICpiModelFactory ModelFactory { get; }
    protected CpiObjects CPIObjects { get; set; }
    protected IRootContainer RootContainer { get; set; }
    public EGeometryOption GeometryOption { get; set; }
    public bool DoRootContainerTransformation { get; set; } = true;
    public IModelMerger ModelMerger { get; set; }

    // Ids are written and read as they are.
    protected string GetExternalID(string id)
    {
      return id;
    }

    // One shared instance per distinct string.
    protected string GetStringInstance(string value)
    {
      if (value == null) return null;
      lock (_strings)
      {
        string shared;
        if (_strings.TryGetValue(value, out shared)) return shared;
        _strings.Add(value, value);
        return value;
      }
    }

    // Canonical form of a datatype attribute: trimmed, lower case ("Double " -> "double").
    protected string GetNormalizedDataType(string dataType)
    {
      if (dataType == null) return null;
      return GetStringInstance(dataType.Trim().ToLowerInvariant());
    }

    public virtual void BuildGeometry(IObject3D object3D, GeometryProperties prop, string unit)
    {
    }

    public virtual void Reset()
    {
      ClearReadState();
      RootContainer = null;
      lock (_strings) _strings.Clear();
    }

    private void ClearReadState()
    {
      _currentSection = null;
      _sectionStack.Clear();
      _itemsStack.Clear();
      _viewContainerStack.Clear();
      _perfFactorGroupStack.Clear();
      _currentMsgGrp = null;
      _currentSet = null;
      _currentPropertiesRefID = null;
      _currentDataRefID = null;
    }

    public CpiObjects ReadCpiFile(string fileName)
    {
      ClearReadState();
      XmlReaderSettings settings = new XmlReaderSettings
      {
        IgnoreComments = true,
        IgnoreProcessingInstructions = true,
        DtdProcessing = DtdProcessing.Ignore,
        CloseInput = true
      };
      // Whitespace is kept: the outer XML handed to src must keep it between sibling elements.
      using (XmlReader reader = XmlReader.Create(OpenFile(fileName), settings, fileName))
      {
        OnStartDocument();
        Stack<string> open = new Stack<string>();
        bool read = true;
        // ReadOuterXml leaves the reader on the node after the element, so the loop then goes on without Read().
        while (read ? reader.Read() : !reader.EOF)
        {
          read = true;
          if (reader.NodeType == XmlNodeType.Element)
          {
            string name = reader.LocalName;
            if (ReadOuterElement(reader, name))
            {
              read = false;
              continue;
            }
            bool empty = reader.IsEmptyElement;
            StartElement(reader, name, open.Count > 0 ? open.Peek() : null);
            if (empty) EndElement(name);
            else open.Push(name);
          }
          else if (reader.NodeType == XmlNodeType.EndElement)
          {
            open.Pop();
            EndElement(reader.LocalName);
          }
        }
        OnEndDocument();
      }
      return CPIObjects;
    }

    // A file written compressed (GZip) is read as well.
    private static Stream OpenFile(string fileName)
    {
      FileStream file = File.OpenRead(fileName);
      int b1 = file.ReadByte();
      int b2 = file.ReadByte();
      file.Seek(0, SeekOrigin.Begin);
      if (b1 == 0x1F && b2 == 0x8B) return new GZipStream(file, CompressionMode.Decompress);
      return file;
    }

    // Elements whose content src parses itself: the hook gets their outer XML. Returns false for any other element.
    private bool ReadOuterElement(XmlReader r, string name)
    {
      switch (name)
      {
        case "geometry":
          if (_currentDataRefID == null) return false;
          GeometryProperties geometry = new GeometryProperties { RefID = _currentDataRefID };
          geometry.GeometryXMLData = r.ReadOuterXml();
          if (_currentDataIs2D) CreateData2D(geometry);
          else CreateData3D(geometry);
          return true;
        case "view":
          ViewProperties view = new ViewProperties
          {
            ID = r.GetAttribute("ID"),
            Name = r.GetAttribute("name"),
            Current = r.GetAttributeAsBoolean("current") ?? false,
            Thumbnail = r.GetAttribute("thumbnail")
          };
          view.ViewData = r.ReadOuterXml();
          CreateView(view);
          return true;
        case "visType":
          VisualisationTypeProperties visType = new VisualisationTypeProperties { ID = r.GetAttribute("ID"), Type = r.GetAttribute("type") };
          visType.visStateData = r.ReadOuterXml();
          CreateVisualisationType(visType);
          return true;
        case "visOptions":
          VisualisationOptionsProperties visOptions = new VisualisationOptionsProperties { Name = r.GetAttribute("name") };
          visOptions.VisualisationData = r.ReadOuterXml();
          CreateVisualisationOptions(visOptions);
          return true;
        case "itemData":
          ItemDataProperties itemData = new ItemDataProperties { ItemID = r.GetAttribute("itemID"), Desc = r.GetAttribute("desc") };
          itemData.ItemDataFragment = r.ReadOuterXml();
          CreateItemData(itemData);
          return true;
        case "report":
          ClashReportProperties report = new ClashReportProperties { ExternalId = GetExternalID(r.GetAttribute("ID")), Name = r.GetAttribute("name") };
          report.ClashRunXmlData = r.ReadOuterXml();
          CreateClashReport(report);
          return true;
        case "levelDef":
          CreateLevelDef(new LevelDefProperties { xmlData = r.ReadOuterXml() });
          return true;
        case "msgInfo":
          MsgInfoProperties msgInfo = new MsgInfoProperties
          {
            TimeStamp = r.GetAttributeAsDateTime("timeStamp"),
            Module = r.GetAttribute("module"),
            Type = r.GetAttribute("type"),
            RefLevelID = r.GetAttribute("refLevelID")
          };
          msgInfo.xmlData = r.ReadOuterXml();
          if (_currentMsgGrp != null) CreateMsgInfo(msgInfo, _currentMsgGrp);  // a msgInfo belongs to a msgGrp
          return true;
        case "schedule":
          string duration = r.GetAttribute("duration");
          ScheduleProperties schedule = new ScheduleProperties
          {
            ID = r.GetAttribute("ID"),
            Name = r.GetAttribute("name"),
            Ref = r.GetAttribute("ref"),
            Duration = string.IsNullOrEmpty(duration) ? (TimeSpan?)null : XmlConvert.ToTimeSpan(duration)
          };
          schedule.Data = r.ReadOuterXml();
          CreateActivitySectionSchedule(schedule);
          return true;
        case "perfFactor":
          PerformanceFactorProperties perfFactor = new PerformanceFactorProperties
          {
            ID = r.GetAttribute("ID"),
            Name = r.GetAttribute("name"),
            Unit = r.GetAttribute("unit"),
            Desc = r.GetAttribute("desc")
          };
          perfFactor.Data = r.ReadOuterXml();
          if (_perfFactorGroupStack.Count > 0) CreatePerformanceFactorForGroup(perfFactor, _perfFactorGroupStack.Peek());
          else CreatePerformanceFactor(perfFactor);
          return true;
        case "act2qto":
          Act2QtoProperties act2qto = new Act2QtoProperties { ActID = r.GetAttribute("actID"), VtID = r.GetAttribute("vtID") };
          act2qto.Data = r.ReadOuterXml();
          CreateSim4DAct2Qto(act2qto);
          return true;
        case "wbs":
          CPIWbsProperties wbs = new CPIWbsProperties { ID = r.GetAttribute("ID"), Name = r.GetAttribute("name") };
          wbs.Data = r.ReadOuterXml();
          CreateWbsSectionWbs(wbs);
          return true;
        default:
          return false;
      }
    }

    private void StartElement(XmlReader r, string name, string parent)
    {
      switch (name)
      {
        // ---- document and object section ----
        case "context":
          CreateCPIContext(new CpiContextProperties { ApplicationName = r.GetAttribute("application"), ApplicationVersion = r.GetAttribute("applicationVersion") });
          break;
        case "objectSection":
          OpenSection(CreateObjectSection(new ObjectSectionProperties { Version = r.GetAttribute("version") }));
          break;
        case "material":
          CreateMaterial(new MaterialProperties
          {
            ExternalId = GetExternalID(r.GetAttribute("ID")),
            Name = r.GetAttribute("name"),
            TextureFileName = r.GetAttribute("texture"),
            Ambient = r.GetAttribute("ambient"),
            Diffuse = r.GetAttribute("diffuse"),
            Specular = r.GetAttribute("specular"),
            Transparency = r.GetAttributeAsDouble("transparency"),
            Shininess = r.GetAttributeAsDouble("shininess")
          }, _currentSection);
          break;
        case "rootContainer":
          double[] rotation = ParseNumbers(r.GetAttribute("rotation"), 9, "rotation");
          double[,] matrix = null;
          if (rotation != null)
          {
            matrix = new double[3, 3];
            for (int i = 0; i < 9; i++) matrix[i / 3, i % 3] = rotation[i];
          }
          CreateRootContainer(new RootContainerProperties
          {
            ExternalId = GetExternalID(r.GetAttribute("ID")),
            Name = r.GetAttribute("name"),
            UoM = r.GetAttribute("uom"),
            mRotation = matrix,
            vTranslation = ParseNumbers(r.GetAttribute("translation"), 3, "translation")
          });
          break;
        case "container":
          CreateContainer(new ContainerProperties
          {
            ExternalId = GetExternalID(r.GetAttribute("ID")),
            Name = r.GetAttribute("name"),
            IsComposite = r.GetAttributeAsBoolean("composite")
          });
          break;
        case "object3D":
          CreateObject3D(ReadGeometryObject(r));
          break;
        case "object2D":
          CreateObject2D(ReadGeometryObject(r));
          break;
        case "genericObject":
          CreateGenericObject(new GenericObjectProperties { ExternalId = GetExternalID(r.GetAttribute("ID")), Name = r.GetAttribute("name") });
          break;
        case "properties":
          _currentPropertiesRefID = GetExternalID(r.GetAttribute("refID"));
          break;
        case "property":
          if (parent != "properties") break;
          CreateCPIProperty(_currentPropertiesRefID, new CpiPropertyProperties
          {
            Name = GetStringInstance(r.GetAttribute("name")),
            Value = r.GetAttribute("value"),
            DataType = GetStringInstance(r.GetAttribute("datatype")),
            Unit = GetStringInstance(r.GetAttribute("unit"))
          }, _currentSection);
          break;
        case "objectDataSection":
          OpenSection(CreateObjectDataSection(new ObjectDataSectionProperties()));
          break;
        case "data3D":
        case "data2D":
          _currentDataRefID = GetExternalID(r.GetAttribute("refID"));
          _currentDataIs2D = name == "data2D";
          break;

        // ---- visualisation ----
        case "visualisationSection":
          OpenSection(CPIObjects?.VisualisationSection);
          CreateVisualisationSection(new CpiVisualisationSectionProperties());
          break;
        case "viewContainer":
          CreateViewContainer(new ViewContainerProperties { ID = r.GetAttribute("ID"), Name = r.GetAttribute("name") });
          break;

        // ---- sets (inside bsSection, clashSection, loggingSection) ----
        case "objectSet":
          _currentSet = ReadSet(r);
          break;
        case "el":
          if (_currentSet != null) _currentSet.Ids.Add(GetExternalID(r.GetAttribute("ID")));
          break;
        case "unused":
          if (_currentSet != null) _currentSet.UnusedIds.Add(GetExternalID(r.GetAttribute("ID")));
          break;
        case "smartSet":
          SetProperties smartSet = ReadSet(r);
          smartSet.Rule = r.GetAttribute("rule");
          CreateSmartSet(smartSet, _currentSection);
          break;

        // ---- building structure ----
        case "bsSection":
          OpenSection(CreateBsSection(new BsSectionProperties()));
          break;
        case "bsType":
          CreateBsType(new BsTypeProperties { ExternalId = GetExternalID(r.GetAttribute("ID")), Name = r.GetAttribute("name"), Type = r.GetAttribute("type") }, _currentSection);
          break;
        case "bsItem":
          CreateBsItem(new BsItemProperties
          {
            ExternalId = GetExternalID(r.GetAttribute("ID")),
            Name = r.GetAttribute("name"),
            RefID = r.GetAttribute("refID"),
            TypeID = r.GetAttribute("typeID")
          }, _currentSection);
          break;
        case "bsSet":
          if (parent == "bsItem") CreateBsSet(GetExternalID(r.GetAttribute("refID")));
          break;

        // ---- quantity take-off ----
        case "fitSection":
          OpenSection(CPIObjects?.FitSection);
          CreateFitSection(new CpiFitSectionProperties());
          break;
        case "item":
          CreateItem(new ItemProperties
          {
            ID = r.GetAttribute("ID"),
            Name = r.GetAttribute("name"),
            Desc = r.GetAttribute("desc"),
            Key = r.GetAttribute("key"),
            MatchKey = r.GetAttribute("matchKey")
          });
          break;
        case "qtoInstance":
          CreateQtoInstance(new QtoInstanceProperties
          {
            ID = r.GetAttribute("ID"),
            Name = r.GetAttribute("name"),
            ItemID = r.GetAttribute("itemID"),
            ObjID = r.GetAttribute("objID"),
            PosID = r.GetAttribute("posID"),
            Unit = r.GetAttribute("unit"),
            Value = r.GetAttributeAsDouble("value")
          });
          break;

        // ---- topology ----
        case "topologySection":
          OpenSection(CreateTopologySection(new TopologySectionProperties()));
          break;
        case "contactList":
          CreateContactList(new ContactListProperties { Eps = r.GetAttributeAsDouble("eps"), Unit = r.GetAttribute("unit"), Sym = r.GetAttributeAsBoolean("sym") });
          break;
        case "contact":
          CreateContact(new ContactProperties { IDLeft = r.GetAttribute("L"), IDRight = r.GetAttribute("R") });
          break;
        case "intersectionList":
          CreateIntersectionList(new IntersectionListProperties { Eps = r.GetAttributeAsDouble("eps"), Unit = r.GetAttribute("unit"), Sym = r.GetAttributeAsBoolean("sym") });
          break;
        case "intersection":
          CreateIntersection(new IntersectionProperties { IDLeft = r.GetAttribute("L"), IDRight = r.GetAttribute("R") });
          break;
        case "hRef":
          CreateHRef(new HRefProperties { ID = r.GetAttribute("ID"), ZValue = r.GetAttributeAsDouble("z") ?? 0d, Unit = r.GetAttribute("unit") });
          break;
        case "hRefRel":
          CreateHRefRel(new HRefRelProperties { LowerHRef = r.GetAttribute("lower"), UpperHRef = r.GetAttribute("upper"), ObjID = r.GetAttribute("objID") });
          break;

        // ---- units ----
        case "unitSection":
          OpenSection(CPIObjects?.UnitSection);
          CreateUnitSection(new CpiUnitSectionProperties
          {
            Version = r.GetAttribute("version"),
            DefaultUnitLength = r.GetAttribute("defaultUnitLength"),
            DefaultUnitTime = r.GetAttribute("defaultUnitTime"),
            DefaultUnitWeight = r.GetAttribute("defaultUnitWeight")
          });
          break;
        case "unit":
          if (parent != "unitSection") break;
          CreateUnit(new UnitProperties
          {
            Name = r.GetAttribute("name"),
            BaseUnit = r.GetAttribute("baseUnit"),
            ConvFactor = r.GetAttributeAsDouble("convFactor"),
            Desc = r.GetAttribute("desc"),
            Dim = r.GetAttribute("dim"),
            LinearBaseUnit = r.GetAttribute("linearBaseUnit"),
            Digits = r.GetAttributeAsInt32("digits"),
            RoundMode = r.GetAttribute("roundMode"),
            DigitsMode = r.GetAttribute("digitsMode")
          });
          break;

        // ---- clashes and logging ----
        case "clashSection":
          OpenSection(CreateClashSection(new ClashSectionProperties()));
          break;
        case "loggingSection":
          OpenSection(CreateLoggingSection(new LoggingSectionProperties { Version = r.GetAttribute("version") }));
          break;
        case "msgGrp":
          _currentMsgGrp = CreateMsgGrp(new MsgGrpProperties { ID = r.GetAttribute("ID"), Description = r.GetAttribute("desc") });
          break;

        // ---- working spaces ----
        case "workingSpaceSection":
          OpenSection(CreateWorkingSpaceSection(new WorkingSpaceSectionProperties()));
          break;
        case "workingSpace":
          CreateWorkingSpace(new WorkingSpaceProperties
          {
            RefId = r.GetAttribute("refID"),
            ParentId = r.GetAttribute("parentID"),
            Type = r.GetAttribute("type"),
            Value = r.GetAttribute("value")
          });
          break;

        // ---- schedules, performance factors, 4D, WBS, currencies ----
        case "activitySection":
          OpenSection(CPIObjects?.ActivitySection);
          CreateActivitySection(new ActivitySectionProperties());
          break;
        case "perfFactorSection":
          OpenSection(CPIObjects?.PerformanceFactorSection);
          CreatePerformanceFactorSection(new CpiPerformanceFactorSectionProperties { Version = r.GetAttribute("version") });
          break;
        case "perfFactorGroup":
          PerformanceFactorGroupProperties group = new PerformanceFactorGroupProperties { ID = r.GetAttribute("ID"), Name = r.GetAttribute("name"), Desc = r.GetAttribute("desc") };
          _perfFactorGroupStack.Push(CreatePerformanceFactorGroup(group, _perfFactorGroupStack.Count > 0 ? _perfFactorGroupStack.Peek() : null));
          break;
        case "sim4DSection":
          OpenSection(CPIObjects?.Sim4DSection);
          CreateSim4DSection(new CpiSim4DSectionProperties());
          break;
        case "wbsSection":
          OpenSection(CPIObjects?.WbsSection);
          CreateWbsSection(new CpiWbsSectionProperties { Version = r.GetAttribute("version") });
          break;
        case "currencySection":
          OpenSection(CPIObjects?.CurrencySection);
          break;
        case "baseCurrency":
          CreateBaseCurrency(new BaseCurrencyProperties
          {
            Name = r.GetAttribute("name"),
            IsoCode = r.GetAttribute("isoCode"),
            Desc = r.GetAttribute("desc"),
            FracDigits = r.GetAttributeAsInt32("fracDigits") ?? 0
          });
          break;
        case "currency":
          CreateCurrency(new CurrencyProperties
          {
            Name = r.GetAttribute("name"),
            IsoCode = r.GetAttribute("isoCode"),
            Desc = r.GetAttribute("desc"),
            FracDigits = r.GetAttributeAsInt32("fracDigits") ?? 0,
            Rate = r.GetAttributeAsDouble("rate") ?? 0d
          });
          break;
      }
    }

    private void EndElement(string name)
    {
      switch (name)
      {
        case "objectSection":
        case "visualisationSection":
        case "bsSection":
        case "fitSection":
        case "topologySection":
        case "unitSection":
        case "clashSection":
        case "loggingSection":
        case "workingSpaceSection":
        case "activitySection":
        case "perfFactorSection":
        case "sim4DSection":
        case "wbsSection":
        case "currencySection":
          CloseSection();
          break;
        case "objectDataSection":
          ResetRootContainerTransformation();
          CloseSection();
          break;
        case "container":
          CloseElementContainer();
          break;
        case "bsItem":
          CloseElementBsItem();
          break;
        case "bsType":
          CloseElementBsType();
          break;
        case "item":
          if (_itemsStack.Count > 0) _itemsStack.Pop();
          break;
        case "viewContainer":
          if (_viewContainerStack.Count > 0) _viewContainerStack.Pop();
          break;
        case "perfFactorGroup":
          if (_perfFactorGroupStack.Count > 0) _perfFactorGroupStack.Pop();
          break;
        case "msgGrp":
          _currentMsgGrp = null;
          break;
        case "objectSet":
          if (_currentSet != null) CreateObjectSet(_currentSet, _currentSection);
          _currentSet = null;
          break;
        case "properties":
          _currentPropertiesRefID = null;
          break;
        case "data3D":
        case "data2D":
          _currentDataRefID = null;
          break;
      }
    }

    // A section element makes its section current; at its end tag the enclosing one is current again.
    private void OpenSection(ICpiSection section)
    {
      _sectionStack.Push(_currentSection);
      _currentSection = section;
    }

    private void CloseSection()
    {
      _currentSection = _sectionStack.Count > 0 ? _sectionStack.Pop() : null;
    }

    private GeometryObjectProperties ReadGeometryObject(XmlReader r)
    {
      return new GeometryObjectProperties
      {
        ExternalId = GetExternalID(r.GetAttribute("ID")),
        Name = r.GetAttribute("name"),
        UoM = r.GetAttribute("uom"),
        IsNegative = r.GetAttributeAsBoolean("negative"),
        RefID = r.GetAttribute("refID"),
        MaterialId = GetExternalID(r.GetAttribute("matID"))
      };
    }

    private SetProperties ReadSet(XmlReader r)
    {
      return new SetProperties { ExternalId = GetExternalID(r.GetAttribute("ID")), Name = r.GetAttribute("name"), ContentType = r.GetAttribute("contentType") };
    }

    // "1 0 0 ..." -> exactly count numbers; null when the attribute is absent.
    private static double[] ParseNumbers(string value, int count, string attribute)
    {
      if (string.IsNullOrWhiteSpace(value)) return null;
      string[] parts = value.Split(_whitespace, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length != count)
        throw new FormatException(attribute + " needs " + count + " numbers, not '" + value + "'");
      double[] numbers = new double[count];
      for (int i = 0; i < count; i++) numbers[i] = CpiXmlConvert.ToDouble(parts[i]).Value;
      return numbers;
    }

    // ---- hooks, called in document order ----
    protected abstract void OnStartDocument();
    protected abstract void OnEndDocument();
    protected abstract bool CreateCPIContext(CpiContextProperties prop);

    protected abstract ICpiSection CreateObjectSection(ObjectSectionProperties prop);
    protected abstract bool CreateMaterial(MaterialProperties prop, ICpiSection section);
    protected abstract bool CreateRootContainer(RootContainerProperties prop);
    protected abstract bool CreateContainer(ContainerProperties prop);
    protected abstract bool CloseElementContainer();
    protected abstract bool CreateObject3D(GeometryObjectProperties prop);
    protected abstract bool CreateObject2D(GeometryObjectProperties prop);
    protected abstract bool CreateGenericObject(GenericObjectProperties prop);
    protected abstract bool CreateCPIProperty(string refID, CpiPropertyProperties prop, ICpiSection section);

    protected abstract ICpiSection CreateObjectDataSection(ObjectDataSectionProperties prop);
    protected abstract bool CreateData3D(GeometryProperties prop);
    protected abstract bool CreateData2D(GeometryProperties prop);
    protected abstract void ResetRootContainerTransformation();

    protected abstract bool CreateVisualisationSection(CpiVisualisationSectionProperties prop);
    protected abstract bool CreateViewContainer(ViewContainerProperties prop);
    protected abstract bool CreateView(ViewProperties prop);
    protected abstract bool CreateVisualisationType(VisualisationTypeProperties prop);
    protected abstract bool CreateVisualisationOptions(VisualisationOptionsProperties prop);

    protected abstract bool CreateObjectSet(SetProperties prop, ICpiSection section);
    protected abstract bool CreateSmartSet(SetProperties prop, ICpiSection section);

    protected abstract ICpiSection CreateBsSection(BsSectionProperties prop);
    protected abstract bool CreateBsType(BsTypeProperties prop, ICpiSection section);
    protected abstract bool CloseElementBsType();
    protected abstract bool CreateBsItem(BsItemProperties prop, ICpiSection section);
    protected abstract bool CreateBsSet(string refID);
    protected abstract bool CloseElementBsItem();

    protected abstract bool CreateFitSection(CpiFitSectionProperties prop);
    protected abstract bool CreateItem(ItemProperties prop);
    protected abstract bool CreateItemData(ItemDataProperties prop);
    protected abstract bool CreateQtoInstance(QtoInstanceProperties prop);

    protected abstract ICpiSection CreateTopologySection(TopologySectionProperties prop);
    protected abstract bool CreateContactList(ContactListProperties prop);
    protected abstract bool CreateContact(ContactProperties prop);
    protected abstract bool CreateIntersectionList(IntersectionListProperties prop);
    protected abstract bool CreateIntersection(IntersectionProperties prop);
    protected abstract bool CreateHRef(HRefProperties prop);
    protected abstract bool CreateHRefRel(HRefRelProperties prop);

    protected abstract bool CreateUnitSection(CpiUnitSectionProperties prop);
    protected abstract bool CreateUnit(UnitProperties prop);

    protected abstract ICpiSection CreateClashSection(ClashSectionProperties prop);
    protected abstract bool CreateClashReport(ClashReportProperties prop);

    protected abstract ICpiSection CreateLoggingSection(LoggingSectionProperties prop);
    protected abstract bool CreateLevelDef(LevelDefProperties prop);
    protected abstract IMsgGrp CreateMsgGrp(MsgGrpProperties prop);
    protected abstract bool CreateMsgInfo(MsgInfoProperties prop, IMsgGrp msgGrp);

    protected abstract ICpiSection CreateWorkingSpaceSection(WorkingSpaceSectionProperties prop);
    protected abstract bool CreateWorkingSpace(WorkingSpaceProperties prop);

    protected abstract bool CreateActivitySection(ActivitySectionProperties prop);
    protected abstract bool CreateActivitySectionSchedule(ScheduleProperties prop);

    protected abstract bool CreatePerformanceFactorSection(CpiPerformanceFactorSectionProperties prop);
    protected abstract IPerformanceFactorGroup CreatePerformanceFactorGroup(PerformanceFactorGroupProperties prop, IPerformanceFactorGroup parentGrp);
    protected abstract bool CreatePerformanceFactor(PerformanceFactorProperties prop);
    protected abstract bool CreatePerformanceFactorForGroup(PerformanceFactorProperties prop, IPerformanceFactorGroup group);

    protected abstract bool CreateSim4DSection(CpiSim4DSectionProperties prop);
    protected abstract bool CreateSim4DAct2Qto(Act2QtoProperties prop);

    protected abstract bool CreateWbsSection(CpiWbsSectionProperties prop);
    protected abstract bool CreateWbsSectionWbs(CPIWbsProperties prop);

    protected abstract bool CreateBaseCurrency(BaseCurrencyProperties prop);
    protected abstract bool CreateCurrency(CurrencyProperties prop);
  }
}
