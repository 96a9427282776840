/*
 * Gathers static helpers used around the CPI model. They assign persistence keys and versions,
 * classify geometry objects and sections, and choose a model reader or writer for a data source.
 * They also move a root container's translation and rotation matrix to and from a small XML
 * string. The application-server readers and writers, and the XML-file writer, are created by
 * assembly and type name at run time, so those assemblies must be loadable when the factory is
 * called. The class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.Model.Geometry3D;
using System.Globalization;
using CALBETO.Visual.Components.CPI.Xml;
using System.IO;


namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using CALBETO.Visual.Components.CPI;

  

    /// <summary>
    /// The ModelFactory class 
    /// provides basic function for the creation of the ICpi- and Ým-Classes
    /// </summary>
    /// <remarks>
    /// ModelFactory allows the creation of dependent objects (in the view of the Cpi Implemetation)
    /// </remarks>
    public static class ModelFactory
    {
        /// <summary>
        /// Creates a unique pKey for the Cpi-Object
        /// </summary>
        /// <param name="cpiobject"></param>
        /// <returns></returns>
        public static string SetGetPKey(ICpiObject cpiobject)
        {
            // The as-cast turns any object not implementing ICpiPersistence into null, so such
            // objects end in the NotImplementedException of the overload below rather than in an
            // InvalidCastException.
            return SetGetPKey(cpiobject as ICpiPersistence);
        }

        /// <summary>
        /// Creates a unique pKey for the Cpi-persist-Object
        /// </summary>
        public static string SetGetPKey(ICpiPersistence cpiobject)
        {
            if (cpiobject == null)
            {
                throw new NotImplementedException("ICpiPersistence is not implemented");
            }

            // A key is generated only on the first request and then kept on the object, so
            // repeated calls return the same value. The N format gives 32 hexadecimal digits
            // without hyphens.
            if (string.IsNullOrEmpty(cpiobject.PKeyStr))
            {
                cpiobject.PKeyStr = Guid.NewGuid().ToString("N");
            }

            return cpiobject.PKeyStr;
        }


        /// <summary>
        /// Fills the pKey and Version properties on the according interface for Cpi-Rela Type
        /// </summary>
        /// <param name="pKey"></param>
        /// <param name="Id"></param>
        /// <param name="Version"></param>
        public static void SetPKeyVersion(ICpiPersistence pKey,  int Id,  int Version)
        {
            // This overload sets the integer key and leaves PKeyStr untouched; the string overload
            // below does the reverse, and both set Version.
            pKey.PKeyInt = Id;   
            pKey.Version = Version;
        }

        /// <summary>
        /// Fills the pKey (as string) and Version properties on the according interface for Cpi-Rela Type
        /// </summary>
        /// <param name="pKey"></param>
        /// <param name="pkeystr"></param>
        /// <param name="Version"></param>
        public static void SetPKeyVersion(ICpiPersistence pKey, string pkeystr, int Version)
        {
            pKey.PKeyStr = pkeystr;
            pKey.Version = Version;
        }


        public static GeometryObjectTypes GetGeometryObjectType(ICpiObject geometryObject)
        {
            // IObject2D is checked before IObject3D, so an object implementing both is reported as
            // Object2D; null or any other type gives Undefined.
            var retval = GeometryObjectTypes.Undefined;

            if (geometryObject is IObject2D)
            {
                retval = GeometryObjectTypes.Object2D;
            }
            else if (geometryObject is IObject3D)
            {
                retval = GeometryObjectTypes.Object3D;
            }

            return retval;
        } //get geometry object type from any geometry object


        public static T CreateClazzFromTypeFromAssembly<T>(string assemblyname, string typeName)
        {
            // Assembly.Load takes an assembly display name, like the short names passed by the
            // reader and writer factories below, not a file path.
            Assembly pluginAssembly = Assembly.Load(assemblyname);
            Type type;
            if (pluginAssembly != null)
            {
                type = pluginAssembly.GetType(typeName);
            }
            else
            {
                throw new FileNotFoundException("LoadTypeFromAssembly assembly not found");
            }

            // Assembly.GetType returns null for a type name it cannot find, and that case is
            // turned into the TypeLoadException below.
            if (type != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the found
                // type, and the cast throws InvalidCastException if that type does not implement
                // T.
                return (T)Activator.CreateInstance(type);
            }
            else
            {
                throw new TypeLoadException("LoadTypeFromAssembly type in assembly not found");
            }


        } //creates an instance of a type in another assembly

        public static IModelReader CreateModelReader(DataSourceType datasourceType)
        {
            IModelReader retval = null;
            // Any data source value not listed falls to default and returns null, so callers must
            // check the result. Only the XML-file reader is constructed directly; the other two
            // come from assemblies loaded by name.
            switch (datasourceType)
            {
                case DataSourceType.CpiXmlFile:
                    retval = new CpiXmlModelReader();
                    break;
                case DataSourceType.AppServerClient:
                    retval = CreateClazzFromTypeFromAssembly<IModelReader>(
                        "CALBETO.Visual.Services.CpiModel.Client.Logic",
                        "CALBETO.Visual.Services.CpiModel.Client.Logic.CpiReaderWriter.ClientModelReader");
                    break;
                case DataSourceType.AppServerServer:
                    retval = CreateClazzFromTypeFromAssembly<IModelReader>(
                        "CALBETO.Visual.Services.CpiModel.BusinessComponents",
                        "CALBETO.Visual.Services.CpiModel.BusinessComponents.CpiReaderWriter.ServerModelReader");
                    break;
                default:
                    break;
            }

            return retval;
        } //create model reader based on datasource using dynamic assembly loading

        public static IModelWriter CreateModelWriter(DataSourceType datasourceType)
        {
            IModelWriter retval = null;
            // Here even the XML-file writer is created by name, from the assembly named
            // CALBETO.Visual.Services.CpiModel.Shared; unlisted values again return null.
            switch (datasourceType)
            {
                case DataSourceType.CpiXmlFile:
                    retval = CreateClazzFromTypeFromAssembly<IModelWriter>(
                        "CALBETO.Visual.Services.CpiModel.Shared",
                        "CALBETO.Visual.Services.CpiModel.Shared.CpiXmlModelWriter");
                    break;
                case DataSourceType.AppServerClient:
                    retval = CreateClazzFromTypeFromAssembly<IModelWriter>(
                        "CALBETO.Visual.Services.CpiModel.Client.Logic",
                        "CALBETO.Visual.Services.CpiModel.Client.Logic.CpiReaderWriter.ClientModelWriter");
                    break;
                case DataSourceType.AppServerServer:
                    retval = CreateClazzFromTypeFromAssembly<IModelWriter>(
                        "CALBETO.Visual.Services.CpiModel.BusinessComponents",
                        "CALBETO.Visual.Services.CpiModel.BusinessComponents.CpiReaderWriter.ServerModelWriter");
                    break;
                default:
                    break;
            }

            return retval;
        } //create model writer based on datasource using dynamic assembly loading


        /// <summary>
        /// Returns the Section-Discriminator value for linq-to-XML as a three letter string
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public static string SectionDescriminatorValue(ICpiSection section)
        {
            // The checks run in this order and the first matching interface wins, so a section
            // implementing more than one of them gets the earlier code. A null section, or one
            // matching none, yields n/a.
            string retVal = "n/a";

            if (section is ICpiObjectSection)
            {
                retVal = "OBJ";
            }
            else if (section is ICpiLoggingSection)
            {
                retVal = "LOG";
            }
            else if (section is ICpiClashSection)
            {
                retVal = "CSH";
            }
            else if (section is ICpiFitSection)
            {
                retVal = "FIT";
            }
            else if (section is ICpiBsSection)
            {
                retVal = "BSS";
            }
            else if (section is ICpiCurrencySection)
            {
                retVal = "CNY";
            }
            else if (section is ICpiSim4DSection)
            {
                retVal = "SIM";
            }
            else if (section is ICpiTopologySection)
            {
                retVal = "TPP";
            }
            else if (section is ICpiUnitSection)
            {
                retVal = "UNT";
            }
            else if (section is ICpiPerformanceFactorSection)
            {
                retVal = "PRF";
            }
            else if (section is ICpiVisualisationSection)
            {
                retVal = "VIS";
            }
            else if (section is ICpiWbsSection)
            {
                retVal = "WBS";
            }
            else if (section is ICpiActivitySection)
            {
                retVal = "ACT";
            }

            return retVal;
        }

        public static bool TransformationFromXmlString(string transformationXmlString, IRootContainer rootContainer)
        {
            // A null string returns false and leaves the container unchanged; any non-null string
            // must be well-formed XML, or XElement.Load throws.
            if (transformationXmlString != null)
            {
                var xtrans = XElement.Load(new StringReader(transformationXmlString));
                int i = 0;

                // Descendants searches at any depth, so val elements under every Translation
                // element are collected. The query runs twice, once in Count to size the array and
                // once to fill it.
                var translations = xtrans.Descendants("Translation").Descendants("val")
                    .Select(p => p.Value);
                var translation = new double[translations.Count()];

                foreach (var value in translations)
                {
                    // Parsing uses the invariant culture, so values must use a dot as the decimal
                    // separator, for example 0.5, whatever the machine's locale.
                    translation[i++] =
                        Convert.ToDouble(value, CultureInfo.InvariantCulture.NumberFormat);
                }

                i = 0;
                var inputValues = xtrans.Descendants("MatrixRotation").Descendants("val")
                    .Select(p => p.Value);

                var matrix = new double[3, 3];
                foreach (var value in inputValues)
                {
                    // Values fill the matrix row by row: index i maps to row i / 3 and column i %
                    // 3, so the sixth value (i = 5) goes to row 1, column 2. Fewer than nine
                    // values leave the remaining cells at 0, and a tenth would index row 3 and
                    // throw IndexOutOfRangeException.
                    matrix[i / 3, i % 3] = Convert.ToDouble(value, CultureInfo.InvariantCulture.NumberFormat);
                    i++;
                }

                // Both arrays replace the container's previous values, even when the XML held no
                // val elements, which gives an empty translation and an all-zero matrix.
                rootContainer.Translation = translation;
                rootContainer.MatrixRotation = matrix;
                return true;
            }
            return false;
        }

        public static string TransformationMatrix2XmlString(IRootContainer rootContainer)
        {

            IList<XElement> items = new List<XElement>(9);
            // Looping from lower to upper bound in both dimensions emits the cells row by row, the
            // order the parser above reads them back in. For example, an identity matrix gives the
            // values 1,0,0,0,1,0,0,0,1.
            int rowCount = rootContainer.MatrixRotation.GetUpperBound(0);
            int colCount = rootContainer.MatrixRotation.GetUpperBound(1);
            for (int row = rootContainer.MatrixRotation.GetLowerBound(0); row <= rowCount; row++)
            {
                for (int col = rootContainer.MatrixRotation.GetLowerBound(1); col <= colCount; col++)
                {
                    var value = rootContainer.MatrixRotation[row, col];
                    items.Add(new XElement("val",
                        value.ToString(CultureInfo.InvariantCulture.NumberFormat)));
                }
            }

            var translations = rootContainer.Translation;


            var xhierarchytransform = new XDocument(
                               new XElement("Transformation",
                                       new XElement("Translation", (from value in  translations
                                                                    select new XElement("val",
                                                                    value.ToString(CultureInfo.InvariantCulture.NumberFormat)
                                                                        ))),
                                       new XElement("MatrixRotation", (from value in items select value)))

                        );


            // DisableFormatting drops indentation and line breaks, giving one line such as
            // <Transformation><Translation><val>0</val>...; XDocument.ToString adds no XML
            // declaration.
            return xhierarchytransform.ToString(SaveOptions.DisableFormatting);
        }

    }
}
