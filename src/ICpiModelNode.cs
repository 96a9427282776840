using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
namespace CALBETO.Visual.Services.CpiModel.Shared
{

   /// <summary>
   /// - Represents a single node inside a model tree.
   /// - A node has a name, a key and a description.
   /// - A node can have child nodes, and each child node can have child nodes of its own.
   /// </summary>
   public interface ICpiModelNode
   {
      int Id { get; set; }

      int Version { get; set; }

      string Key { get; set; }

      string Name { get; set; }

      string Description { get; set; }

      /// <summary>
      /// Flag for whether this node carries model parts, kept separately from the ModelParts list.
      /// </summary>
      bool HasModelParts { get; set; }

      string ObjectPath { get; set; }

      ICpiModelNode Parent { get; set; }

      /// <summary>
      /// Nullable, so a node with no parent, such as a tree root, has no parent id. Only a getter
      /// is exposed; the value is read, not assigned here.
      /// </summary>
      int? ParentID { get; }

      CpiContext Context { get; set; }

      int GenericObjectCount { get; set; }


      bool IsDirty { get; set; }

      ICpiModelNode MyModelNode { get; set; }

      int ContainerCount { get; set; }

      int Object2DCount { get; set; }

      int Object3DCount { get; set; }

      int PropertyCount { get; set; }


      /// <summary>
      /// Each child is itself a node, so the tree can nest to any depth through this list.
      /// </summary>
      IList<ICpiModelNode> Children { get; set; }

      IList<ICpiModelPart> ModelParts { get; set; }


   }

}
