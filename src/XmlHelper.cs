/*
 * Builds 3D geometry from an XML string and attaches it to an owner object. AnalyseGeometryData
 * loads the document and reads the numbered point elements into a vertex map, converting them to
 * the base unit and optionally rotating and translating them. Triangles, faces and solids are then
 * parsed from child elements and refer to those vertex objects by number, so primitives that share
 * a point share one object. Faces nest triangles and polygons, solids nest faces, and a triangle
 * may carry texture coordinates. Optional oriented bounding boxes are read last, and only when no
 * transform was given.
 */
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.Model.Geometry3D;
using CALBETO.Visual.Components.Util;
using CALBETO.Visual.Components.Util.Geometry3D;
using CALBETO.Visual.Components.Util.VMP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    public partial class XmlHelper
    {
        /// <summary>
        /// Reads every direct "p" child of the navigator's current element into a map keyed by its
        /// "nr" attribute; a repeated number makes Dictionary.Add throw, so numbers must be unique.
        /// </summary>
        private IDictionary<int, IVertex> ParseVertices(XPathNavigator navigator, EUnit currUnit, ICpiModelFactory modelFactory)
        {
            var nodes = navigator.Select("p");
            IDictionary<int, IVertex> vertices = new Dictionary<int, IVertex>(nodes.Count);

            while (nodes.MoveNext())
            {
                int idx;
                IVertex vertex;
                var point = new Point();
                point.X = nodes.Current.GetAttributeAsDouble("x", "").Value;
                point.Y = nodes.Current.GetAttributeAsDouble("y", "").Value;
                point.Z = nodes.Current.GetAttributeAsDouble("z", "").Value;
                // Conversion happens on a temporary Point so the vertex receives coordinates
                // already in the base unit.
                point.ConvertToBaseUnit(currUnit);
                vertex = modelFactory.CreateVertexInstance();
                vertex.X = point.X;
                vertex.Y = point.Y;
                vertex.Z = point.Z;
                idx = nodes.Current.GetAttributeAsInt32("nr", "").Value;
                vertices.Add(idx, vertex);
            }
            return vertices;
        }

        /// <summary>
        /// Returns null, not an empty list, when the element has no "t" children; callers test for
        /// null before using the result.
        /// </summary>
        private IList<ITriangle> ParseTriangles(XPathNavigator navigator, IDictionary<int, IVertex> vertices, ICpiModelFactory modelFactory)
        {
            var nodes = navigator.Select("t");
            IList<ITriangle> result = null;
            if (nodes.Count > 0)
            {
                result = new List<ITriangle>(nodes.Count);
                while (nodes.MoveNext())
                {
                    var triangle = modelFactory.CreateTriangleInstance();
                    int idx1 = nodes.Current.GetAttributeAsInt32("p1", "").Value;
                    int idx2 = nodes.Current.GetAttributeAsInt32("p2", "").Value;
                    int idx3 = nodes.Current.GetAttributeAsInt32("p3", "").Value;
                    // Each "p1".."p3" value must be a key from ParseVertices, otherwise the
                    // dictionary indexer throws KeyNotFoundException.
                    triangle[0] = vertices[idx1];
                    triangle[1] = vertices[idx2];
                    triangle[2] = vertices[idx3];
                    // The iterator is passed so ParseTexture can step into this triangle's "tex"
                    // child and step back before MoveNext.
                    triangle.TextureCoords = ParseTexture(nodes, triangle.VerticesToList);
                    result.Add(triangle);
                }
            }
            return result;
        }
        /// <summary>
        /// Moves the iterator's current node into its "tess" child, parses the triangles there and
        /// moves back to the parent, so the caller's position is unchanged; returns null when there
        /// is no "tess" child.
        /// </summary>
        private IList<ITriangle> ParseTessellation(XPathNodeIterator nodes, IDictionary<int, IVertex> vertices, ICpiModelFactory modelFactory)
        {
            IList<ITriangle> result = null;
            var toChild = nodes.Current.MoveToChild("tess", "");
            if (toChild)
            {
                result = this.ParseTriangles(nodes.Current, vertices, modelFactory);
                nodes.Current.MoveToParent();
            }
            return result;
        }
        /// <summary>
        /// Pairs the "coords" values with the vertices in order: vertex i gets U = coords[2i] and V
        /// = coords[2i+1]. Returns null when there is no "tex" child, no coords, or too few values.
        /// </summary>
        private Dictionary<IVertex, TextureCoordinates> ParseTexture(XPathNodeIterator nodes, IEnumerable<IVertex> vertices)
        {
            Dictionary<IVertex, TextureCoordinates> textureCoords = null;
            if (nodes.Current.MoveToChild("tex", ""))
            {
                var coords = nodes.Current.GetAttributeAsDoubleArray("coords", "");
                if (coords != null)
                {
                    textureCoords = new Dictionary<IVertex, TextureCoordinates>();
                    IVertex lastVertex = null;
                    int i = 0;
                    foreach (var v in vertices)
                    {
                        // Only the first vertex is remembered, so the loop stops when that same
                        // vertex object comes round again.
                        if (v == lastVertex)
                            break;

                        if (lastVertex == null)
                            lastVertex = v;

                        // The pair for vertex i needs index 2i+1. Example: 4 values with 3
                        // vertices fail at i = 2, since 5 > 3.
                        if (i * 2 + 1 > coords.Count() - 1)
                        {
                            // The early return must also step back to the parent, or the caller's
                            // iterator would stay on the "tex" node.
                            nodes.Current.MoveToParent();
                            return null;
                        }

                        var tc = new TextureCoordinates();
                        tc.U = (float)coords[i * 2];
                        tc.V = (float)coords[i * 2 + 1];
                        i++;
                        textureCoords.Add(v, tc);
                    }
                }
                nodes.Current.MoveToParent();
            }

            return textureCoords;
        }

        /// <summary>
        /// Returns null when there are no "face" children; otherwise one face per element, each
        /// holding its direct triangles followed by its polygons.
        /// </summary>
        private IList<IFace> ParseFaces(XPathNavigator navigator, IDictionary<int, IVertex> vertices, ICpiModelFactory modelFactory)
        {
            var nodes = navigator.Select("face");
            IList<IFace> faces = null;
            if (nodes.Count > 0)
            {
                faces = new List<IFace>(nodes.Count);
                while (nodes.MoveNext())
                {
                    var face = modelFactory.CreateFaceInstance();
                    string shape = nodes.Current.GetAttribute("shape", "");
                    if (!string.IsNullOrEmpty(shape))
                    {
                        // Enum.Parse is case-sensitive and throws ArgumentException for a name
                        // that is not in EFaceShape; a missing or empty attribute gives Misc
                        // instead.
                        face.Shape = (EFaceShape)Enum.Parse(typeof(EFaceShape), shape);
                    }
                    else
                    {
                        face.Shape = EFaceShape.Misc;
                    }

                    var triangles = this.ParseTriangles(nodes.Current, vertices, modelFactory);
                    if (triangles != null)
                    {
                        foreach (var t in triangles)
                            face.Add(t);
                    }
                    { 
                        // The face is added to the list whether or not it held any triangles or
                        // polygons.
                        var polygons = this.ParsePolygons(nodes.Current, vertices, modelFactory);
                        if (polygons != null)
                        {
                            foreach (var p in polygons)
                                face.Add(p);
                        }

                        faces.Add(face);
                    }
                }
            }

            return faces;
        }

        /// <summary>
        /// Each "solid" child becomes one solid filled with the faces nested directly under it; a
        /// solid without faces is still added.
        /// </summary>
        private IList<ISolid> ParseSolids(XPathNavigator navigator, IDictionary<int, IVertex> vertices, ICpiModelFactory modelFactory)
        {            
            var nodes = navigator.Select("solid");
            IList<ISolid> solids = null;
            if (nodes.Count > 0)
            {
                solids = new List<ISolid>(nodes.Count);
                while (nodes.MoveNext())
                {
                    var solid = modelFactory.CreateSolidInstance();
                    var faces = this.ParseFaces(nodes.Current, vertices, modelFactory);
                    if (faces != null)
                    {
                        foreach (var f in faces)
                            solid.Add(f);
                    }

                    solids.Add(solid);
                }
            }

            return solids;
        }

        /// <summary>
        /// Reads only the first "optOBBxy" element: the origin needs at least three "ref" values,
        /// while the axes keep just X and Y from "vx" and "vy", and all of them, plus the height,
        /// are multiplied by one scale factor.
        /// </summary>
        private IOOBBxy ParseOptBoundBoxXY(XPathNavigator navigator, EUnit currUnit, ICpiModelFactory modelFactory)
        {            
            IOOBBxy obb = null;
            double scaleFactor = 1d;
            // With the base unit the factor stays 1; for example, a factor of 10 turns "ref"
            // values 1, 2, 3 into 10, 20, 30.
            if (currUnit != Core.BaseUnit)
            {
                scaleFactor = Components.Util.Unit.Scale(currUnit);
            }

            var nodes = navigator.Select("optOBBxy");
            if (nodes.Count > 0)
            {
                nodes.MoveNext();                
                obb = modelFactory.CreateOOBBxyInstance();
                var values = nodes.Current.GetAttributeAsDoubleArray("ref", "");
                if (values.Length > 2)
                {
                    obb.Origin.X = values[0] * scaleFactor;
                    obb.Origin.Y = values[1] * scaleFactor;
                    obb.Origin.Z = values[2] * scaleFactor;
                }
                values = nodes.Current.GetAttributeAsDoubleArray("vx", "");
                if (values.Length > 1)
                {
                    obb.Axis1.X = values[0] * scaleFactor;
                    obb.Axis1.Y = values[1] * scaleFactor;
                }
                values = nodes.Current.GetAttributeAsDoubleArray("vy", "");
                if (values.Length > 1)
                {
                    obb.Axis2.X = values[0] * scaleFactor;
                    obb.Axis2.Y = values[1] * scaleFactor;
                }
                // The "h" attribute is required; its value is scaled like the other lengths.
                obb.Height = nodes.Current.GetAttributeAsDouble("h", "").Value;
                obb.Height *= scaleFactor;                
            }

            return obb;
        }

        /// <summary>
        /// Reads the first "optOBB" element into an origin and three axes, each taken from exactly
        /// three values and then converted to the base unit through its Vertex form; fewer than
        /// three values throws IndexOutOfRangeException.
        /// </summary>
        private IOOBB ParseOptBoundBox(XPathNavigator navigator, EUnit currUnit, ICpiModelFactory modelFactory)
        {
            IOOBB obb = null;
            var nodes = navigator.Select("optOBB");
            if (nodes.Count > 0)
            {
                nodes.MoveNext();
                obb = modelFactory.CreateOOBBInstance();
                var tmp = nodes.Current.GetAttributeAsDoubleArray("ref", "");
                for (int i = 0; i <= 2; i++)
                {
                    obb.Origin[i] = tmp[i];
                }
                (obb.Origin as Vertex).ConvertToBaseUnit(currUnit);
                tmp = nodes.Current.GetAttributeAsDoubleArray("vx", "");
                for (int i = 0; i <= 2; i++)
                {
                    obb.Axis1[i] = tmp[i];
                }
                (obb.Axis1 as Vertex).ConvertToBaseUnit(currUnit);
                tmp = nodes.Current.GetAttributeAsDoubleArray("vy", "");
                for (int i = 0; i <= 2; i++)
                {
                    obb.Axis2[i] = tmp[i];
                }
                (obb.Axis2 as Vertex).ConvertToBaseUnit(currUnit);
                tmp = nodes.Current.GetAttributeAsDoubleArray("vz", "");
                for (int i = 0; i <= 2; i++)
                {
                    obb.Axis3[i] = tmp[i];
                }
                (obb.Axis3 as Vertex).ConvertToBaseUnit(currUnit);
            }

            return obb;
        }

        /// <summary>
        /// Entry point: every parse step selects child elements of the top element, so points,
        /// triangles, polygons, faces and solids are expected as its direct children.
        /// </summary>
        public void AnalyseGeometryData(IGeometryObject ownerObject, string xmlStream, EUnit currUnit,
            AMatrix rotationMatrix, Point translationVector, ICpiModelFactory modelFactory)
        {
            var doc = new XPathDocument(new StringReader(xmlStream));
            var nav = doc.CreateNavigator();
            // An XPathDocument navigator starts at the root node, so this step moves to the first
            // child, normally the top element.
            nav.MoveToFirstChild();
            // A transform is applied only when both the rotation and the translation are given;
            // either one alone is ignored.
            bool hasTransform = (rotationMatrix != null && translationVector != null);

            var obj3D = ownerObject as IObject3D;
            var vertices = this.ParseVertices(nav, currUnit, modelFactory);
            // Vertices are transformed in place before any primitive is built, and primitives hold
            // these same objects, so all geometry uses the transformed positions; only vertices
            // that are Point instances are changed.
            if (hasTransform)
            {
                foreach (var n in vertices.Values)
                {
                    var p = n as Point;
                    if (p != null)
                    {
                        // Rotation comes first, then translation, and CopyFrom writes the result
                        // back into the existing object.
                        p.CopyFrom(p.TransformPoint(rotationMatrix) + translationVector);
                    }
                }
            }

            // Stays true only if no triangles, polygons, faces or solids are found; in that case
            // the bare vertices are added as point geometry.
            bool geoObjIsEmpty = true;
            var triangles = this.ParseTriangles(nav, vertices, modelFactory);
            if (triangles != null && triangles.Count() > 0)
            {
                geoObjIsEmpty = false;
                foreach (var t in triangles)
                {
                    // If the owner is not an IObject3D, the parsed primitives are not stored, but
                    // they still count toward geoObjIsEmpty.
                    if (obj3D != null)
                        obj3D.Add(t);
                }
            }
            var polygons = this.ParsePolygons(nav, vertices, modelFactory);
            if (polygons != null && polygons.Count() > 0)
            {
                geoObjIsEmpty = false;
                foreach (var p in polygons)
                {
                    if (obj3D != null)
                        obj3D.Add(p);
                }
            }
            var faces = this.ParseFaces(nav, vertices, modelFactory);
            if (faces != null && faces.Count() > 0)
            {
                geoObjIsEmpty = false;
                foreach (var f in faces)
                {
                    if (obj3D != null)
                        obj3D.Add(f);
                }
            }
            var solids = this.ParseSolids(nav, vertices, modelFactory);
            if (solids != null && solids.Count() > 0)
            {
                geoObjIsEmpty = false;
                foreach (var s in solids)
                {
                    if (obj3D != null)
                        obj3D.Add(s);
                }
            }
            if (geoObjIsEmpty)
            {
                foreach (var v in vertices.Values)
                {
                    if (obj3D != null)
                        obj3D.Add(v);
                }
            }

            // The stored bounding boxes are not rotated or translated here, so they are read only
            // when no transform was applied.
            if (!hasTransform)
            {
                var optBoundBoxXY = this.ParseOptBoundBoxXY(nav, currUnit, modelFactory);
                if (optBoundBoxXY != null)
                {
                    ownerObject.OptOBBxy = optBoundBoxXY;
                }
                if (obj3D != null)
                {
                    // The full 3D box is stored only on an IObject3D owner, while the XY box goes
                    // on any owner.
                    var optBoundBox = this.ParseOptBoundBox(nav, currUnit, modelFactory);
                    if (optBoundBox != null)
                    {
                        obj3D.OptOBB = optBoundBox;
                    }
                }
            }            
        }
    }
}
