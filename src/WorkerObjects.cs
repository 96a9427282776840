using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.Model.CPI;
using CALBETO.Visual.Components.Model.Geometry3D;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Represents a 3DObject for a CpiModel
    /// </summary>
    public class Object3DP : Object3D 
    {
  
        /// <summary>
        /// Constructor
        /// </summary>
        public Object3DP(IInitializer objInit): base(objInit)
        {
           
           
        }

    
       
    }
    /// <summary>
    /// Material object as part of the CpiModel
    /// </summary>
    public class MaterialP : Material
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public MaterialP(IInitializer initObj )
          : base( initObj.Id, initObj.Name)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public MaterialP():base()
        {
        }
    }

    /// <summary>
    /// Represents a GenericObject for a CpiModel
    /// </summary>
    public class GenericObjectP : GenericObject
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="initObj"></param>
        public GenericObjectP(IInitializer initObj):base(initObj.Id, initObj.Name)
        {
        }


 
    }
   

    /// <summary>
    /// Represents the CpiGeometryData for a CpiModel
    /// </summary>
    public class CpiGeometryDataP : CpiGeometryData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CpiGeometryDataP()
        : base()
        {
        }
    }
}
