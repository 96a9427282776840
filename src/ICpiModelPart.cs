/*
 * Declares what one model part offers: adding properties, geometry objects, root geometry and
 * materials, finding a material by integer id, and holding object counts, a context and a dirty
 * flag.
 */
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Services.CpiModel.Shared
{

   public interface ICpiModelPart
   {
      int Id { get; set; }

      /// <summary>
      /// Only this add method returns a bool, so an implementation can report whether the property
      /// was added.
      /// </summary>
      bool AddCpiProperty(IProperty theProperty);

      void AddGeometryObject(IGeometryObject theGeometryObject);

      void AddMaterial(IMaterial theMaterial);

      void AddRootGeometryObject(IGeometryObject theRootObject);

      void ClearPropertyListProperties();

      int ContainerCount { get; set; }

      CpiContext Context { get; set; }

      bool DisplayedIn3dViewer { get; set; }

      void EvaluateObjectCount();

      IMaterial FindMaterial(int materialId);

      int GenericObjectCount { get; set; }

      bool IsDirty { get; set; }

      ICpiModelNode MyModelNode { get; set; }

      int Object2DCount { get; set; }

      int Object3DCount { get; set; }

      int PropertyCount { get; set; }

   }
}
