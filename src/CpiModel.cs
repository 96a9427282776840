/*
 * Builds model objects by interface type: a table of interface-to-implementation pairs is
 * registered in a Unity container, and CreateObject resolves new instances from it. The table
 * comes from ConfigureMapping or, if nothing has been configured by the first request, from
 * GetDefaultMapping, which GetMappedInterfaces applies lazily. For pairs marked with an
 * initializer, one Initializer per interface is injected into every object built for it. The
 * id/name/unit overloads of CreateObject fill that shared initializer just before resolving, so
 * the values reach the new object's constructor. CpiModel also holds the current Objects
 * collection and Project, while CpiModelPart carries descriptive and count data for one model part
 * and refreshes the counts in EvaluateObjectCount.
 */
using System.Collections;
using Unity;
using Unity.Injection;
using System;
using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Util;

namespace CALBETO.Visual.Services.CpiModel.Shared
{
  public enum DataSourceType
  {
    CpiXmlFile,
    AppServerServer,
    AppServerClient,
  }

  /// <summary>
  /// Any interface not in the active mapping yields default(I) from every CreateObject overload
  /// instead of an exception, so callers must be ready for null results.
  /// </summary>
  public class CpiModel : ICpiModel
  {
    #region members
    /// <summary>
    /// Created on first use by TheUnityContainer and kept for the life of the model; Clear does not
    /// reset it, so its registrations survive a Clear.
    /// </summary>
    private IUnityContainer _unityContainer;
    /// <summary>
    /// Maps each registered interface to its shared Initializer, or to null when the pair has no
    /// initializer, and stays null until a mapping is applied. Membership in this table, not in the
    /// container, decides whether CreateObject resolves a type.
    /// </summary>
    private IDictionary<Type, IInitializer> _mappedInterfaces;
    /// <summary>
    /// Initial capacity for the default mapping dictionary; it equals the 72 entries
    /// GetDefaultMapping adds, so that dictionary is filled without growing.
    /// </summary>
    static int _mapSize = 72;
    #endregion

    #region constructors

    /// <summary>
    /// Starts with an empty object collection and no project; the container and the mapping are not
    /// built here but on the first CreateObject call.
    /// </summary>
    public CpiModel()
    {
      Objects = new CpiObjects();

    }
    #endregion

    #region interface implementations
    /// <summary>
    /// Replaces the object collection with a fresh empty one and drops the project, but keeps the
    /// container and the interface table, so objects can still be created afterwards with the same
    /// registrations.
    /// </summary>
    public void Clear()
    {
      Objects = new CpiObjects();
      Project = null;
    }
    /// <summary>
    /// Delegates straight to the current project, so Project must be assigned first; on a new model
    /// or after Clear it is null and this call throws NullReferenceException.
    /// </summary>
    public void SetUpCoreModels(string modelPath)
    {
      Project.SetUpCoreModels(modelPath);
    }
    #endregion CpiModel

    #region privates
    /// <summary>
    /// helper functions, that should remove redundant code.
    /// </summary>
    /// <returns></returns>
    private IDictionary<Type, IInitializer> GetMappedInterfaces()
    {
      // Null means no mapping has been applied, because ConfigureMapping was never called or was
      // only called with null; then the default table is registered once here. A mapping
      // configured explicitly beforehand is kept and the default is never loaded.
      if (_mappedInterfaces == null)
      {
        ConfigureMapping(GetDefaultMapping());
      }

      // Returns the live table itself, so the lookups in CreateObject see whatever the latest
      // ConfigureMapping built.
      return _mappedInterfaces;
    }

    /// <summary>
    /// Returns the initializer stored for interface I, cast to T. For an unmapped interface
    /// TryGetValue leaves myInit null, and a pair without initializer stores null, so with a
    /// reference type such as Initializer both cases give null.
    /// </summary>
    private T GetInitializer<I, T>()
    {
      IInitializer myInit = null;

      this.GetMappedInterfaces().TryGetValue(typeof(I), out myInit);
      return (T)myInit;
    }

    #endregion

    #region ICpiModel Members
    /// <summary>
    /// Resolves a new instance only for interfaces in the active mapping and returns default(I),
    /// null for interface types, for anything else. Pairs with an initializer get the shared
    /// Initializer as it stands, holding whatever values the last Initialize call left in it.
    /// </summary>
    public I CreateObject<I>()
    {
      if (this.GetMappedInterfaces().ContainsKey(typeof(I)) == true)
      {
        // The check above has already run the lazy default mapping, so the container holds the
        // registration when Resolve runs.
        return TheUnityContainer.Resolve<I>();
      }
      return default(I);
    }

    /// <summary>
    /// Example: CreateObject&lt;IActivity&gt;("A1", "Dig") finds the Initializer registered for
    /// IActivity, loads it with "A1" and "Dig", and resolves an Activity whose constructor receives
    /// that initializer. CreateObject&lt;IVertex&gt;("v1", "n") returns null, because IVertex is
    /// mapped with HasInitializer = false and no initializer is stored for it.
    /// </summary>
    public I CreateObject<I>(string id, string name)
    {
      Initializer myInit = this.GetInitializer<I, Initializer>();

      if (myInit != null)
      {
        // The initializer must be filled before resolving because this same instance is handed to
        // the constructor. The values remain in it after the call, and later resolves of this
        // interface see them until the next Initialize.
        myInit.Initialize(id, name);
        return this.CreateObject<I>();
      }

      return default(I);
    }

    /// <summary>
    /// Same flow as the two-argument overload, with the unit also passed through the shared
    /// initializer; an interface without an initializer returns default(I) even when it is mapped.
    /// </summary>
    public I CreateObject<I>(string id, string name, string unit)
    {
      Initializer myInit = this.GetInitializer<I,Initializer>();
      
      if (myInit != null)
      {
        myInit.Initialize(id, name, unit);
        return this.CreateObject<I>();
      }

      return default(I);
    }

    public ICpiObjects Objects { get; set; }

    /// <summary>
    /// Null until a caller assigns it and again after Clear; SetUpCoreModels needs it set.
    /// </summary>
    public ICpiProject Project { get; set; }

    #endregion

    #region Mapping
    /// <summary>
    /// Creates one container per model on first access; every registration made by ConfigureMapping
    /// and every resolve in CreateObject go through this same instance.
    /// </summary>
    private IUnityContainer TheUnityContainer
    {
      get
      {
        if (_unityContainer == null)
        {
          _unityContainer = new UnityContainer();
        }

        return _unityContainer;
      }
    }

    /// <summary>
    /// A null mapping is ignored and leaves the current state as it was. Otherwise the interface
    /// table is replaced by one built from the given items, while registrations already in the
    /// container stay there. An interface left out of the new mapping is no longer created by
    /// CreateObject, even though the container still knows it.
    /// </summary>
    public void ConfigureMapping(IDictionary<Type, IMapItem> mappingList)
    {
      if (mappingList == null)
      {
        return;
      }
      // Unity container configuration
      IInitializer myInit = null;
      // Assigned before the loop, so if an Add below throws, the model keeps the partial table
      // built up to that item.
      this._mappedInterfaces = new Dictionary<Type, IInitializer>();

      // Only the values are read, and each entry is keyed by its InterfaceClazz, not by the
      // dictionary key. Items that are not MapItemClass are skipped, so their interfaces cannot be
      // created.
      foreach (IMapItem item in mappingList.Values)
      {
        myInit = null;
        if (item is MapItemClass)
        {
          MapItemClass mic = item as MapItemClass;
          // An InjectionConstructor with no arguments tells Unity to use the implementation's
          // parameterless constructor; it is replaced below when the pair needs an initializer.
          InjectionConstructor ic = new InjectionConstructor();
          object[] attributes = mic.InterfaceClazz.GetCustomAttributes(false);
          IEnumerable<ModelInterfacesAttribute> modelInterfaces = attributes.OfType<ModelInterfacesAttribute>();
          foreach (ModelInterfacesAttribute modelInterface in modelInterfaces)
          {
            if (modelInterface.Persistence == true)
              ExtentionClass.getInterfaceMaporNull(mic.ImplementationClazz, typeof(ICpiPersistence));
            if (modelInterface.PersistenceData == true)
              ExtentionClass.getInterfaceMaporNull(mic.ImplementationClazz, typeof(ICpiPersistenceData));
            if (modelInterface.PostInit == true)
              ExtentionClass.getInterfaceMaporNull(mic.ImplementationClazz, typeof(ICpiPostInit));

          }

          // One Initializer is created per interface and passed as a fixed constructor argument,
          // so every object resolved for this interface gets this same instance. The
          // implementation therefore needs a constructor that accepts it.
          if (mic.HasInitializer == true)
          {
            myInit = new Initializer();
            ic = new InjectionConstructor(myInit);

          }

          // Registered without a lifetime manager, so Unity builds a new object on each Resolve.
          // Two items with the same InterfaceClazz make the Add that follows throw
          // ArgumentException.
          TheUnityContainer.RegisterType(mic.InterfaceClazz, mic.ImplementationClazz, ic);

          // necessary for GetInitializer<I,T>()
          _mappedInterfaces.Add(mic.InterfaceClazz, myInit);
        }
      }
    }

    #endregion

    /// <summary>
    /// Builds the built-in table from model interfaces to implementation classes. Entries with
    /// HasInitializer = true can be created with an id and name through CreateObject, entries set
    /// to false only through the parameterless overload, and entries that leave it unset get
    /// MapItemClass's default. Each key is added once, because a repeated key would make
    /// Dictionary.Add throw.
    /// </summary>
    protected IDictionary<Type, IMapItem> GetDefaultMapping()
    {
      IDictionary<Type, IMapItem> myMapping = new Dictionary<Type, IMapItem>(_mapSize);

      // Schedule and activity entries carry an initializer, so they are normally created through
      // the id-and-name overloads.
      myMapping.Add(typeof (ISchedule),
                     new MapItemClass
                       {
                         InterfaceClazz = typeof (ISchedule),
                         ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.MPM.Timeschedule),
                         HasInitializer = true
                       });
      myMapping.Add(typeof (IActivity),
                     new MapItemClass
                       {
                         InterfaceClazz = typeof (IActivity),
                         ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.MPM.Activity),
                         HasInitializer = true
                       });
      // Set to false, so only the parameterless CreateObject<IDateTimeGroup>() produces an
      // instance; the id-and-name overloads return null.
      myMapping.Add(typeof(IDateTimeGroup),
                     new MapItemClass
                     {
                       InterfaceClazz = typeof(IDateTimeGroup),
                       ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.MPM.DateTimeGroup),
                       HasInitializer = false
                     });
      myMapping.Add(typeof (IAct2Qto),
                     new MapItemClass
                       {
                         InterfaceClazz = typeof (IAct2Qto),
                         ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Sim4DSection.Act2Qto),
                         HasInitializer = false
                       });
      myMapping.Add(typeof (ISetRef),
                     new MapItemClass
                       {
                         InterfaceClazz = typeof (ISetRef),
                         ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Sim4DSection.SetRef),
                         HasInitializer = false
                       });
      myMapping.Add(typeof(ICpiContext),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(ICpiContext),
                      ImplementationClazz = typeof(CpiContext),
                      HasInitializer = false
                    });
      // HasInitializer is not set and keeps MapItemClass's default value; the object, material,
      // triangle, generic object and set entries below do the same.
      myMapping.Add(typeof(IRootContainer),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IRootContainer),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.CPI.RootContainer),
                    });


      // Uses the two-argument MapItemClass constructor instead of an object initializer; the
      // HasInitializer value it gets is whatever that constructor sets.
      myMapping.Add(typeof(IContainer),
                    new MapItemClass(typeof(IContainer), typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Container)));

      // The implementation type is named through the imported namespaces rather than fully
      // qualified.
      myMapping.Add(typeof(IObject3D),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IObject3D),
                      ImplementationClazz = typeof(Object3DP)
                    });

      myMapping.Add(typeof(IMaterial),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IMaterial),
                      ImplementationClazz = typeof(MaterialP)
                    });

      myMapping.Add(typeof(IVertex),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IVertex),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Vertex),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(ILine),
                      new MapItemClass
                      {
                        InterfaceClazz = typeof(ILine),
                        ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Line),
                        HasInitializer = false
                      });
      myMapping.Add(typeof(ITriangle),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(ITriangle),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Triangle)
                    });
      myMapping.Add(typeof(IPolygon),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IPolygon),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Polygon),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(IFace),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IFace),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Face),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(ISolid),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(ISolid),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.Solid),
                      HasInitializer = false
                    });

      myMapping.Add(typeof(IColor),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IColor),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Visualisation.Color),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(ILight),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(ILight),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Visualisation.Light),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(IProperty),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IProperty),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.CPI.Property),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(IGenericObject),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IGenericObject),
                      ImplementationClazz = typeof(GenericObjectP),
                    });
      myMapping.Add(typeof(IOOBB),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IOOBB),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.OOBB),
                      HasInitializer = false
                    });
      myMapping.Add(typeof(IOOBBxy),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(IOOBBxy),
                      ImplementationClazz = typeof(global::CALBETO.Visual.Components.Model.Geometry3D.OOBBxy),
                      HasInitializer = false
                    });
      // Geometry data maps to a type from the imported namespaces and has no initializer.
      myMapping.Add(typeof(ICpiGeometryData),
                    new MapItemClass
                    {
                      InterfaceClazz = typeof(ICpiGeometryData),
                      ImplementationClazz = typeof(CpiGeometryDataP),
                      HasInitializer = false
                    });

      myMapping.Add(typeof(IObjectSet),
                    new MapItemClass
                      {
                        InterfaceClazz = typeof (IObjectSet),
                        ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.CPI.ObjectSet)
                      });
      myMapping.Add(typeof(ISmartSet),
                    new MapItemClass
                      {
                        InterfaceClazz = typeof (ISmartSet),
                        ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.CPI.SmartSet)
                      });
      myMapping.Add(typeof(IFormula),
                    new MapItemClass
                      {
                        InterfaceClazz = typeof (IFormula),
                        ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.QTO.Formula),
                        HasInitializer = false
                      });
      // Item and QtoInstance take initializers while Formula, ItemData and Result do not, so only
      // the former accept an id and name on creation.
      myMapping.Add(typeof(IItem),
                    new MapItemClass
                      {
                        InterfaceClazz = typeof (IItem),
                        ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.QTO.Item),
                        HasInitializer = true
                      });
      myMapping.Add(typeof(IItemData),
                    new MapItemClass
                      {
                        InterfaceClazz = typeof (IItemData),
                        ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.QTO.ItemData),
                        HasInitializer = false
                      });
      myMapping.Add(typeof(IResult),
        new MapItemClass
        {
          InterfaceClazz = typeof (IResult),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.QTO.Result),
          HasInitializer = false
        });
      myMapping.Add(typeof (IQtoInstance),
        new MapItemClass
        {
          InterfaceClazz = typeof (IQtoInstance),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.QTO.QtoInstance),
          HasInitializer = true
        });

      myMapping.Add(typeof(IContact),
        new MapItemClass
        {
          InterfaceClazz = typeof (IContact),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.Contact),
          HasInitializer = false
        });
      myMapping.Add(typeof(IContactList),
        new MapItemClass
        {
          InterfaceClazz = typeof (IContactList),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.ContactList),
          HasInitializer = false
        });
      // Among the topology entries only HRef takes an initializer; contacts, intersections and
      // their lists are created through the parameterless overload.
      myMapping.Add(typeof(IHRef),
        new MapItemClass
        {
          InterfaceClazz = typeof (IHRef),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.HRef),
          HasInitializer = true
        });
      myMapping.Add(typeof(IHRefRel),
        new MapItemClass
        {
          InterfaceClazz = typeof (IHRefRel),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.HRefRel),
          HasInitializer = false
        });
      myMapping.Add(typeof(IIntersectionList),
        new MapItemClass
        {
          InterfaceClazz = typeof (IIntersectionList),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.IntersectionList),
          HasInitializer = false
        });
      myMapping.Add(typeof(IIntersection),
        new MapItemClass
        {
          InterfaceClazz = typeof (IIntersection),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Topology.Intersection),
          HasInitializer = false
        });
      myMapping.Add(typeof(IUnit),
        new MapItemClass
        {
          InterfaceClazz = typeof (IUnit),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Unit),
          HasInitializer = true
        });
      // Clash, ClashReport, ClashRun and ClashGroup take initializers, while ClashStack does not.
      myMapping.Add(typeof(IClash),
        new MapItemClass
        {
          InterfaceClazz = typeof (IClash),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.ClashDetection.Clash),
          HasInitializer = true
        });
        myMapping.Add(typeof(IClashReport),
        new MapItemClass
        {
          InterfaceClazz = typeof (IClashReport),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.ClashDetection.ClashReport),
          HasInitializer = true
        });
        myMapping.Add(typeof(IClashRun),
        new MapItemClass
        {
          InterfaceClazz = typeof (IClashRun),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.ClashDetection.ClashRun),
          HasInitializer = true
        });
        myMapping.Add(typeof(IClashStack),
       new MapItemClass
        {
          InterfaceClazz = typeof (IClashStack),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.ClashDetection.ClashStack),
          HasInitializer = false
        });
      myMapping.Add(typeof(INote),
        new MapItemClass
        {
          InterfaceClazz = typeof (INote),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Note),
          HasInitializer = false
        });
      myMapping.Add(typeof(IPixmap),
        new MapItemClass
        {
          InterfaceClazz = typeof (IPixmap),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Pixmap),
          HasInitializer = false
        });
      myMapping.Add(typeof(IEpsValue),
        new MapItemClass
        {
          InterfaceClazz = typeof (IEpsValue),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.EpsValue),
          HasInitializer = false
        });
      myMapping.Add(typeof(IClashGroup),
        new MapItemClass
        {
          InterfaceClazz = typeof (IClashGroup),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.ClashDetection.ClashGroup),
          HasInitializer = true
        });
      // Logging level and message entries take initializers, except LevelDef.
      myMapping.Add(typeof(ILevel),
        new MapItemClass
        {
          InterfaceClazz = typeof (ILevel),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.Level),
          HasInitializer = true
        });
      myMapping.Add(typeof(ILevelDef),
        new MapItemClass
        {
          InterfaceClazz = typeof (ILevelDef),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.LevelDef),
          HasInitializer = false
        });
      myMapping.Add(typeof(IMsgGrp),
        new MapItemClass
        {
          InterfaceClazz = typeof (IMsgGrp),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.MsgGrp),
          HasInitializer = true
        });
      myMapping.Add(typeof(IMsgInfo),
        new MapItemClass
        {
          InterfaceClazz = typeof (IMsgInfo),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.MsgInfo),
          HasInitializer = true
        });
      myMapping.Add(typeof(IMsgSet),
        new MapItemClass
        {
          InterfaceClazz = typeof (IMsgSet),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.MsgSet),
          HasInitializer = true
        });
      myMapping.Add(typeof(IMsgTxt),
        new MapItemClass
        {
          InterfaceClazz = typeof (IMsgTxt),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Logging.MsgTxt),
          HasInitializer = true
        });

      // The WBS and building-structure entries all take initializers.
      myMapping.Add(typeof(IWbs),
        new MapItemClass
        {
          InterfaceClazz = typeof (IWbs),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.WbsSection.Wbs),
          HasInitializer = true
        });
      myMapping.Add(typeof(ICategory),
        new MapItemClass
        {
          InterfaceClazz = typeof (ICategory),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.WbsSection.Category),
          HasInitializer = true
        });
      myMapping.Add(typeof(IPosition),
        new MapItemClass
        {
          InterfaceClazz = typeof (IPosition),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.WbsSection.Position),
          HasInitializer = true
        });
      myMapping.Add(typeof(IBsItem),
        new MapItemClass
        {
          InterfaceClazz = typeof (IBsItem),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.BuildingStructure.BsItem),
          HasInitializer = true
        });
      myMapping.Add(typeof(IBsType),
        new MapItemClass
        {
          InterfaceClazz = typeof (IBsType),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.BuildingStructure.BsType),
          HasInitializer = true
        });
      // Currency entries have no initializer.
      myMapping.Add(typeof(ICurrency),
        new MapItemClass
        {
          InterfaceClazz = typeof (ICurrency),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Currency.Currency),
          HasInitializer = false
        });
      myMapping.Add(typeof(IBaseCurrency),
        new MapItemClass
        {
          InterfaceClazz = typeof (IBaseCurrency),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Currency.BaseCurrency),
          HasInitializer = false
        });
      // ViewContainer and View take initializers, while the other visualisation types such as
      // lights, cameras and clip planes do not.
      myMapping.Add(typeof(IViewContainer),
        new MapItemClass
        {
          InterfaceClazz = typeof (IViewContainer),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.ViewContainer),
          HasInitializer = true
        });
      myMapping.Add(typeof(IVisualisationType),
        new MapItemClass
        {
          InterfaceClazz = typeof (IVisualisationType),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.VisualisationType),
          HasInitializer = false
        });
      myMapping.Add(typeof(IVisualisationState),
        new MapItemClass
        {
          InterfaceClazz = typeof (IVisualisationState),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.VisualisationState),
          HasInitializer = false
        });
      myMapping.Add(typeof(IView),
        new MapItemClass
        {
          InterfaceClazz = typeof (IView),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.View),
          HasInitializer = true
        });
      myMapping.Add(typeof(IPositional),
        new MapItemClass
        {
          InterfaceClazz = typeof (IPositional),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.Positional),
          HasInitializer = false
        });
      myMapping.Add(typeof(IDirectional),
        new MapItemClass
        {
          InterfaceClazz = typeof (IDirectional),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.Directional),
          HasInitializer = false
        });
      myMapping.Add(typeof(ISpot),
        new MapItemClass
        {
          InterfaceClazz = typeof (ISpot),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.Spot),
          HasInitializer = false
        });
      myMapping.Add(typeof(IClpPlane),
        new MapItemClass
        {
          InterfaceClazz = typeof (IClpPlane),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.ClpPlane),
          HasInitializer = false
        });
      myMapping.Add(typeof(ICamera),
        new MapItemClass
        {
          InterfaceClazz = typeof (ICamera),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.Visualisation.Camera),
          HasInitializer = false
        });
      // PerformanceFactor and its group take initializers, while crew size, equipment and effort
      // do not.
      myMapping.Add(typeof(IPerformanceFactor),
        new MapItemClass
        {
          InterfaceClazz = typeof (IPerformanceFactor),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.PerformanceFactorSection.PerformanceFactor),
          HasInitializer = true
        });
      myMapping.Add(typeof(IPerformanceFactorGroup),
        new MapItemClass
        {
          InterfaceClazz = typeof (IPerformanceFactorGroup),
          ImplementationClazz =
            typeof (global::CALBETO.Visual.Components.Model.PerformanceFactorSection.PerformanceFactorGroup),
          HasInitializer = true
        });
      myMapping.Add(typeof(ICrewSize),
        new MapItemClass
        {
          InterfaceClazz = typeof (ICrewSize),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.PerformanceFactorSection.CrewSize),
          HasInitializer = false
        });
      myMapping.Add(typeof(IEquipment),
        new MapItemClass
        {
          InterfaceClazz = typeof (IEquipment),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.PerformanceFactorSection.Equipment),
          HasInitializer = false
        });
      myMapping.Add(typeof(IEffort),
        new MapItemClass
        {
          InterfaceClazz = typeof (IEffort),
          ImplementationClazz = typeof (global::CALBETO.Visual.Components.Model.PerformanceFactorSection.Effort),
          HasInitializer = false
        });
      // The returned table is handed to ConfigureMapping by GetMappedInterfaces when no mapping
      // has been configured yet.
      return myMapping;
    }

  }


  public partial class CpiModelPart : ICpiModelPart
  {


    #region ICpiModelPart Members

    public int Id
    {
      get; set;
    }

    public string Description
    {
      get; set;
    }

    public string DisplayText
    {
      get; set;
    }

    public string Key
    {
      get; set;
    }

    public IList<ICpiModelPart> ModelParts
    {
      get; set;
    }

    public string Name
    {
      get; set;
    }

    public string ObjectPath
    {
      get; set;
    }

    public ICpiModelNode Parent
    {
      get; set;
    }

    public int? ParentID
    {
      get; set;
    }

    public string ToolTipText
    {
      get; set;
    }

    #endregion


    #region ICpiModelPart Members

    /// <summary>
    /// Zeroed by EvaluateObjectCount together with the 2D, 3D and generic object counts before the
    /// objects are walked.
    /// </summary>
    public int ContainerCount
    {
      get;
      set;
    }

    public CpiContext Context
    {
      get;
      set;
    }

    public bool DisplayedIn3dViewer
    {
      get;
      set;
    }

    /// <summary>
    /// Recounts the objects this part holds, including those inside the containers of its root
    /// objects, and its properties.
    /// </summary>
    public void EvaluateObjectCount()
    {
      // The chained assignment zeroes all four counters before the walk, so repeated calls recount
      // from scratch instead of adding to old totals.
      Object2DCount = Object3DCount = ContainerCount = GenericObjectCount = 0;
      // The property count comes straight from the collection size, not from the walk over
      // objects.
      PropertyCount = _properties.Count;
      // Concat visits the plain geometry objects first and the root objects after them; an object
      // present in both collections is passed to CountObject twice.
      foreach (var geometryObject in _geometryObjects.Concat(_rootGeometryObjects))
        CountObject(geometryObject);
    }

    public int GenericObjectCount
    {
      get;
      set;
    }

    public bool IsDirty
    {
      get;
      set;
    }

    public ICpiModelNode MyModelNode
    {
      get;
      set;
    }

    public int Object2DCount
    {
      get;
      set;
    }

    public int Object3DCount
    {
      get;
      set;
    }

    public int PropertyCount
    {
      get;
      set;
    }

    #endregion
  }
}
