using System.Collections.Generic;
namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using CALBETO.Visual.Components.CPI.Common;

    /// <summary>
    /// Represents a node fpor an ICpiModelNode
    /// </summary>
    public class CpiModelNode : ICpiModelNode
    {
        #region ICpiModelNode Members

        /// <summary>
        /// Gets or sets Id Property as int
        /// </summary>
        public int Id
        {
            // Plain auto-properties with no validation; counters, flags and links are only what
            // callers last assigned.
            get;
            set;
        }

      

        /// <summary>
        /// Gets or sets Version 
        /// </summary>
        public int Version
        {
            get;
            set;
        }

        /// <summary>
        /// Add a new child node
        /// </summary>
        /// <param name="newNode">new child</param>
        public void AddChild(ICpiModelNode newNode)
        {
            newNode.Parent = this;
            Children.Add(newNode);
        }

        /// <summary>
        /// Gets or sets Context
        /// </summary>
        public CpiContext Context
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets GenericObjectCount property counts number of Generic objects
        /// </summary>
        public int GenericObjectCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets is dirty property
        /// </summary>
        public bool IsDirty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets property MyModelNode 
        /// </summary>
        public ICpiModelNode MyModelNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ContainerCount counts the number of container objects
        /// </summary>
        public int ContainerCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Object2DCount counts the number of Objects of type Object2D
        /// </summary>
        public int Object2DCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Object3DCount property counts number of Objects of type Object3D
        /// </summary>
        public int Object3DCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets PropertyCount counts the number of Property objects
        /// </summary>
        public int PropertyCount
        {
            get;
            set;
        }

        /// <summary>
        /// Add a compounded Cpi-Parts to the CpiModel for the ModelNode
        /// </summary>
        /// <param name="cpiModelPart"></param>
        public void AddModelPart(ICpiModelPart cpiModelPart)
        {
            if (ModelParts == null)
                ModelParts = new List<ICpiModelPart>();
            ModelParts.Add(cpiModelPart);
            HasModelParts = true;
        }

        /// <summary>
        /// Remove a model part from the ModelNode
        /// </summary>
        /// <param name="cpiModelPart"></param>
        public void RemoveModelPart(ICpiModelPart cpiModelPart)
        {
            if (ModelParts == null)
                return;
            ModelParts.Remove(cpiModelPart);
            HasModelParts = ModelParts.Count > 0;
        }

        /// <summary>
        /// Gets or sets Children
        /// </summary>
        public IList<ICpiModelNode> Children
        {
            get;
            set;
        } = new List<ICpiModelNode>();

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets DisplayText
        /// </summary>
        public string DisplayText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets HasModelParts
        /// </summary>
        public bool HasModelParts
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Key
        /// </summary>
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ModelParts
        /// </summary>
        public IList<ICpiModelPart> ModelParts
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ObjectPath
        /// </summary>
        public string ObjectPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Parent
        /// </summary>
        public ICpiModelNode Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ParentID
        /// </summary>
        public int? ParentID
        {
            // Nullable so that a root node can carry no parent id; null means none, not zero.
            get;
            set;
        }

        #endregion
    }
}
