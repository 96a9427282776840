using System;
using System.Linq;
using CALBETO.Visual.Components.CPI;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Extension near colors to generate an int32 as a color-id
    /// </summary>
    public static class ExtensionClasses
    {
        /// <summary>
        /// create an int32 color value from an IColor.
        /// </summary>
        public static int ConvertToInt32(this IColor color)
        {
            // Packs R, G and B into 0xRRGGBB; for example R=1, G=2, B=3 gives 65536 + 512 + 3 =
            // 66051. Alpha is not included.
            int colorint32 = 0;
            colorint32 += color.R * 65536;   // 16 nach links
            colorint32 += color.G * 256;     // 8 nach links
            colorint32 += color.B;
            return colorint32;
        }

        /// <summary>
        /// parse an Int32 Color value (*.szp file)
        /// </summary>
        public static IColor ParseInt32Double(this IColor color, int colorAsInt32, double alpha)
        {
            // Sets alpha before ParseInt32, so a null color throws here instead of being passed
            // through.
            color.A = (float)alpha;
            return ParseInt32(color, colorAsInt32 );  
        }

        /// <summary>
        /// parse an Int32 Color value (*.szp file)
        /// </summary>
        public static IColor ParseInt32(this IColor color, int colorAsInt32 )
        {
            // A null color is returned unchanged; bits above 24 in the input are ignored.
            if (color != null)
            {
                // hier bitweise(!) umwandeln (weil aus *.szp kommend!)
                color.R = (byte)((colorAsInt32 >> 16) & 0xff);
                color.G = (byte)((colorAsInt32 >> 8) & 0xff);
                color.B = (byte)(colorAsInt32 & 0xff);
            }
            return color;
        }

       
    }
}
