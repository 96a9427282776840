/*
 * Builds IPolygon objects from the polygon children of the navigator's node. Each polygon's points
 * attribute gives vertex numbers, which are looked up in the supplied dictionary, and its
 * tessellation triangles are copied in from ParseTessellation.
 */
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Model.Geometry3D;
using System.Collections.Generic;
using System.Xml.XPath;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    public partial class XmlHelper
    {
        /// <summary>
        /// Reads the polygon children: their point numbers in order, and their tessellation.
        /// Returns null when there are none, like the other parsers.
        /// </summary>
        private IList<IPolygon> ParsePolygons(XPathNavigator navigator, IDictionary<int, IVertex> vertices, ICpiModelFactory modelFactory)
        {
            var nodes = navigator.Select("polygon");
            IList<IPolygon> result = null;
            if (nodes.Count > 0)
            {
                result = new List<IPolygon>(nodes.Count);
                while (nodes.MoveNext())
                {
                    var polygon = new Polygon();
                    // Point numbers are read as doubles and truncated to int keys, so 3.0 becomes
                    // 3. A number missing from the dictionary throws KeyNotFoundException.
                    var points = nodes.Current.GetAttributeAsDoubleArray("points", "");
                    // A polygon without a points attribute is still added, with an empty vertex
                    // list.
                    if (points != null)
                    {
                        foreach (var nr in points)
                            polygon.Vertices.Add(vertices[(int)nr]);
                    }
                    var tessellation = this.ParseTessellation(nodes, vertices, modelFactory);
                    if (tessellation != null)
                    {
                        foreach (var t in tessellation)
                            polygon.Tessellation.Add(t);
                    }
                    result.Add(polygon);
                }
            }
            return result;
        }
    }
}
