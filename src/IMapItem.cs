/*
 * Exposes, read-only, the interface type an item maps to.
 */
using System;
using CALBETO.Visual.Components.CPI;

namespace CALBETO.Visual.Services.CpiModel.Shared
{

   public interface IMapItem
   {
      Type InterfaceClazz { get; }
   }
}
