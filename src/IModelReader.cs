/*
 * Extends the shared read/write state and ICpiModelReader with reads keyed by a reference id,
 * returning one named property or all properties, plus geometry.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;


namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// - Reads a cpi model.
    /// </summary>

    public interface IModelReader : IModelReadWriteBase, ICpiModelReader
    {
        IProperty ReadCpiProperty(string refId, string name);

        List<IProperty> ReadCpiProperties(string refId);

        bool ReadCpiGeometry(IObject3D object3D);
    }
}
