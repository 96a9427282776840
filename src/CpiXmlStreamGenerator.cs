/*
 * Routes loosely typed objects to one shared CpiXmlWriter so that CPI model data can be written as
 * XML. Each Write method receives its value as object and tries an as-cast to the single interface
 * or sequence type it handles. Only when that cast succeeds does it forward to the writer method
 * of the same name, passing the given XmlTextWriter. A null or mismatched value writes nothing and
 * raises no error. The last two methods pass a source and a writer delegate straight through, to
 * get the XML as bytes or as a string.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.CPI;
using System.Xml;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    public static class CpiXmlStreamGenerator
    {
        /// <summary>
        /// Created once, when the class is first used, and reused by every method here, so all
        /// calls from any caller go through this one writer instance.
        /// </summary>
        private static CpiXmlWriter _cpiXmlWriter = new CpiXmlWriter();

        public static void WriteBsSets(object obj, XmlTextWriter myXmlWriter)
        {
            // Because IEnumerable<T> is covariant, a list of any type implementing ISet also
            // passes this cast; a null argument or any other object makes the cast null, and
            // nothing is written.
            var sets = obj as IEnumerable<ISet>;
            if (sets != null)
            {
                _cpiXmlWriter.WriteBsSets(sets, myXmlWriter);
            }
        }

        public static void WriteCamera(object obj, XmlTextWriter xmlWriter)
        {
            var camera = obj as ICamera;
            if (camera != null)
            {
                _cpiXmlWriter.WriteCamera(camera, xmlWriter);
            }
        }

        public static void WriteClashGraphicData(object obj, XmlTextWriter xmlWriter)
        {
            var clash = obj as IClash;
            if (clash != null)
            {
                _cpiXmlWriter.WriteClashGraphicData(clash, xmlWriter);
            }
        }

        public static void WriteClashGroupPixmaps(object obj, XmlTextWriter xmlWriter)
        {
            var pixmaps = obj as IEnumerable<IPixmap>;
            if (pixmaps != null)
            {
                _cpiXmlWriter.WriteClashGroupPixmaps(pixmaps, xmlWriter);
            }
        }

        public static void WriteClashStack(object obj, XmlTextWriter xmlWriter)
        {
            var clashStack = obj as IClashStack;
            if (clashStack != null)
            {
                _cpiXmlWriter.WriteClashStack(clashStack, xmlWriter);
            }
        }

        public static void WriteClpPlanes(object obj, XmlTextWriter myXmlWriter)
        {
            var clpPlanes = obj as IEnumerable<IClpPlane>;
            if (clpPlanes != null)
            {
                _cpiXmlWriter.WriteClpPlanes(clpPlanes, myXmlWriter);
            }
        }

        public static void WriteCrewSize(object obj, XmlTextWriter xmlWriter)
        {
            var crewSize = obj as ICrewSize;
            if (crewSize != null)
            {
                _cpiXmlWriter.WriteCrewSize(crewSize, xmlWriter);
            }
        }

        public static void WriteDirectional(object obj, XmlTextWriter myXmlWriter)
        {
            var directional = obj as IDirectional;
            if (directional != null)
            {
                _cpiXmlWriter.WriteDirectional(directional, myXmlWriter);
            }
        }

        public static void WriteEffort(object obj, XmlTextWriter xmlWriter)
        {
            var effort = obj as IEffort;
            if (effort != null)
            {
                _cpiXmlWriter.WriteEffort(effort, xmlWriter);
            }
        }

        public static void WriteEquipment(object obj, XmlTextWriter xmlWriter)
        {
            var equipment = obj as IEquipment;
            if (equipment != null)
            {
                _cpiXmlWriter.WriteEquipment(equipment, xmlWriter);
            }
        }

        public static void WritePositional(object obj, XmlTextWriter myXmlWriter)
        {
            var positional = obj as IPositional;
            if (positional != null)
            {
                _cpiXmlWriter.WritePositional(positional, myXmlWriter);
            }
        }

        public static void WriteSpot(object obj, XmlTextWriter myXmlWriter)
        {
            var spot = obj as ISpot;
            if (spot != null)
            {
                _cpiXmlWriter.WriteSpot(spot, myXmlWriter);
            }
        }

        public static void WriteObject3DData(object cpiObject3D, XmlTextWriter myXmlWriter)
        {
            // The unit handed to the writer is read from the object's own Unit property, so a
            // caller cannot choose a different unit through this method.
            var cpiObject = cpiObject3D as IObject3D;
            if (cpiObject != null)
            {
                _cpiXmlWriter.WriteObject3DData(cpiObject, myXmlWriter, cpiObject.Unit);
            }
        }

        /// <summary>
        /// Unlike the Write methods, these two do no type check here: source and delegate go
        /// straight to the shared writer, which decides how source is handled.
        /// </summary>
        public static byte[] WriteToByteArray(object source, CpiXmlWriter.WriteXmlDelegate writeXmlDelegate)
        {
            return _cpiXmlWriter.WriteToByteArray(source, writeXmlDelegate);
        }

        public static string WriteToString(object source, CpiXmlWriter.WriteXmlDelegate writeXmlDelegate)
        {
            return _cpiXmlWriter.WriteToString(source, writeXmlDelegate);
        }
    }
}
