/*
 * Combines the shared read/write state with ICpiModelWriter and adds deletion of a persistable
 * object.
 */
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
   /// <summary>
   /// - Writes a cpi model.
   /// </summary>
   public interface IModelWriter : IModelReadWriteBase, ICpiModelWriter
   {
      void Delete(ICpiPersistence persistObject);

   }

}
