using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALBETO.Visual.Components.CPI;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
  public partial class CpiModelPart
  {
    private readonly List<IProperty> _properties = new List<IProperty>();
    private readonly List<IGeometryObject> _geometryObjects = new List<IGeometryObject>();
    private readonly List<IGeometryObject> _rootGeometryObjects = new List<IGeometryObject>();
    private readonly List<IMaterial> _materials = new List<IMaterial>();

    /// <summary>
    /// A null property is not added, and false tells so.
    /// </summary>
    public bool AddCpiProperty(IProperty theProperty)
    {
      if (theProperty == null)
        return false;
      _properties.Add(theProperty);
      return true;
    }

    public void AddGeometryObject(IGeometryObject theGeometryObject)
    {
      _geometryObjects.Add(theGeometryObject);
    }

    public void AddMaterial(IMaterial theMaterial)
    {
      _materials.Add(theMaterial);
    }

    public void AddRootGeometryObject(IGeometryObject theRootObject)
    {
      _rootGeometryObjects.Add(theRootObject);
    }

    public void ClearPropertyListProperties()
    {
      _properties.Clear();
    }

    /// <summary>
    /// Finds a material by its id; null when the part holds none with that id.
    /// </summary>
    public IMaterial FindMaterial(int materialId)
    {
      string id = materialId.ToString(CultureInfo.InvariantCulture);
      return _materials.FirstOrDefault(m => m.ID == id);
    }

    /// <summary>
    /// Counts one object, and for a container everything inside it.
    /// </summary>
    private void CountObject(IGeometryObject geometryObject)
    {
      if (geometryObject is IObject2D)
        Object2DCount++;
      else if (geometryObject is IObject3D)
        Object3DCount++;

      var container = geometryObject as IContainer;
      if (container != null)
      {
        ContainerCount++;
        GenericObjectCount += container.GenericObjects.Count;
        foreach (var child in container.Containers.Concat<IGeometryObject>(container.Objects2D).Concat(container.Objects3D))
          CountObject(child);
      }
    }
  }
}
