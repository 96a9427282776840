using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Model.CPI;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Default implementation of CPI-XML-Writer
    /// </summary>
    public class CpiXmlWriter : global::CALBETO.Visual.Components.CPI.Xml.CpiXmlWriter
    {
        /// <summary>
        /// size in bytes of compressed data
        /// </summary>
        protected int _compressBytes;
        /// <summary>
        /// size in bytes of uncompressed data
        /// </summary>
        protected int _originBytes;

        /// <summary>
        /// See interface <see cref="ICpiModel"/>
        /// </summary>
        protected ICpiModel TheCpiModel { get; set; }

        /// <summary>
        /// constructor without a model, for writing single objects (CpiXmlStreamGenerator)
        /// </summary>
        public CpiXmlWriter()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="theModel">Model to save</param>
        public CpiXmlWriter (global::CALBETO.Visual.Components.CPI.ICpiModel theModel)
        {
            // The cast yields null when the model does not implement this namespace's ICpiModel,
            // so WriteToFile would then fail on first access.
            TheCpiModel = theModel as ICpiModel;
        }

        /// <summary>
        /// write single CpiXml file
        /// </summary>
        /// <param name="outXMLFilename">out index-XML command file name</param>
        public void WriteToFile(string outXMLFilename)
        {
            // A fresh base writer is used so this instance's own state is not touched; only Filter
            // and DoIDMapping are carried over.
            var tmpCpiWriter = new global::CALBETO.Visual.Components.CPI.Xml.CpiXmlWriter();
            tmpCpiWriter.Filter = Filter;
            tmpCpiWriter.DoIDMapping = DoIDMapping;
            // If model has a project, set names !
            if (TheCpiModel.Project != null)
            {
                // Only empty names are filled from the project, so names already set on the
                // context are kept.
                if (string.IsNullOrEmpty(TheCpiModel.Objects.Context.ApplicationName))
                    TheCpiModel.Objects.Context.ApplicationName = TheCpiModel.Project.ApplicationName;
                if (string.IsNullOrEmpty(TheCpiModel.Objects.Context.ApplicationVersion))
                    TheCpiModel.Objects.Context.ApplicationVersion = TheCpiModel.Project.ApplicationVersion;

                // Use project writer to support project parameters, e.g. compression
                tmpCpiWriter.ProgressMonitor = TheCpiModel.Project.ProgressMonitor;

                ((global::CALBETO.Visual.Components.Model.CPI.Project)TheCpiModel.Project).WriteSingleCpiXml(tmpCpiWriter, TheCpiModel.Objects, outXMLFilename, false);
            }
            else
            {
                // No project means no progress monitor and no project parameters such as
                // compression.
                global::CALBETO.Visual.Components.CPI.Xml.Common.WriteToFile(tmpCpiWriter, TheCpiModel.Objects, outXMLFilename, false);
            }
        }

    }
}
