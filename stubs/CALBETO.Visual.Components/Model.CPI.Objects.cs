// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Util;

namespace CALBETO.Visual.Components.Model.CPI
{
  // The unit every model holds its geometry in.
  public static class Core
  {
    public static EUnit BaseUnit => EUnit.m;
    public static string BaseUnitString => Util.Unit.ToString(BaseUnit);
  }

  public class Material : NamedObject, IMaterial
  {
    public Material() { }

    public Material(string id, string name)
    {
      ID = id;
      Name = name;
    }

    public string TextureFilename { get; set; }
    public IColor Ambient { get; set; }
    public IColor Specular { get; set; }
    public IColor Diffuse { get; set; }
    public double? Transparency { get; set; }
    public double? Shininess { get; set; }
  }

  public class GenericObject : NamedObject, IGenericObject
  {
    public GenericObject(string id, string name)
    {
      ID = id;
      Name = name;
    }
  }

  public class Property : PersistentObject, IProperty
  {
    public string ObjID { get; set; }
    public CpiPropertyProperties Properties { get; set; }
  }

  public class ObjectSet : NamedObject, IObjectSet
  {
    public ObjectSet(IInitializer init) : base(init) { }

    public string ContentType { get; set; }
    public IList<string> ElementIDs { get; } = new List<string>();
    public void AddElementID(string id) { ElementIDs.Add(id); }
  }

  public class SmartSet : NamedObject, ISmartSet
  {
    public SmartSet(IInitializer init) : base(init) { }

    public string ContentType { get; set; }
    public string Rule { get; set; }
  }

  public class RootContainer : NamedObject, IRootContainer
  {
    public RootContainer(IInitializer init) : base(init) { }

    public double[,] MatrixRotation { get; set; } = Identity();
    public double[] Translation { get; set; } = new double[3];
    public ICpiObject Parent { get; set; }
    public IList<IContainer> Containers { get; } = new List<IContainer>();
    public void AddContainer(IContainer container) { Containers.Add(container); }

    public bool IsTransformationDefined()
    {
      return MatrixRotation != null && Translation != null;
    }

    public bool IsMatrixRotationDefault()
    {
      if (MatrixRotation == null) return true;
      int n = MatrixRotation.GetLength(0);
      if (MatrixRotation.GetLength(1) != n) return false;
      for (int r = 0; r < n; r++)
        for (int c = 0; c < n; c++)
          if (MatrixRotation[r, c] != (r == c ? 1.0 : 0.0)) return false;
      return true;
    }

    public bool IsTranslationDefault()
    {
      if (Translation == null) return true;
      foreach (double t in Translation)
        if (t != 0.0) return false;
      return true;
    }

    public void ResetTransformation()
    {
      MatrixRotation = Identity();
      Translation = new double[3];
    }

    private static double[,] Identity()
    {
      return new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
    }
  }
}
