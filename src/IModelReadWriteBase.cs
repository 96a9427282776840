/*
 * Holds state shared by readers and writers: a node id, an optional part id, and a string-keyed
 * CpiObjects map.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
   public interface IModelReadWriteBase
   {
      int? ModelPartId { get; set; }
      int ModelNodeId { get; set; }
      Dictionary<string, CpiObjects> CpiXmlAppendMap { get; set; }
   }
}
