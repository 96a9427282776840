using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
	/// <summary>
	/// Container has the explicit value 4, so its numeric value is not the next one after Object3D
	/// (2).
	/// </summary>
	public enum GeometryObjectTypes
	{
		/// <summary>
		/// no object type
		/// </summary>
		Undefined,
		/// <summary>
		/// 2D object, e.g. a plane
		/// </summary>
		Object2D,
		/// <summary>
		/// 3D object, e.g. a body
		/// </summary>
		Object3D,
		/// <summary>
		/// container to collect other objects, but not a real object
		/// </summary>
    [Obsolete("do not use this item, will be deleted soon. 6.5.09 by jdoe")]
    Container = 4
	}


  public interface ICpiModel : CALBETO.Visual.Components.CPI.ICpiModel
  {
    /// <summary>
    /// Returns default(I) for interfaces that are not in the current mapping.
    /// </summary>
    I CreateObject<I>();
    I CreateObject<I>(string id, string name);
    I CreateObject<I>(string id, string name, string unit);

    /// <summary>
    /// Replaces the interface table. Passing null keeps the current mapping.
    /// </summary>
    void ConfigureMapping(IDictionary<Type, IMapItem> mappingList);
  }
}
