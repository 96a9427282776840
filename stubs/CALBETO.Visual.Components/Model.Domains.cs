// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.Model.BuildingStructure
{
  public class BsType : NamedObject, IBsType
  {
    public BsType(IInitializer init) : base(init) { }
    public string Type { get; set; }
    public IList<IBsType> SubTypes { get; } = new List<IBsType>();
    public void AddSubType(IBsType subType) { SubTypes.Add(subType); }
  }

  public class BsItem : NamedObject, IBsItem
  {
    public BsItem(IInitializer init) : base(init) { }
    public string ContainerID { get; set; }
    public IBsType Type { get; set; }
    public IList<IBsItem> Children { get; } = new List<IBsItem>();
    public IList<IObjectSet> BsSets { get; } = new List<IObjectSet>();
    public void AddChild(IBsItem child) { Children.Add(child); }
    public void AddBsSet(IObjectSet set) { BsSets.Add(set); }
  }
}

namespace CALBETO.Visual.Components.Model.ClashDetection
{
  public class Clash : NamedObject, IClash
  {
    public Clash(IInitializer init) : base(init) { }
    public string IDLeft { get; set; }
    public string IDRight { get; set; }
    public string Key { get; set; }
    public EClashState ClashState { get; set; }
    public DateTime? Detected { get; set; }
    public IList<IVertex> Vertices { get; } = new List<IVertex>();
    public IList<ILine> Lines { get; } = new List<ILine>();
    public void AddVertex(IVertex vertex) { Vertices.Add(vertex); }
    public void AddLine(ILine line) { Lines.Add(line); }
  }

  public class ClashGroup : NamedObject, IClashGroup
  {
    public ClashGroup(IInitializer init) : base(init) { }
    public string RefID { get; private set; }
    public EReviewState ReviewState { get; set; }
    public int Priority { get; set; }
    public string Key { get; set; }
    public IList<INote> Notes { get; } = new List<INote>();
    public IList<IPixmap> Pixmaps { get; } = new List<IPixmap>();
    public void SetRefID(string refId) { RefID = refId; }
    public void AddNote(INote note) { Notes.Add(note); }
    public void AddPixmap(IPixmap pixmap) { Pixmaps.Add(pixmap); }
  }

  public class ClashReport : NamedObject, IClashReport
  {
    public ClashReport(IInitializer init) : base(init) { }
    public IList<IClashRun> Runs { get; } = new List<IClashRun>();
    public IList<IClashGroup> ClashGroups { get; } = new List<IClashGroup>();
    public void AddRun(IClashRun run) { Runs.Add(run); }
    public void AddClashGroup(IClashGroup group) { ClashGroups.Add(group); }
  }

  public class ClashRun : NamedObject, IClashRun
  {
    public ClashRun(IInitializer init) : base(init) { }
    public string CreatedBy { get; set; }
    public DateTime? CalcDate { get; set; }
    public CalculationState CalculationState { get; set; }
    public IEpsValue EpsValue { get; set; }
    public IClashStack Stack { get; set; }
    public IList<IClash> Clashes { get; } = new List<IClash>();
    public void AddClash(IClash clash) { Clashes.Add(clash); }
  }

  public class ClashStack : PersistentObject, IClashStack
  {
    public IList<string> LeftIDs { get; } = new List<string>();
    public IList<string> RightIDs { get; } = new List<string>();
    public void AddLeftID(string id) { LeftIDs.Add(id); }
    public void AddRightID(string id) { RightIDs.Add(id); }
  }
}

namespace CALBETO.Visual.Components.Model.Currency
{
  public class BaseCurrency : PersistentObject, IBaseCurrency
  {
    public string Name { get; set; }
    public string IsoCode { get; set; }
    public string Desc { get; set; }
    public int FracDigits { get; set; }
  }

  public class Currency : PersistentObject, ICurrency
  {
    public string Name { get; set; }
    public string IsoCode { get; set; }
    public string Desc { get; set; }
    public int FracDigits { get; set; }
    public double Rate { get; set; }
  }
}

namespace CALBETO.Visual.Components.Model.Logging
{
  public class Level : NamedObject, ILevel
  {
    public Level(IInitializer init) : base(init) { }
  }

  public class LevelDef : PersistentObject, ILevelDef
  {
    // Keyed by the level's ID; a level with an ID already present replaces the earlier one.
    public IDictionary<string, ILevel> LevelSet { get; } = new Dictionary<string, ILevel>();
    public void AddLevel(ILevel level) { LevelSet[level.ID] = level; }
  }

  public class MsgTxt : PersistentObject, IMsgTxt
  {
    public MsgTxt(IInitializer init) { }
    public string Content { get; set; }
  }

  public class MsgSet : PersistentObject, IMsgSet
  {
    public MsgSet(IInitializer init) { }
    public ISet RefSet { get; set; }
  }

  public class MsgInfo : PersistentObject, IMsgInfo
  {
    public MsgInfo(IInitializer init) { }
    public DateTime? TimeStamp { get; set; }
    public string Module { get; set; }
    public string Type { get; set; }
    public ILevel RefLevel { get; set; }
    public IList<IMsgTxt> MsgTxts { get; } = new List<IMsgTxt>();
    public IList<IMsgSet> MsgSets { get; } = new List<IMsgSet>();
    public void AddMsgTxt(IMsgTxt msgTxt) { MsgTxts.Add(msgTxt); }
    public void AddMsgSet(IMsgSet msgSet) { MsgSets.Add(msgSet); }
  }

  public class MsgGrp : PersistentObject, IMsgGrp
  {
    // The initializer's name is the group's description.
    public MsgGrp(IInitializer init)
    {
      ID = init.Id;
      Description = init.Name;
    }

    public string ID { get; set; }
    public string Description { get; set; }
    public IList<IMsgInfo> MsgInfos { get; } = new List<IMsgInfo>();
    public void AddMsgInfo(IMsgInfo msgInfo) { MsgInfos.Add(msgInfo); }
  }
}

namespace CALBETO.Visual.Components.Model.MPM
{
  public class DateTimeGroup : PersistentObject, IDateTimeGroup
  {
    public DateTime Date { get; set; }
    public DateTime? Time { get; set; }
  }

  public class Activity : NamedObject, IActivity
  {
    public Activity(IInitializer init) : base(init) { }
    public string Wbs { get; set; }
    public int Duration { get; set; }
    public string RefID { get; set; }
    public EVisualisationType VisType { get; set; }
    public IDateTimeGroup StartDate { get; set; }
    public IDateTimeGroup EndDate { get; set; }
    public IList<IActivity> SubActivities { get; } = new List<IActivity>();
    public void AddSubActivity(IActivity activity) { SubActivities.Add(activity); }
  }

  public class Timeschedule : NamedObject, ISchedule
  {
    public Timeschedule(IInitializer init) : base(init) { }
    public string Ref { get; set; }
    public int Duration { get; set; }
    public string Desc { get; set; }
    public IDateTimeGroup StartDate { get; set; }
    public IDateTimeGroup EndDate { get; set; }
    public IList<IActivity> Activities { get; } = new List<IActivity>();
    public void AddActivity(IActivity activity) { Activities.Add(activity); }
  }
}

namespace CALBETO.Visual.Components.Model.PerformanceFactorSection
{
  public class CrewSize : PersistentObject, ICrewSize
  {
    public uint? Min { get; set; }
    public uint? Max { get; set; }
  }

  public class Effort : PersistentObject, IEffort
  {
    public double? Min { get; set; }
    public double? Max { get; set; }
    public string Unit { get; set; }
  }

  public class Equipment : PersistentObject, IEquipment
  {
    public string Name { get; set; }
    public uint? Min { get; set; }
    public uint? Max { get; set; }
    public string Description { get; set; }
  }

  public class PerformanceFactor : NamedObject, IPerformanceFactor
  {
    public PerformanceFactor(IInitializer init) : base(init)
    {
      Equipment = new Equipment();
    }

    public string Unit { get; set; }
    public string Description { get; set; }
    public IEffort Effort { get; set; }
    public ICrewSize CrewSize { get; set; }
    public IEquipment Equipment { get; }
  }

  public class PerformanceFactorGroup : NamedObject, IPerformanceFactorGroup
  {
    public PerformanceFactorGroup(IInitializer init) : base(init) { }
    public string Description { get; set; }
    public IList<IPerformanceFactorGroup> PerfFactorGroups { get; } = new List<IPerformanceFactorGroup>();
    public IList<IPerformanceFactor> PerfFactors { get; } = new List<IPerformanceFactor>();
    public void AddPerfFactorGroup(IPerformanceFactorGroup group) { PerfFactorGroups.Add(group); }
    public void AddPerfFactor(IPerformanceFactor factor) { PerfFactors.Add(factor); }
  }
}

namespace CALBETO.Visual.Components.Model.QTO
{
  public class Result : PersistentObject, IResult
  {
    public string Name { get; set; }
    public string ObjID { get; set; }
    public string DataType { get; set; }
    public double Value { get; set; }
    public int Quality { get; set; }
  }

  public class Formula : PersistentObject, IFormula
  {
    public bool Qto { get; set; }
    public bool Orig { get; set; }
    public string Text { get; set; }
    public string Var { get; set; }
    public IList<IResult> Results { get; } = new List<IResult>();
    public void AddResult(IResult result) { Results.Add(result); }
  }

  public class ItemData : PersistentObject, IItemData
  {
    public string Desc { get; set; }
    public string ItemID { get; set; }
    public ICollection<IFormula> FormulaList { get; } = new List<IFormula>();
  }

  public class Item : NamedObject, IItem
  {
    public Item(IInitializer init) : base(init) { }
    public string Desc { get; set; }
    public string Key { get; set; }
    public string MatchKey { get; set; }
    public IList<IItem> Items { get; } = new List<IItem>();
    public void AddItem(IItem item) { Items.Add(item); }
  }

  public class QtoInstance : NamedObject, IQtoInstance
  {
    public QtoInstance(IInitializer init) : base(init) { }
    public string ItemID { get; set; }
    public string ObjID { get; set; }
    public string PosID { get; set; }
    public string Unit { get; set; }
    public double? Value { get; set; }
  }
}

namespace CALBETO.Visual.Components.Model.Sim4DSection
{
  public class SetRef : PersistentObject, ISetRef
  {
    public string RefID { get; set; }
  }

  public class Act2Qto : PersistentObject, IAct2Qto
  {
    public string ActID { get; set; }
    public string VtID { get; set; }
    public IList<ISetRef> SetRefs { get; } = new List<ISetRef>();
    public void AddSetRef(ISetRef setRef) { SetRefs.Add(setRef); }
  }
}

namespace CALBETO.Visual.Components.Model.Topology
{
  public class Contact : PersistentObject, IContact
  {
    public string IDLeft { get; set; }
    public string IDRight { get; set; }
  }

  public class ContactList : PersistentObject, IContactList
  {
    public double Eps { get; set; }
    public string Unit { get; set; }
    public bool Sym { get; set; }
    public IList<IContact> Contacts { get; } = new List<IContact>();
    public void AddContact(IContact contact) { Contacts.Add(contact); }
  }

  public class Intersection : PersistentObject, IIntersection
  {
    public string IDLeft { get; set; }
    public string IDRight { get; set; }
  }

  public class IntersectionList : PersistentObject, IIntersectionList
  {
    public double Eps { get; set; }
    public string Unit { get; set; }
    public bool Sym { get; set; }
    public IList<IIntersection> Intersections { get; } = new List<IIntersection>();
    public void AddIntersection(IIntersection intersection) { Intersections.Add(intersection); }
  }

  public class HRef : NamedObject, IHRef
  {
    public HRef(IInitializer init) : base(init) { }
    public double Z { get; set; }
  }

  public class HRefRel : PersistentObject, IHRefRel
  {
    public string HRefL { get; set; }
    public string HRefU { get; set; }
    public string ObjID { get; set; }
  }
}

namespace CALBETO.Visual.Components.Model.WbsSection
{
  public class Position : NamedObject, IPosition
  {
    public Position(IInitializer init) : base(init) { }
    public string RNoPart { get; set; }
    public double? UP { get; set; }
    public string Unit { get; set; }
    public string Currency { get; set; }
  }

  public class Category : NamedObject, ICategory
  {
    public Category(IInitializer init) : base(init) { }
    public string RNoPart { get; set; }
    public IList<IPosition> Positions { get; } = new List<IPosition>();
    public IList<ICategory> Categories { get; } = new List<ICategory>();
    public void AddPosition(IPosition position) { Positions.Add(position); }
    public void AddCategory(ICategory category) { Categories.Add(category); }
  }

  public class Wbs : NamedObject, IWbs
  {
    public Wbs(IInitializer init) : base(init) { }
    public IList<ICategory> Categories { get; } = new List<ICategory>();
    public void AddCategory(ICategory category) { Categories.Add(category); }
  }
}
