using System;
using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Model.Geometry3D;
using CALBETO.Visual.Components.CPI.Common;
namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Default Reader class
    /// </summary>
    public abstract class ModelReaderDefault : ModelReadWriteBase, IModelReader 
    {
        /// <summary>
        /// Default Contructor for ModelReader object
        /// </summary>
        public ModelReaderDefault()
        {
        }

        #region IModelReader Members

        public string CpiXmlFileName
        {
            get;
            set;
        }

        public string ProjectPath
        {
            get;
            set;
        }

        public string[] ProjectSubFolders
        {
            get;
            set;
        }

        public IEnumerable<string> CpiXmlFileList
        {
            get;
            set;
        }

        public HashSet<string> NewFiles
        {
            get;
            protected set;
        }

        /// <summary>
        /// Resets all reader state; a new CpiModel is set before Reset so that Reset clears an
        /// existing model.
        /// </summary>
        public virtual void ReInitialize()
        {
            CpiModel = new CpiModel();
            CpiXmlFileList = null;
            CpiXmlFileName = string.Empty;
            ProjectPath = string.Empty;
            ProjectSubFolders = null;

            NewFiles = null;
            
            
            // Must run after CpiModel is set, because Reset dereferences it.
            Reset();


        }

        /// <summary>
        /// Reset
        /// Empty the CpiModel
        /// </summary>
        public void Reset()
        {
            this.CpiModel.Clear();
           
            _filter.Clear();
            
            
        }


        /// <summary>
        /// Read the CPI-Xml file. Default implementation returns 0.
        /// </summary>
        /// <returns></returns>
        public virtual int Read()
        {
            return 0;
        }

        /// <summary>
        /// Update a part of the model via the CPI-Xml file. Default implementation returns 0.
        /// </summary>
        /// <returns></returns>
        public virtual int Update()
        {
            return 0;
        }

        /// <summary>
        /// Append a CPI-Xml to the existing model. Default implementation returns 0.
        /// </summary>
        /// <returns></returns>
        public virtual int Append()
        {
            return 0;
        }


        /// <summary>
        /// All housecleaning after reader has finished.
        /// </summary>
        public void Finish()
        {
            // Requires CpiModel and its Project to be set; the CpiModel setter always supplies a
            // Project.
            this.CpiModel.Project.SetUpCoreModels(this.ProjectPath);

            // Only file readers fall back to the merged model; when Objects is null or the project
            // asks for the merged model, it replaces Objects.
            if (DataSourceType == DataSourceType.CpiXmlFile )
            {
                if (this.CpiModel.Objects == null ||  this.CpiModel.Project.UseMergedModel)
                {
                    this.CpiModel.Objects = this.CpiModel.Project.MergedModel;
                }
            }
        }

        #endregion

        #region privat Members

        private ICpiModel _cpiModel;
        private ModelFilter _filter = new ModelFilter();

        #endregion

        /// <summary>
        /// Gets or sets the CpiModel
        /// </summary>
        public ICpiModel CpiModel
        {
            get
            {
                return _cpiModel;
            }
            set
            {
                // Any value that is not a CpiModel is stored as null; a model without a Project
                // gets an empty one, so Project is non-null afterwards.
                _cpiModel = value as CpiModel;
                if ((_cpiModel != null) && (_cpiModel.Project == null ))
                {
                    _cpiModel.Project =   new CALBETO.Visual.Components.Model.CPI.Project(string.Empty);
                }
            }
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
                // As in the writer, null clears the filter and never stores null.
                if (value == null )
                {
                    _filter.Clear();
                }
                else
                {
                    _filter = value;
                }
            }
        }



        /// <summary>
        /// Gets one property from an ICpiObject whcih is referenced by the refId.
        /// Default implenmentation is retuerning null. Must be overridden.
        /// </summary>
        /// <param name="refId"></param>
        /// <param name="name">Name of Propert</param>
        /// <returns></returns>
        public virtual IProperty ReadCpiProperty(string refId, string name)
        {
            return null;
        }

        /// <summary>
        /// Gets all properties from a ICpiObject  which is referenced by the refId.
        /// Default implenmentation is retuerning null. Must be overridden.
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        public virtual List<IProperty> ReadCpiProperties(string refId)
        {
            return null;
        }

        /// <summary>
        /// Gets complete geometry form a Cpi-Object.
        /// Default implenmentation is retuerning false. Must be overridden.
        /// </summary>
        /// <param name="object3D"></param>
        /// <returns></returns>
        public virtual bool ReadCpiGeometry(IObject3D object3D)
        {
            return false;
        }
        
    }
}
