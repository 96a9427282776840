/*
 * Connects the CPI-XML reader and writer to the model I/O base classes. On the writer side, the
 * base class runs first, and then the model, Filter and DoIDMapping go to a writer that saves to
 * CpiXmlFileName. On the reader side, each operation builds a CpiXmlReader that shares the model
 * and Filter, sets the read mode to suit the operation, and passes the reader to the model's
 * Project. The project must be the concrete Project type, or the operation returns -1. Read and
 * Update record the files they read in NewFiles, while the property and geometry lookups only work
 * on a merged model.
 */
using System;
using System.Linq;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Create CPI-XML-Writer objekte realizing <see cref="IModelWriter"/>
    /// </summary>
    public class CpiXmlModelWriter : ModelWriterDefault
    {
        /// <summary>
        /// Create a CPI-XML-Writer
        /// </summary>
        /// <returns></returns>
        public override int Write()
        {
            // Runs before the writer is built, so anything it sets up is in place before Filter
            // and DoIDMapping are copied below.
            base.Write();    // prepares filters and so on

            var theWriter = new CpiXmlWriter(CpiModel)
            {
                Filter = Filter,
                DoIDMapping = DoIDMapping,
            };
            theWriter.WriteToFile(CpiXmlFileName);
            // Returns 0 whenever WriteToFile returns normally.
            return 0;
        }
    }

    /// <summary>
    /// Create CPI-XML-Reader objekte realizing <see cref="IModelReader"/>
    /// </summary>
    public class CpiXmlModelReader : ModelReaderDefault
    {
        /// <summary>
        /// Create a CPI-XML-Reader
        /// </summary>
        /// <returns></returns>
        public override int Read()
        {
            // The reader shares this model and Filter, and Read mode is chosen here; Update and
            // Append build the same reader with their own modes.
            var cpiXmlReader = new CpiXmlReader(CpiModel, new CpiModelFactory())
            {
                Filter = Filter,
                ReadMode = CpiXmlReaderBase.EReadMode.Read
            };

            // The reading methods exist only on the concrete Project, so a null project or any
            // other IProject implementation gives -1 without reading anything.
            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project == null)
                return -1;
            // Sources are tried in a fixed priority: a single file name wins over a file list,
            // which wins over a project folder. If none is set, nothing is read, 0 is still
            // returned and NewFiles keeps its previous value.
            if (!string.IsNullOrEmpty(CpiXmlFileName))
            {
                // Core application wants to define a FQFN!
                CpiModel.Objects = project.ReadSingleCpiXml(CpiXmlFileName, cpiXmlReader);
                NewFiles = new HashSet<string>();
                // The name is stored lower-cased, so "C:\Data\A.cpixml" is kept as
                // "c:\data\a.cpixml".
                NewFiles.Add(CpiXmlFileName.ToLower());
            }
            else if (CpiXmlFileList != null && CpiXmlFileList.Count() > 0)
            {
                // save info for partial reading
                NewFiles = project.ReadProjectFromFiles(CpiXmlFileList, null, cpiXmlReader);
            }
            else if (!string.IsNullOrEmpty(ProjectPath))
            {
                // save info for partial reading
                NewFiles = project.ReadProjectFromXml(ProjectPath, ProjectSubFolders, cpiXmlReader);
            }
            return 0;
        }

        public override int Update()
        {
            var cpiXmlReader = new CpiXmlReader(CpiModel, new CpiModelFactory())
            {
                Filter = Filter,
                ReadMode = CpiXmlReaderBase.EReadMode.Update
            };

            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project == null)
                return -1;
            // Update reads only from an explicit file list. Without a non-empty list it returns 0
            // and NewFiles keeps its previous value.
            if (CpiXmlFileList != null && CpiXmlFileList.Count() > 0)
            {
                NewFiles = project.UpdateProjectFromFiles(CpiXmlFileList, cpiXmlReader);
            }
            return 0;
        }

        public override int Append()
        {
            var cpiXmlReader = new CpiXmlReader(CpiModel, new CpiModelFactory())
            {
                Filter = Filter,
                ReadMode = CpiXmlReaderBase.EReadMode.Append
            };

            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project == null)
                return -1;
            // Nothing is appended when the map is null or empty, and Append never changes
            // NewFiles.
            if (CpiXmlAppendMap != null && CpiXmlAppendMap.Count > 0)
            {
                project.AppendProjectFromFiles(CpiXmlAppendMap, cpiXmlReader);
            }
            return 0;
        }

        #region IProject
        public override IProperty ReadCpiProperty(string refId, string name)
        {
            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project != null)
            {
                // Lookups are served only from the merged model data. For a valid project without
                // a merged model, the result is null.
                if (project.UseMergedModel)
                {
                    CpiXmlReader reader = new CpiXmlReader(CpiModel, new CpiModelFactory()) { Filter = Filter };
                    return project.ReadCpiProperty(refId, name, reader, "$mergedCpiData.cpixml");
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// See interface <see cref="IProject"/>
        /// </summary>
        public override List<IProperty> ReadCpiProperties(string refId)
        {
            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project != null)
            {
                if (project.UseMergedModel)
                {
                    CpiXmlReader reader = new CpiXmlReader(CpiModel, new CpiModelFactory()) { Filter = Filter };
                    return project.ReadCpiProperties(refId, reader, "$mergedCpiData.cpixml");
                }
                return null;
            }
            // Unlike the branch above, a missing project gives an empty list rather than null, so
            // callers have to handle both results.
            return new List<IProperty>();
        }

        /// <summary>
        /// See interface <see cref="IProject"/>
        /// </summary>
        public override bool ReadCpiGeometry(IObject3D object3D)
        {
            var project = CpiModel.Project as CALBETO.Visual.Components.Model.CPI.Project;
            if (project != null)
            {
                if (project.UseMergedModel)
                {
                    CpiXmlReader reader = new CpiXmlReader(CpiModel, new CpiModelFactory()) { Filter = Filter };
                    // The geometry is loaded into the given object. The result is false when there
                    // is no concrete project or no merged model.
                    return project.ReadCpiGeometry(object3D, reader, "$mergedCpiData.cpixml");
                }
                return false;
            }
            return false;
        }
        #endregion
    }
}
