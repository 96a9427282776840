/*
 * Holds the Id, Name and Unit values, and in the generic form an Item, that are passed into model
 * object constructors such as those taking an IInitializer. Every Initialize overload assigns all
 * of its properties and sets any value it does not take to null, so a reused instance never keeps
 * values from an earlier call.
 */
namespace CALBETO.Visual.Services.CpiModel.Shared
{
    using CALBETO.Visual.Components.CPI;

    /// <summary>
    /// Basic Initializer for an object with an Id and a Name
    /// </summary>
    public class Initializer : IInitializer
    {
        #region IInitializer Members

        public string Id
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string Unit
        {
            get; set;
        }

        public void Initialize()
        {
            Id = null;
            Name = null;
            Unit = null;
        }

        public void Initialize(string id, string name)
        {
            Id = id;
            Name = name;
            Unit = null;

        }

        public void Initialize(string id, string name, string unit)
        {
            Id = id;
            Name = name;
            Unit = unit;
        }


        #endregion
    }
    /// <summary>
    /// Inititalizer for an object with an Id, a Name and an Item
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Initializer<T> : IInitializer<T>
        where T: class
    {
        #region IInitializer<T> Members

        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Unit
        {
            get;
            set;
        }

        public T Item
        {
            get;
            set;
        }

        public void Initialize()
        {
            Initialize (null, null, null);
        }

        /// <summary>
        /// Takes only the item and clears Id, Name and Unit, so those are null afterwards even if
        /// they were set before.
        /// </summary>
        public void Initialize(T item)
        {
            Id = null;
            Name = null;
            Unit = null;
            Item = item;
        }

        public void Initialize(string id, string name, T item)
        {
            Id = id;
            Name = name;
            Unit = null;
            Item = item;
        }

        public void Initialize(string id, string name, string unit, T item)
        {
            Id = id;
            Name = name;
            Unit = unit;
            Item = item;
        }

        #endregion

        #region IInitializer Members

        void IInitializer.Initialize()
        {
            Initialize(null, null, null);
        }

        /// <summary>
        /// Calls made through the non-generic IInitializer interface land here and also set Item to
        /// null, so initializing an Initializer&lt;T&gt; that way discards any item it held.
        /// </summary>
        void IInitializer.Initialize(string id, string name)
        {
            Initialize(id, name, null, null);
        }

        void IInitializer.Initialize(string id, string name, string unit)
        {
            Initialize(id, name, unit, null);
        }

   

        #endregion
    }

   

  
}
