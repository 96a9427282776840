using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.Model.Geometry3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using System.Linq;

    /// <summary>
    /// class implemnts the IModelWriter interface
    /// </summary>
    public class ModelWriterDefault : ModelReadWriteBase,  IModelWriter
    {
        #region Constructor
        /// <summary>
        /// Default Constructor for ModelWriterDefualt
        /// New object with ID-Mapping
        /// </summary>
        public ModelWriterDefault()
        {
            // ID-Mapping is on by default; ReInitialize and Reset turn it on again.
            DoIDMapping = true;
        }
        #endregion


        #region Privat Members
        /// <summary>
        /// Objects which have to be deleted, stored by their type
        /// </summary>
        private Dictionary<string, List<string>> _deleteObjects = new Dictionary<string, List<string>>();
        /// <summary>
        /// Filter for Read/Write process
        /// </summary>
        private ModelFilter _filter = new ModelFilter();

        #endregion

        #region IModelWriter Members

        public void ReInitialize()
        {
            DoIDMapping = true;
            _filter.Clear();
            _deleteObjects.Clear();
            CpiXmlFileName = string.Empty;
            // Replaces the model object, unlike Reset, which clears the existing one and needs
            // CpiModel to be non-null.
            this.CpiModel = new CpiModel();
        }

        /// <summary>
        /// Inital reset of all members
        /// </summary>
        public void Reset()
        {
            DoIDMapping = true;
            this.CpiModel.Clear();
            _filter.Clear();
            _deleteObjects.Clear();
            CpiXmlFileName = string.Empty;
        }

        /// <summary>
        /// Allow / Disallow ID-Mapping. Old Cpi-Ids will be excluded if true
        /// </summary>
        public bool DoIDMapping
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Filter-Object 
        /// </summary>
        public ModelFilter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Assigning null clears the current filter instead of storing null, so Filter
                // never returns null.
                if (value == null)
                {
                    _filter.Clear();
                }
                else
                {
                    _filter = value;
                }
            }
        }

        /// <remarks/>
        public ICpiModel CpiModel
        {
            get;
            set;
        }


        /// <summary>
        /// Cpi Xml File name to write
        /// </summary>

        public string CpiXmlFileName
        {
            get;
            set;
        }

        /// <summary>
        /// This method writes the Cpi-Xml file on harddisk. You must set an filename before
        /// </summary>
        /// <returns>0 if successful </returns>
        public virtual int Write()
        {
            return 0;
        }

        #endregion

        public virtual void Delete(ICpiPersistence persistObject)
        {
            // are objects persisted... if not --> nothing to do
            if (persistObject.IsPersistent() == false) { return; }
            
            // currency sections may have negative PKeyInt
            string myPKey = (persistObject is IBaseCurrency) ?
                                        persistObject.PKeyInt.ToString() : 
                                        persistObject.PKeyStr;
            // get all classes types, which are being brokered using the ICpiObject interface
            System.Type objectType = persistObject.GetType();
            // Collects every interface of the object that names a brokered type; generic base
            // interfaces are left out so that only the concrete kind remains.
            System.Type[] typeArray= objectType.FindInterfaces(
                (objType, filterCriteria) =>
                {
                    bool retVal = false;
                    if ((typeof(ICpiObject).IsAssignableFrom(objType)) &&
                        (objType != typeof(ICpiObject)) &&
                        (objType != typeof(IContainerBase)) &&
                        (objType != typeof(ISet)) &&
                        (objType != typeof(IGeometryObject)))
                    {
                        retVal = true;
                    }
                    // the following two statements are no brokered objects or interfaces, but types used 
                    // in CpiObject itself... as these are stored in the property/formula tables, they need
                    // to be included
                    else if ((objType == typeof(IResult)) ||
                             (objType == typeof(IProperty)) ||
                             (objType == typeof(IFormula)) ||
                             (objType == typeof(IContact)) ||
                             (objType == typeof(IContactList)) ||
                             (objType == typeof(IIntersectionList)) ||
                             (objType == typeof(IIntersection)) ||
                             (objType == typeof(IHRefRel)) ||
                             (objType == typeof(IUnit)) ||
                             (objType == typeof(ICpiUnitSection)) || 
                             (objType == typeof(INote)) ||
                             (objType == typeof(IMsgInfo)) ||
                             (objType == typeof(IBaseCurrency)) ||
                             (objType == typeof(ILight)) || 
                             (objType == typeof(IVisualisationType)) ||
                             (objType == typeof(IVisualisationState)))
                    {
                        retVal = true;
                    }
                    return retVal;
                }
            , null);
            // what we found should only have a length of one
            if ((typeArray != null) && (typeArray.Length == 1))
            {
                string myType = typeArray[0].FullName;
                
                // if we already have something to delete in this type
                if (_deleteObjects.ContainsKey(myType))
                {
                    List<string> pKeyList = null;
                    _deleteObjects.TryGetValue(myType, out pKeyList);
                    pKeyList.Add(myPKey);
                }
                else
                {
                    var pKeyList = new List<string>();
                    pKeyList.Add(myPKey);
                    _deleteObjects.Add(myType, pKeyList);
                }
            }
        }

        /// <summary>
        /// Turns the queue into parallel arrays: typeArray[i] names the type whose keys are in
        /// pKeyArray[i].
        /// </summary>
        protected bool CommitDeletedObjects()
        {
            // convert objects to prepare for proxy method call
            bool retVal;
            string[] typeArray = new string[_deleteObjects.Count];
            string[][] pKeyArray = new string[_deleteObjects.Count][];
            int i = 0;
            foreach (var pair in _deleteObjects)
            {
                typeArray[i] = pair.Key;
                pKeyArray[i] = pair.Value.ToArray();
                i++;
            }
            
            // call "call-back"-descedent
            retVal = DeleteCpiObjects(typeArray, pKeyArray);

            // clear
            _deleteObjects.Clear();
            
            return retVal;
        }

        /// <summary>
        /// "call-back"-message wich should be overridden in descendant classes to retrieve information about
        /// objects being deleted.
        /// returns true if successful
        /// </summary>
        /// <param name="types"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        protected virtual bool DeleteCpiObjects(string[] types, string[][] ids)
        {
            // The base implementation discards the data and reports success.
            return true;
        }
    }
}
