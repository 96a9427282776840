using System.Collections.Generic;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using CALBETO.Visual.Components.CPI.Common;
    using CALBETO.Visual.Components.CPI.Xml;
    using CALBETO.Visual.Components.Model.CPI;

    /// <summary>
    /// Basic Model Read Write helper
    /// </summary>
    public class ModelReadWriteBase : IModelReadWriteBase
    {

        #region IModelReadWriteBase Members

        /// <summary>
        /// Plain settable state shared by readers and writers; no defaults, so CpiXmlAppendMap
        /// stays null until assigned.
        /// </summary>
        public Dictionary<string, CpiObjects> CpiXmlAppendMap
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dacurrent ModelNodeId
        /// </summary>
        public int ModelNodeId
        {
            get;
            set;
        }

        /// <summary>
        /// gets and sets the modelpart ID for read and write
        /// </summary>
        public int? ModelPartId
        {
            // Nullable: null means no specific model part is targeted.
            get;
            set;
        }

        public DataSourceType DataSourceType { get; set; }

      

        #endregion

 
      
    }
}
