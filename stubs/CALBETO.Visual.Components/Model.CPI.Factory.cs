// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using CALBETO.Visual.Components.CPI;
using Bs = CALBETO.Visual.Components.Model.BuildingStructure;
using Cd = CALBETO.Visual.Components.Model.ClashDetection;
using Cu = CALBETO.Visual.Components.Model.Currency;
using G = CALBETO.Visual.Components.Model.Geometry3D;
using Lg = CALBETO.Visual.Components.Model.Logging;
using M = CALBETO.Visual.Components.Model;
using Mpm = CALBETO.Visual.Components.Model.MPM;
using Pf = CALBETO.Visual.Components.Model.PerformanceFactorSection;
using Q = CALBETO.Visual.Components.Model.QTO;
using S4 = CALBETO.Visual.Components.Model.Sim4DSection;
using Tp = CALBETO.Visual.Components.Model.Topology;
using V = CALBETO.Visual.Components.Model.Visualisation;
using W = CALBETO.Visual.Components.Model.WbsSection;

namespace CALBETO.Visual.Components.Model.CPI
{
  // Creates the model objects with new: classes with an initializer constructor get a fresh Init each time.
  public class CpiModelFactory : ICpiModelFactory
  {
    public CpiModelFactory() { }

    private class Init : IInitializer
    {
      public Init(string id, string name, string unit) { Initialize(id, name, unit); }
      public string Id { get; set; }
      public string Name { get; set; }
      public string Unit { get; set; }
      public void Initialize() { Initialize(null, null, null); }
      public void Initialize(string id, string name) { Initialize(id, name, null); }
      public void Initialize(string id, string name, string unit) { Id = id; Name = name; Unit = unit; }
    }

    private static IInitializer I(string id = null, string name = null, string unit = null) { return new Init(id, name, unit); }

    // ---- geometry ----
    public IObject3D CreateObject3DInstance(string id, string name, string uom) { return new G.Object3D(I(id, name, uom)); }
    public IObject2D CreateObject2DInstance(string id, string name, string uom) { return new G.Object2D(I(id, name, uom)); }
    public IContainer CreateContainerInstance(string id, string name) { return new G.Container(I(id, name)); }
    public ITriangle CreateTriangleInstance() { return new G.Triangle(I()); }
    public IVertex CreateVertexInstance() { return new G.Vertex(); }
    public ILine CreateLineInstance() { return new G.Line(); }
    public IFace CreateFaceInstance() { return new G.Face(); }
    public ISolid CreateSolidInstance() { return new G.Solid(); }
    public IOOBB CreateOOBBInstance() { return new G.OOBB(); }
    public IOOBBxy CreateOOBBxyInstance() { return new G.OOBBxy(); }
    public ICpiGeometryData CreateGeometryDataInstance() { return new CALBETO.Visual.Components.CPI.Common.CpiGeometryData(); }

    // ---- CPI objects ----
    public IRootContainer CreateRootContainerInstance(string id, string name) { return new RootContainer(I(id, name)); }
    public IMaterial CreateMaterialInstance(string id, string name) { return new Material(id, name); }
    public IGenericObject CreateGenericObjectInstance(string id, string name) { return new GenericObject(id, name); }
    public IProperty CreatePropertyInstance() { return new Property(); }
    public IObjectSet CreateObjectSetInstance(string id, string name) { return new ObjectSet(I(id, name)); }
    public ISmartSet CreateSmartSetInstance(string id, string name) { return new SmartSet(I(id, name)); }

    // ---- visualisation ----
    public ICamera CreateCameraInstance() { return new V.Camera(); }
    public IClpPlane CreateClpPlaneInstance() { return new V.ClpPlane(); }
    public IColor CreateColorInstance() { return new V.Color(); }
    public IDirectional CreateDirectionalInstance() { return new V.Directional(); }
    public ILight CreateLightInstance() { return new V.Light(); }
    public IPositional CreatePositionalInstance() { return new V.Positional(); }
    public ISpot CreateSpotInstance() { return new V.Spot(); }
    public IView CreateViewInstance(string id, string name) { return new V.View(I(id, name)); }
    public IViewContainer CreateViewContainerInstance(string id, string name) { return new V.ViewContainer(I(id, name)); }
    public IVisualisationOptions CreateVisualisationOptionsInstance() { return new V.VisualisationOptions(); }
    public IVisualisationState CreateVisualisationStateInstance() { return new V.VisualisationState(); }
    public IVisualisationType CreateVisualisationTypeInstance() { return new V.VisualisationType(); }
    public IWindowColor CreateWindowColorInstance() { return new V.WindowColor(); }

    // ---- clash ----
    public IEpsValue CreateEpsValueInstance() { return new M.EpsValue(); }
    public INote CreateNoteInstance() { return new M.Note(); }
    public IPixmap CreatePixmapInstance() { return new M.Pixmap(); }
    public IClash CreateClashInstance(string id, string name) { return new Cd.Clash(I(id, name)); }
    public IClashGroup CreateClashGroupInstance(string id, string name) { return new Cd.ClashGroup(I(id, name)); }
    public IClashReport CreateClashReportInstance(string id, string name) { return new Cd.ClashReport(I(id, name)); }
    public IClashRun CreateClashRunInstance(string id, string name) { return new Cd.ClashRun(I(id, name)); }
    public IClashStack CreateClashStackInstance() { return new Cd.ClashStack(); }

    // ---- units and currencies ----
    public IUnit CreateUnitInstance() { return new M.Unit(I()); }
    public IBaseCurrency CreateBaseCurrencyInstance() { return new Cu.BaseCurrency(); }
    public ICurrency CreateCurrencyInstance() { return new Cu.Currency(); }

    // ---- building structure ----
    public IBsItem CreateBsItemInstance(string id, string name) { return new Bs.BsItem(I(id, name)); }
    public IBsType CreateBsTypeInstance(string id, string name) { return new Bs.BsType(I(id, name)); }

    // ---- logging ----
    public IMsgGrp CreateMsgGrpInstance(string id, string description) { return new Lg.MsgGrp(I(id, description)); }
    public IMsgInfo CreateMsgInfoInstance() { return new Lg.MsgInfo(I()); }
    public ILevelDef CreateMsgLevelDefInstance() { return new Lg.LevelDef(); }
    public ILevel CreateMsgLevelInstance(string id, string name) { return new Lg.Level(I(id, name)); }
    public IMsgSet CreateMsgSetInstance() { return new Lg.MsgSet(I()); }
    public IMsgTxt CreateMsgTxtInstance() { return new Lg.MsgTxt(I()); }

    // ---- schedules ----
    public IActivity CreateActivityInstance(string id, string name, string wbs) { return new Mpm.Activity(I(id, name)) { Wbs = wbs }; }
    public ISchedule CreateScheduleInstance(string id, string name) { return new Mpm.Timeschedule(I(id, name)); }
    public IDateTimeGroup CreateDateTimeGroupInstance() { return new Mpm.DateTimeGroup(); }

    // ---- performance factors ----
    public ICrewSize CreateCrewSizeInstance() { return new Pf.CrewSize(); }
    public IEffort CreateEffortInstance() { return new Pf.Effort(); }
    public IPerformanceFactor CreatePerformanceFactorInstance(string id, string name) { return new Pf.PerformanceFactor(I(id, name)); }
    public IPerformanceFactorGroup CreatePerformanceFactorGroupInstance(string id, string name) { return new Pf.PerformanceFactorGroup(I(id, name)); }

    // ---- quantity take-off ----
    public IFormula CreateFormulaInstance() { return new Q.Formula(); }
    public IItem CreateQtoItemInstance(string id, string name) { return new Q.Item(I(id, name)); }
    public IItemData CreateQtoItemDataInstance() { return new Q.ItemData(); }
    public IQtoInstance CreateQtoInstanceInstance(string id, string name) { return new Q.QtoInstance(I(id, name)); }
    public IResult CreateResultInstance() { return new Q.Result(); }

    // ---- 4D simulation ----
    public IAct2Qto CreateAct2QtoInstance() { return new S4.Act2Qto(); }
    public ISetRef CreateSetRefInstance() { return new S4.SetRef(); }

    // ---- topology ----
    public IContact CreateContactInstance() { return new Tp.Contact(); }
    public IContactList CreateContactListInstance() { return new Tp.ContactList(); }
    public IHRef CreateHRefInstance(string id) { return new Tp.HRef(I(id)); }
    public IHRefRel CreateHRefRelInstance() { return new Tp.HRefRel(); }
    public IIntersection CreateIntersectionInstance() { return new Tp.Intersection(); }
    public IIntersectionList CreateIntersectionListInstance() { return new Tp.IntersectionList(); }

    // ---- work breakdown structure ----
    public ICategory CreateCategoryInstance(string id, string name) { return new W.Category(I(id, name)); }
    public IPosition CreatePositionInstance(string id, string name) { return new W.Position(I(id, name)); }
    public IWbs CreateWbsInstance(string id, string name) { return new W.Wbs(I(id, name)); }
  }
}
