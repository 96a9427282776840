using System;
using System.Reflection;
using CALBETO.Visual.Components.Util;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
    /// <summary>
    /// Defines a mapping between an outer interface and an inner class
    /// It is used to map Interface to an implementation class
    /// </summary>
    public class MapItemClass : IMapItem
    {
        /// <summary>
        /// See interface <see cref="IMapItem"/>
        /// </summary>
        public Type InterfaceClazz { set; get; }

        /// <summary>
        /// See interface <see cref="IMapItem"/>
        /// </summary>
        public Type ImplementationClazz { set; get; }

        /// <summary>
        /// See interface <see cref="IMapItem"/>
        /// </summary>
        public bool HasInitializer { set; get; }

        /// <summary>
        /// default constructor
        /// </summary>
        public MapItemClass()
            : this(null, null, true)
        { }

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="interfaceclazz">Interface</param>
        /// <param name="implementationclazz">Implementing class</param>
        public MapItemClass(Type interfaceclazz, Type implementationclazz) : this(interfaceclazz, implementationclazz, true)
        {
        }

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="interfaceclazz">Interface</param>
        /// <param name="implementationclazz">Implementing class</param>
        /// <param name="hasinitializer">implements needed initializer activation</param>
        public MapItemClass(Type interfaceclazz, Type implementationclazz, bool hasinitializer)
        {
            // The default constructor passes null for both types, so either may be null until set.
            this.ImplementationClazz = implementationclazz;
            this.InterfaceClazz = interfaceclazz;
            // Defaults to true in both shorter constructors.
            this.HasInitializer = hasinitializer;
        }

    }

    /// <summary>
    /// Some usefull extensions for services 
    /// </summary>
    public static class ExtentionClass
    {
        /// <summary>
        /// Extension for standard type to get its interfacemapping
        /// </summary>
        /// <param name="theType">The base type (the implementationtype)</param>
        /// <param name="interfaceType">Interface type</param>
        /// <returns>desired mapping or exception if mapping is not found</returns>
        public static InterfaceMapping getInterfaceMaporNull(this Type theType, Type interfaceType)
        {
            try
            {
                // GetInterfaceMap throws when interfaceType is not an interface or is not
                // implemented by theType; despite the name, this method never returns null.
                return theType.GetInterfaceMap(interfaceType);
            }
            catch (Exception ex)
            {
                // The original exception is kept as inner exception so its cause stays visible;
                // the message names both types.
                throw new NotImplementedException(String.Format("Implementation class {0} not implemented the following interface\n{1}",
                    theType.ToString(), interfaceType.ToString()), ex);
            }
        }
    }
}
