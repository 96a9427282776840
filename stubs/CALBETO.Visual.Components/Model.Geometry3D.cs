// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Util;
using CALBETO.Visual.Components.Util.Geometry3D;

namespace CALBETO.Visual.Components.Model.Geometry3D
{
  public static class Common
  {
    // Converts the point in place.
    public static void ConvertToBaseUnit(Point point, EUnit from)
    {
      point.ConvertToBaseUnit(from);
    }

    public static double ConvertToBaseUnit(double value, EUnit from)
    {
      return value * Util.Unit.Scale(from) / Util.Unit.Scale(global::CALBETO.Visual.Components.Model.CPI.Core.BaseUnit);
    }
  }

  public class Object3D : NamedObject, IObject3D, ICpiPersistenceData
  {
    public Object3D(IInitializer init) : base(init)
    {
      Unit = init.Unit;
      OriginalUnit = Util.Unit.ToUnit(init.Unit);
    }

    public string Unit { get; set; }
    public EUnit OriginalUnit { get; }
    public bool Negative { get; set; }
    public string RefID { get; set; }
    public IMaterial Material { get; set; }
    public IOOBBxy OptOBBxy { get; set; }
    public IOOBB OptOBB { get; set; }
    public bool BelongsToCompositeContainer { get; set; }
    public bool IsReadOnly { get; set; }
    public object Data { get; set; }
    public IList<ITriangle> Triangles { get; } = new List<ITriangle>();
    public IList<IPolygon> Polygons { get; } = new List<IPolygon>();
    public IList<IFace> Faces { get; } = new List<IFace>();
    public IList<ISolid> Solids { get; } = new List<ISolid>();
    public IList<IVertex> Points { get; } = new List<IVertex>();

    // Every vertex once (by reference), in the order first met.
    public IEnumerable<IVertex> Vertices
    {
      get
      {
        var seen = new HashSet<IVertex>(ReferenceEqualityComparer.Instance);
        var result = new List<IVertex>();
        foreach (var v in Points) Collect(v, seen, result);
        foreach (var t in Triangles) Collect(t, seen, result);
        foreach (var p in Polygons) Collect(p, seen, result);
        foreach (var f in Faces) Collect(f, seen, result);
        foreach (var s in Solids)
          foreach (var f in s.Faces) Collect(f, seen, result);
        return result;
      }
    }

    private static void Collect(IVertex v, HashSet<IVertex> seen, List<IVertex> result)
    {
      if (v != null && seen.Add(v)) result.Add(v);
    }

    private static void Collect(ITriangle t, HashSet<IVertex> seen, List<IVertex> result)
    {
      foreach (var v in t.VerticesToList) Collect(v, seen, result);
    }

    private static void Collect(IPolygon p, HashSet<IVertex> seen, List<IVertex> result)
    {
      foreach (var v in p.Vertices) Collect(v, seen, result);
      foreach (var t in p.Tessellation) Collect(t, seen, result);
    }

    private static void Collect(IFace f, HashSet<IVertex> seen, List<IVertex> result)
    {
      foreach (var t in f.Triangles) Collect(t, seen, result);
      foreach (var p in f.Polygons) Collect(p, seen, result);
    }

    public void Add(ITriangle triangle) { Triangles.Add(triangle); }
    public void Add(IPolygon polygon) { Polygons.Add(polygon); }
    public void Add(IFace face) { Faces.Add(face); }
    public void Add(ISolid solid) { Solids.Add(solid); }
    public void Add(IVertex vertex) { Points.Add(vertex); }

    // Drops the vertex structure (the bounding boxes stay).
    public void ClearGeometry()
    {
      Triangles.Clear();
      Polygons.Clear();
      Faces.Clear();
      Solids.Clear();
      Points.Clear();
    }

    // Starts the geometry afresh in the given unit.
    public void InitGeometry(EUnit unit)
    {
      ClearGeometry();
      OptOBB = null;
      OptOBBxy = null;
      Unit = Util.Unit.ToString(unit);
    }
  }

  public class Object2D : Object3D, IObject2D
  {
    public Object2D(IInitializer init) : base(init) { }
  }

  public class Vertex : Point, IVertex
  {
    public Vertex() { }
  }

  public class Container : NamedObject, IContainer
  {
    public Container(IInitializer init) : base(init)
    {
      Unit = init.Unit;
    }

    public bool IsComposite { get; set; }
    public string Unit { get; set; }
    public bool Negative { get; set; }
    public string RefID { get; set; }
    public IMaterial Material { get; set; }
    public IOOBBxy OptOBBxy { get; set; }
    public IList<IContainer> Containers { get; } = new List<IContainer>();
    public IList<IObject2D> Objects2D { get; } = new List<IObject2D>();
    public IList<IObject3D> Objects3D { get; } = new List<IObject3D>();
    public IList<IGenericObject> GenericObjects { get; } = new List<IGenericObject>();
    public void AddContainer(IContainer container) { Containers.Add(container); }
    public void AddObject2D(IObject2D obj) { Objects2D.Add(obj); }
    public void AddObject3D(IObject3D obj) { Objects3D.Add(obj); }
    public void AddGenericObject(IGenericObject obj) { GenericObjects.Add(obj); }
  }

  public class Triangle : PersistentObject, ITriangle
  {
    private readonly IVertex[] _vertices = new IVertex[3];

    // The initializer carries nothing a triangle needs.
    public Triangle(IInitializer init) { }

    public IVertex this[int index]
    {
      get { return _vertices[index]; }
      set { _vertices[index] = value; }
    }

    public IDictionary<IVertex, TextureCoordinates> TextureCoords { get; set; } = new Dictionary<IVertex, TextureCoordinates>();
    public IEnumerable<IVertex> VerticesToList => new[] { _vertices[0], _vertices[1], _vertices[2] };
  }

  public class Line : PersistentObject, ILine
  {
    public IVertex PointA { get; set; }
    public IVertex PointB { get; set; }
  }

  public class Face : PersistentObject, IFace
  {
    public EFaceShape Shape { get; set; }
    public IList<ITriangle> Triangles { get; } = new List<ITriangle>();
    public IList<IPolygon> Polygons { get; } = new List<IPolygon>();
    public void Add(ITriangle triangle) { Triangles.Add(triangle); }
    public void Add(IPolygon polygon) { Polygons.Add(polygon); }
  }

  public class Solid : PersistentObject, ISolid
  {
    public IList<IFace> Faces { get; } = new List<IFace>();
    public void Add(IFace face) { Faces.Add(face); }
  }

  public class Polygon : PersistentObject, IPolygon
  {
    public IList<IVertex> Vertices { get; } = new List<IVertex>();
    public IList<ITriangle> Tessellation { get; } = new List<ITriangle>();
  }

  public class OOBB : PersistentObject, IOOBB
  {
    public IVertex Origin { get; } = new Vertex();
    public IVertex Axis1 { get; } = new Vertex();
    public IVertex Axis2 { get; } = new Vertex();
    public IVertex Axis3 { get; } = new Vertex();
  }

  public class OOBBxy : PersistentObject, IOOBBxy
  {
    public IVertex Origin { get; } = new Vertex();
    public IVertex Axis1 { get; } = new Vertex();
    public IVertex Axis2 { get; } = new Vertex();
    public double Height { get; set; }
  }
}
