// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.Model.WorkingSpaces;

namespace CALBETO.Visual.Components.CPI
{
  public enum CalculationState { NONE, CALCULATED, OUTDATED }
  public enum EClashState { NEW, ACTIVE, REVIEWED, APPROVED, RESOLVED }
  public enum EDigitsMode { DECIMALS, SIGNIFICANT }
  public enum EFaceShape { Misc, Plane, Cylinder, Cone, Sphere }
  public enum EMultiSelection { Off, On }
  public enum EPerformance { Low, Medium, High }
  public enum ERenderMode { Shaded, Wireframe, ShadedWireframe }
  public enum EReviewState { NONE, OPEN, REVIEWED, CLOSED }
  public enum ERoundMode { HALFEVENUP, HALFUP, DOWN, UP }
  public enum ETransparency { Off, Blend, Screen }
  public enum EVisualisationType { Build, Demolish, Temporary }
  public enum NoteType { Comment, Issue }
  public enum VisState { NONE, HIDDEN, TRANSPARENT, HIGHLIGHTED }

  public interface IInitializer
  {
    string Id { get; set; }
    string Name { get; set; }
    string Unit { get; set; }
    void Initialize();
    void Initialize(string id, string name);
    void Initialize(string id, string name, string unit);
  }

  public interface IInitializer<T> : IInitializer where T : class
  {
    T Item { get; set; }
  }

  public interface IProgressMonitor { }

  public interface ICpiModel
  {
    ICpiObjects Objects { get; set; }
    ICpiProject Project { get; set; }
    void Clear();
  }

  public interface ICpiProject
  {
    string ApplicationName { get; }
    string ApplicationVersion { get; }
    IProgressMonitor ProgressMonitor { get; }
    void SetUpCoreModels(string modelPath);
    bool UseMergedModel { get; }
    ICpiObjects MergedModel { get; }
  }

  public interface ICpiContext
  {
    string ApplicationName { get; set; }
    string ApplicationVersion { get; set; }
    void Init(CpiContextProperties prop);
  }

  public interface ICpiObjects
  {
    ICpiContext Context { get; }
    ICpiObjectSection ObjectSection { get; }
    ICpiVisualisationSection VisualisationSection { get; }
    ICpiBsSection BsSection { get; }
    ICpiFitSection FitSection { get; }
    ICpiTopologySection TopologySection { get; }
    ICpiUnitSection UnitSection { get; }
    ICpiClashSection ClashSection { get; }
    ICpiLoggingSection LoggingSection { get; }
    ICpiWorkingSpaceSection WorkingSpaceSection { get; }
    ICpiActivitySection ActivitySection { get; }
    ICpiPerformanceFactorSection PerformanceFactorSection { get; }
    ICpiSim4DSection Sim4DSection { get; }
    ICpiWbsSection WbsSection { get; }
    ICpiCurrencySection CurrencySection { get; }
  }

  // ---- sections ----
  public interface ICpiMaterialSection
  {
    IDictionary<string, IMaterial> MaterialSet { get; }
    void AddMaterial(IMaterial material);
  }

  public interface ICpiPropertySection
  {
    IList<IProperty> Properties { get; }
    void AddProperty(IProperty property);
  }

  public interface ICpiSetSection
  {
    IList<ISet> Sets { get; }
    ISet FindSet(string id);
    void AddSet(ISet set);
  }

  public interface ICpiSection
  {
    ICpiMaterialSection MaterialSection { get; }
    ICpiPropertySection PropertySection { get; }
    ICpiSetSection SetSection { get; }
  }

  public interface ICpiObjectSection : ICpiSection
  {
    IList<IRootContainer> RootContainers { get; }
    string Unit { get; set; }
    string Version { get; set; }
  }

  public interface ICpiObjectDataSection : ICpiSection { }

  public interface ICpiVisualisationSection : ICpiSection
  {
    ICpiObjectSection ObjectSection { get; }
    IList<IVisualisationType> VisualisationTypes { get; }
    IList<IViewContainer> ViewContainers { get; }
    IList<IVisualisationOptions> VisualisationOptions { get; }
    void AddVisualisationType(IVisualisationType visType);
    void AddViewContainer(IViewContainer viewContainer);
    void AddVisualisationOptions(IVisualisationOptions options);
  }

  public interface ICpiBsSection : ICpiSection
  {
    IList<IBsType> BsTypes { get; }
    IList<IBsItem> BsItems { get; }
    void AddBsType(IBsType type);
    void AddBsItem(IBsItem item);
  }

  public interface ICpiFitSection : ICpiSection
  {
    IItem Item { get; set; }
    IList<IItemData> Qtos { get; }
    IList<IQtoInstance> QtoInstances { get; }
    void AddQto(IItemData itemData);
    void AddQtoInstance(IQtoInstance instance);
  }

  public interface ICpiTopologySection : ICpiSection
  {
    IList<IContactList> ListOfContactLists { get; }
    IList<IIntersectionList> ListOfIntersectionLists { get; }
    ICollection<IHRef> HRefList { get; }
    IList<IHRefRel> HRefRelList { get; }
    void AddContactList(IContactList list);
    void AddIntersectionList(IIntersectionList list);
    void AddHRefRel(IHRefRel hrefRel);
  }

  public interface ICpiUnitSection : ICpiSection
  {
    string Version { get; set; }
    string DefaultUnitLength { get; set; }
    string DefaultUnitTime { get; set; }
    string DefaultUnitWeight { get; set; }
    IList<IUnit> Units { get; }
    void AddUnit(IUnit unit);
  }

  public interface ICpiClashSection : ICpiSection
  {
    IList<IClashReport> ClashReports { get; }
    void AddClashReport(IClashReport report);
  }

  public interface ICpiLoggingSection : ICpiSection
  {
    string Version { get; set; }
    ILevelDef LevelDefinition { get; set; }
    IList<IMsgGrp> MsgGroups { get; }
    void AddMsgGrp(IMsgGrp msgGrp);
  }

  public interface ICpiWorkingSpaceSection : ICpiSection
  {
    IList<WorkingSpace> WorkingSpaces { get; }
    void AddWorkingSpace(WorkingSpace workingSpace);
  }

  public interface ICpiActivitySection : ICpiSection
  {
    IList<ISchedule> Timeschedules { get; }
    void AddTimeschedule(ISchedule schedule);
  }

  public interface ICpiPerformanceFactorSection : ICpiSection
  {
    string Version { get; set; }
    IList<IPerformanceFactorGroup> PerfFactorGroups { get; }
    IList<IPerformanceFactor> PerfFactors { get; }
    void AddPerfFactorGroup(IPerformanceFactorGroup group);
    void AddPerfFactor(IPerformanceFactor factor);
  }

  public interface ICpiSim4DSection : ICpiSection
  {
    IList<IAct2Qto> Act2Qtos { get; }
    void AddAct2Qto(IAct2Qto act2Qto);
  }

  public interface ICpiWbsSection : ICpiSection
  {
    string Version { get; set; }
    IList<IWbs> WbsList { get; }
    void AddWbs(IWbs wbs);
  }

  public interface ICpiCurrencySection : ICpiSection
  {
    IBaseCurrency BaseCurrency { get; set; }
    IList<ICurrency> Currencies { get; }
    void AddCurrency(ICurrency currency);
  }

  // ---- objects and geometry ----
  public interface ICpiObject
  {
    string ID { get; set; }
    string Name { get; set; }
  }

  public interface IVertex
  {
    double X { get; set; }
    double Y { get; set; }
    double Z { get; set; }
    double this[int index] { get; set; }
  }

  public interface IColor
  {
    byte R { get; set; }
    byte G { get; set; }
    byte B { get; set; }
    float A { get; set; }
  }

  public class TextureCoordinates
  {
    public float U { get; set; }
    public float V { get; set; }
  }

  public interface ITriangle
  {
    IVertex this[int index] { get; set; }
    IDictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }
    IEnumerable<IVertex> VerticesToList { get; }
  }

  public interface IPolygon
  {
    IList<IVertex> Vertices { get; }
    IList<ITriangle> Tessellation { get; }
  }

  public interface IFace
  {
    EFaceShape Shape { get; set; }
    IList<ITriangle> Triangles { get; }
    IList<IPolygon> Polygons { get; }
    void Add(ITriangle triangle);
    void Add(IPolygon polygon);
  }

  public interface ISolid
  {
    IList<IFace> Faces { get; }
    void Add(IFace face);
  }

  public interface ILine
  {
    IVertex PointA { get; set; }
    IVertex PointB { get; set; }
  }

  public interface IOOBB
  {
    IVertex Origin { get; }
    IVertex Axis1 { get; }
    IVertex Axis2 { get; }
    IVertex Axis3 { get; }
  }

  public interface IOOBBxy
  {
    IVertex Origin { get; }
    IVertex Axis1 { get; }
    IVertex Axis2 { get; }
    double Height { get; set; }
  }

  public interface IMaterial : ICpiObject
  {
    string TextureFilename { get; set; }
    IColor Ambient { get; set; }
    IColor Specular { get; set; }
    IColor Diffuse { get; set; }
    double? Transparency { get; set; }
    double? Shininess { get; set; }
  }

  public interface IGeometryObject : ICpiObject
  {
    bool Negative { get; set; }
    string RefID { get; set; }
    string Unit { get; set; }
    IMaterial Material { get; set; }
    IOOBBxy OptOBBxy { get; set; }
  }

  [CALBETO.Visual.Components.CPI.Core.ModelInterfaces(Persistence = true, PersistenceData = true)]
  public interface IObject3D : IGeometryObject
  {
    IList<ITriangle> Triangles { get; }
    IList<IPolygon> Polygons { get; }
    IList<IFace> Faces { get; }
    IList<ISolid> Solids { get; }
    IList<IVertex> Points { get; }
    IOOBB OptOBB { get; set; }
    void Add(ITriangle triangle);
    void Add(IPolygon polygon);
    void Add(IFace face);
    void Add(ISolid solid);
    void Add(IVertex vertex);
    void ClearGeometry();
  }

  public interface IObject2D : IGeometryObject { }

  public interface IGenericObject : ICpiObject { }

  public interface IContainerBase : ICpiObject
  {
    IList<IContainer> Containers { get; }
    void AddContainer(IContainer container);
  }

  public interface IContainer : IContainerBase, IGeometryObject
  {
    bool IsComposite { get; set; }
    IList<IObject2D> Objects2D { get; }
    IList<IObject3D> Objects3D { get; }
    IList<IGenericObject> GenericObjects { get; }
    void AddObject2D(IObject2D obj);
    void AddObject3D(IObject3D obj);
    void AddGenericObject(IGenericObject obj);
  }

  public interface IRootContainer : IContainerBase
  {
    double[,] MatrixRotation { get; set; }
    double[] Translation { get; set; }
    ICpiObject Parent { get; set; }
  }

  public interface ICpiGeometryData
  {
    byte[] XMLData { get; set; }
    int XMLDataOriginSize { get; set; }
    bool IsCompressed { get; set; }
    string UnitOfMeasure { get; set; }
    bool IsNegative { get; set; }
  }

  // ---- properties and sets ----
  public interface IProperty
  {
    string ObjID { get; set; }
    CpiPropertyProperties Properties { get; set; }
  }

  public interface ISet : ICpiObject
  {
    string ContentType { get; set; }
  }

  public interface IObjectSet : ISet
  {
    IList<string> ElementIDs { get; }
    void AddElementID(string id);
  }

  public interface ISmartSet : ISet
  {
    string Rule { get; set; }
  }

  // ---- visualisation ----
  public interface ICamera
  {
    double ViewAngle { get; set; }
    double AspectRatio { get; set; }
    IVertex Eye { get; set; }
    double? FarPlane { get; set; }
    double NearPlane { get; set; }
    string ProjType { get; set; }
    IVertex Up { get; set; }
    IVertex LookAt { get; set; }
  }

  public interface ISpot
  {
    IVertex Dir { get; set; }
    double Cutoff { get; set; }
    IVertex Pos { get; set; }
  }

  public interface IPositional
  {
    IVertex Pos { get; set; }
  }

  public interface IDirectional
  {
    IVertex Dir { get; set; }
  }

  public interface IClpPlane
  {
    double D { get; set; }
    IVertex N { get; set; }
    bool Off { get; set; }
  }

  public interface ILight
  {
    string Name { get; set; }
    int Nr { get; set; }
    bool Off { get; set; }
    ISpot Spot { get; set; }
    IPositional Pos { get; set; }
    IDirectional Dir { get; set; }
    IColor Diff { get; set; }
    IColor Spec { get; set; }
    IColor Amb { get; set; }
  }

  public interface IView : ICpiObject
  {
    bool Current { get; set; }
    string Thumbnail { get; set; }
    ICamera Camera { get; set; }
    IColor BgColor { get; set; }
    IList<ILight> Lights { get; }
    IList<IClpPlane> Planes { get; }
    void AddLight(ILight light);
    void AddPlane(IClpPlane plane);
  }

  public interface IViewContainer : ICpiObject
  {
    IList<IView> Views { get; }
    IList<IViewContainer> ViewContainers { get; }
    void AddView(IView view);
    void AddViewContainer(IViewContainer viewContainer);
  }

  public interface IVisualisationState
  {
    string MatID { get; set; }
    bool Visible { get; set; }
    VisState VisState { get; set; }
  }

  public interface IVisualisationType
  {
    string ID { get; set; }
    string Type { get; set; }
    IList<IVisualisationState> VisualisationStates { get; }
    void AddVisualisationState(IVisualisationState state);
  }

  public interface IWindowColor
  {
    IColor RgbTop { get; set; }
    IColor RgbBottom { get; set; }
  }

  public interface IVisualisationOptions
  {
    string Name { get; set; }
    IWindowColor WindowColor { get; set; }
    ETransparency Transparency { get; set; }
    ERenderMode RenderMode { get; set; }
    bool Bloom { get; set; }
    bool ShowAxis { get; set; }
    bool Shadow { get; set; }
    EMultiSelection MultiSelection { get; set; }
    EPerformance Performance { get; set; }
    bool Silhouette { get; set; }
  }

  // ---- clash ----
  public interface IEpsValue
  {
    string Unit { get; set; }
    double Value { get; set; }
  }

  public interface INote
  {
    NoteType Type { get; set; }
    string Text { get; set; }
    DateTime? Created { get; set; }
    string Author { get; set; }
  }

  public interface IPixmap
  {
    string Type { get; set; }
    string Name { get; set; }
    string Value { get; set; }
  }

  public interface IClash : ICpiObject
  {
    string IDLeft { get; set; }
    string IDRight { get; set; }
    string Key { get; set; }
    EClashState ClashState { get; set; }
    DateTime? Detected { get; set; }
    IList<IVertex> Vertices { get; }
    IList<ILine> Lines { get; }
    void AddVertex(IVertex vertex);
    void AddLine(ILine line);
  }

  public interface IClashStack
  {
    IList<string> LeftIDs { get; }
    IList<string> RightIDs { get; }
    void AddLeftID(string id);
    void AddRightID(string id);
  }

  public interface IClashRun : ICpiObject
  {
    string CreatedBy { get; set; }
    DateTime? CalcDate { get; set; }
    CalculationState CalculationState { get; set; }
    IEpsValue EpsValue { get; set; }
    IClashStack Stack { get; set; }
    IList<IClash> Clashes { get; }
    void AddClash(IClash clash);
  }

  public interface IClashGroup : ICpiObject
  {
    string RefID { get; }
    EReviewState ReviewState { get; set; }
    int Priority { get; set; }
    string Key { get; set; }
    IList<INote> Notes { get; }
    IList<IPixmap> Pixmaps { get; }
    void SetRefID(string refId);
    void AddNote(INote note);
    void AddPixmap(IPixmap pixmap);
  }

  public interface IClashReport : ICpiObject
  {
    IList<IClashRun> Runs { get; }
    IList<IClashGroup> ClashGroups { get; }
    void AddRun(IClashRun run);
    void AddClashGroup(IClashGroup group);
  }

  // ---- logging ----
  public interface ILevel : ICpiObject { }

  public interface ILevelDef
  {
    IDictionary<string, ILevel> LevelSet { get; }
    void AddLevel(ILevel level);
  }

  public interface IMsgTxt
  {
    string Content { get; set; }
  }

  public interface IMsgSet
  {
    ISet RefSet { get; set; }
  }

  public interface IMsgInfo
  {
    DateTime? TimeStamp { get; set; }
    string Module { get; set; }
    string Type { get; set; }
    ILevel RefLevel { get; set; }
    IList<IMsgTxt> MsgTxts { get; }
    IList<IMsgSet> MsgSets { get; }
    void AddMsgTxt(IMsgTxt msgTxt);
    void AddMsgSet(IMsgSet msgSet);
  }

  public interface IMsgGrp
  {
    string ID { get; set; }
    string Description { get; set; }
    IList<IMsgInfo> MsgInfos { get; }
    void AddMsgInfo(IMsgInfo msgInfo);
  }

  // ---- quantity take-off ----
  public interface IResult
  {
    string Name { get; set; }
    string ObjID { get; set; }
    string DataType { get; set; }
    double Value { get; set; }
    int Quality { get; set; }
  }

  public interface IFormula
  {
    bool Qto { get; set; }
    bool Orig { get; set; }
    string Text { get; set; }
    string Var { get; set; }
    IList<IResult> Results { get; }
    void AddResult(IResult result);
  }

  public interface IItemData
  {
    string Desc { get; set; }
    string ItemID { get; set; }
    ICollection<IFormula> FormulaList { get; }
  }

  public interface IItem : ICpiObject
  {
    string Desc { get; set; }
    string Key { get; set; }
    string MatchKey { get; set; }
    IList<IItem> Items { get; }
    void AddItem(IItem item);
  }

  public interface IQtoInstance : ICpiObject
  {
    string ItemID { get; set; }
    string ObjID { get; set; }
    string PosID { get; set; }
    string Unit { get; set; }
    double? Value { get; set; }
  }

  // ---- topology ----
  public interface IContact
  {
    string IDLeft { get; set; }
    string IDRight { get; set; }
  }

  public interface IContactList
  {
    double Eps { get; set; }
    string Unit { get; set; }
    bool Sym { get; set; }
    IList<IContact> Contacts { get; }
    void AddContact(IContact contact);
  }

  public interface IIntersection
  {
    string IDLeft { get; set; }
    string IDRight { get; set; }
  }

  public interface IIntersectionList
  {
    double Eps { get; set; }
    string Unit { get; set; }
    bool Sym { get; set; }
    IList<IIntersection> Intersections { get; }
    void AddIntersection(IIntersection intersection);
  }

  public interface IHRef : ICpiObject
  {
    double Z { get; set; }
  }

  public interface IHRefRel
  {
    string HRefL { get; set; }
    string HRefU { get; set; }
    string ObjID { get; set; }
  }

  // ---- units ----
  public interface IUnit
  {
    string BaseUnit { get; set; }
    double? ConvFactor { get; set; }
    string Description { get; set; }
    string Dim { get; set; }
    string LinearBaseUnit { get; set; }
    string Name { get; set; }
    int Digits { get; set; }
    ERoundMode RoundMode { get; set; }
    EDigitsMode DigitsMode { get; set; }
  }

  // ---- schedules ----
  public interface IDateTimeGroup
  {
    DateTime Date { get; set; }
    DateTime? Time { get; set; }
  }

  public interface IActivity : ICpiObject
  {
    string Wbs { get; set; }
    int Duration { get; set; }
    string RefID { get; set; }
    EVisualisationType VisType { get; set; }
    IDateTimeGroup StartDate { get; set; }
    IDateTimeGroup EndDate { get; set; }
    IList<IActivity> SubActivities { get; }
    void AddSubActivity(IActivity activity);
  }

  public interface ISchedule : ICpiObject
  {
    string Ref { get; set; }
    int Duration { get; set; }
    string Desc { get; set; }
    IDateTimeGroup StartDate { get; set; }
    IDateTimeGroup EndDate { get; set; }
    IList<IActivity> Activities { get; }
    void AddActivity(IActivity activity);
  }

  // ---- performance factors ----
  public interface IEffort
  {
    double? Min { get; set; }
    double? Max { get; set; }
    string Unit { get; set; }
  }

  public interface ICrewSize
  {
    uint? Min { get; set; }
    uint? Max { get; set; }
  }

  public interface IEquipment
  {
    string Name { get; set; }
    uint? Min { get; set; }
    uint? Max { get; set; }
    string Description { get; set; }
  }

  public interface IPerformanceFactor : ICpiObject
  {
    string Unit { get; set; }
    string Description { get; set; }
    IEffort Effort { get; set; }
    ICrewSize CrewSize { get; set; }
    IEquipment Equipment { get; }
  }

  public interface IPerformanceFactorGroup : ICpiObject
  {
    string Description { get; set; }
    IList<IPerformanceFactorGroup> PerfFactorGroups { get; }
    IList<IPerformanceFactor> PerfFactors { get; }
    void AddPerfFactorGroup(IPerformanceFactorGroup group);
    void AddPerfFactor(IPerformanceFactor factor);
  }

  // ---- 4D simulation ----
  public interface ISetRef
  {
    string RefID { get; set; }
  }

  public interface IAct2Qto
  {
    string ActID { get; set; }
    string VtID { get; set; }
    IList<ISetRef> SetRefs { get; }
    void AddSetRef(ISetRef setRef);
  }

  // ---- work breakdown structure ----
  public interface IPosition : ICpiObject
  {
    string RNoPart { get; set; }
    double? UP { get; set; }
    string Unit { get; set; }
    string Currency { get; set; }
  }

  public interface ICategory : ICpiObject
  {
    string RNoPart { get; set; }
    IList<IPosition> Positions { get; }
    IList<ICategory> Categories { get; }
    void AddPosition(IPosition position);
    void AddCategory(ICategory category);
  }

  public interface IWbs : ICpiObject
  {
    IList<ICategory> Categories { get; }
    void AddCategory(ICategory category);
  }

  // ---- currencies ----
  public interface IBaseCurrency
  {
    string Name { get; set; }
    string IsoCode { get; set; }
    string Desc { get; set; }
    int FracDigits { get; set; }
  }

  public interface ICurrency
  {
    string Name { get; set; }
    string IsoCode { get; set; }
    string Desc { get; set; }
    int FracDigits { get; set; }
    double Rate { get; set; }
  }

  // ---- building structure ----
  public interface IBsType : ICpiObject
  {
    string Type { get; set; }
    IList<IBsType> SubTypes { get; }
    void AddSubType(IBsType subType);
  }

  public interface IBsItem : ICpiObject
  {
    string ContainerID { get; set; }
    IBsType Type { get; set; }
    IList<IBsItem> Children { get; }
    IList<IObjectSet> BsSets { get; }
    void AddChild(IBsItem child);
    void AddBsSet(IObjectSet set);
  }

  // ---- factory ----
  public interface ICpiModelFactory
  {
    IAct2Qto CreateAct2QtoInstance();
    IActivity CreateActivityInstance(string id, string name, string wbs);
    IBaseCurrency CreateBaseCurrencyInstance();
    IBsItem CreateBsItemInstance(string id, string name);
    IBsType CreateBsTypeInstance(string id, string name);
    ICamera CreateCameraInstance();
    ICategory CreateCategoryInstance(string id, string name);
    IClashGroup CreateClashGroupInstance(string id, string name);
    IClash CreateClashInstance(string id, string name);
    IClashReport CreateClashReportInstance(string id, string name);
    IClashRun CreateClashRunInstance(string id, string name);
    IClashStack CreateClashStackInstance();
    IClpPlane CreateClpPlaneInstance();
    IColor CreateColorInstance();
    IContact CreateContactInstance();
    IContactList CreateContactListInstance();
    IContainer CreateContainerInstance(string id, string name);
    ICrewSize CreateCrewSizeInstance();
    ICurrency CreateCurrencyInstance();
    IDateTimeGroup CreateDateTimeGroupInstance();
    IDirectional CreateDirectionalInstance();
    IEffort CreateEffortInstance();
    IEpsValue CreateEpsValueInstance();
    IFace CreateFaceInstance();
    IFormula CreateFormulaInstance();
    IGenericObject CreateGenericObjectInstance(string id, string name);
    ICpiGeometryData CreateGeometryDataInstance();
    IHRef CreateHRefInstance(string id);
    IHRefRel CreateHRefRelInstance();
    IIntersection CreateIntersectionInstance();
    IIntersectionList CreateIntersectionListInstance();
    ILight CreateLightInstance();
    ILine CreateLineInstance();
    IMaterial CreateMaterialInstance(string id, string name);
    IMsgGrp CreateMsgGrpInstance(string id, string description);
    IMsgInfo CreateMsgInfoInstance();
    ILevelDef CreateMsgLevelDefInstance();
    ILevel CreateMsgLevelInstance(string id, string name);
    IMsgSet CreateMsgSetInstance();
    IMsgTxt CreateMsgTxtInstance();
    INote CreateNoteInstance();
    IOOBB CreateOOBBInstance();
    IOOBBxy CreateOOBBxyInstance();
    IObject2D CreateObject2DInstance(string id, string name, string uom);
    IObject3D CreateObject3DInstance(string id, string name, string uom);
    IObjectSet CreateObjectSetInstance(string id, string name);
    IPerformanceFactorGroup CreatePerformanceFactorGroupInstance(string id, string name);
    IPerformanceFactor CreatePerformanceFactorInstance(string id, string name);
    IPixmap CreatePixmapInstance();
    IPosition CreatePositionInstance(string id, string name);
    IPositional CreatePositionalInstance();
    IProperty CreatePropertyInstance();
    IQtoInstance CreateQtoInstanceInstance(string id, string name);
    IItemData CreateQtoItemDataInstance();
    IItem CreateQtoItemInstance(string id, string name);
    IResult CreateResultInstance();
    IRootContainer CreateRootContainerInstance(string id, string name);
    ISchedule CreateScheduleInstance(string id, string name);
    ISetRef CreateSetRefInstance();
    ISmartSet CreateSmartSetInstance(string id, string name);
    ISolid CreateSolidInstance();
    ISpot CreateSpotInstance();
    ITriangle CreateTriangleInstance();
    IUnit CreateUnitInstance();
    IVertex CreateVertexInstance();
    IViewContainer CreateViewContainerInstance(string id, string name);
    IView CreateViewInstance(string id, string name);
    IVisualisationOptions CreateVisualisationOptionsInstance();
    IVisualisationState CreateVisualisationStateInstance();
    IVisualisationType CreateVisualisationTypeInstance();
    IWbs CreateWbsInstance(string id, string name);
    IWindowColor CreateWindowColorInstance();
  }
}
