// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CALBETO.Visual.Components.Model.WorkingSpaces;

namespace CALBETO.Visual.Components.CPI.Common
{
  public static class Common
  {
    public static byte[] Compress(byte[] data)
    {
      using (MemoryStream output = new MemoryStream())
      {
        using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
        {
          deflate.Write(data, 0, data.Length);
        }
        return output.ToArray();
      }
    }

    public static byte[] Decompress(byte[] data, int originSize)
    {
      byte[] result = new byte[originSize];
      using (DeflateStream inflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
      {
        int read = 0;
        while (read < originSize)
        {
          int n = inflate.Read(result, read, originSize - read);
          if (n == 0) throw new InvalidDataException("Compressed data is shorter than " + originSize + " bytes.");
          read += n;
        }
      }
      return result;
    }

    public static bool LookForGeometryObjectInRootContainer(IRootContainer root, IObject3D obj)
    {
      return root != null && obj != null && Contains(root, obj);
    }

    private static bool Contains(IContainerBase container, IObject3D obj)
    {
      if (container is IContainer c
          && (c.Objects3D.Any(o => ReferenceEquals(o, obj)) || c.Objects2D.Any(o => ReferenceEquals(o, obj))))
        return true;
      return container.Containers.Any(child => child != null && Contains(child, obj));
    }
  }

  public class CpiContext : ICpiContext
  {
    public string ApplicationName { get; set; }
    public string ApplicationVersion { get; set; }

    public void Init(CpiContextProperties prop)
    {
      if (prop == null) return;
      ApplicationName = prop.ApplicationName;
      ApplicationVersion = prop.ApplicationVersion;
    }
  }

  public class CpiGeometryData : ICpiGeometryData
  {
    public byte[] XMLData { get; set; }
    public int XMLDataOriginSize { get; set; }
    public bool IsCompressed { get; set; }
    public string UnitOfMeasure { get; set; }
    public bool IsNegative { get; set; }
  }

  // ---- section parts ----
  public class CpiMaterialSection : ICpiMaterialSection
  {
    public IDictionary<string, IMaterial> MaterialSet { get; } = new Dictionary<string, IMaterial>();
    public void AddMaterial(IMaterial material) { MaterialSet[material.ID] = material; }
  }

  public class CpiPropertySection : ICpiPropertySection
  {
    public IList<IProperty> Properties { get; } = new List<IProperty>();
    public void AddProperty(IProperty property) { Properties.Add(property); }
  }

  public class CpiSetSection : ICpiSetSection
  {
    public IList<ISet> Sets { get; } = new List<ISet>();
    public ISet FindSet(string id) { return Sets.FirstOrDefault(s => s.ID == id); }
    public void AddSet(ISet set) { Sets.Add(set); }
  }

  public abstract class CpiSection : ICpiSection
  {
    public ICpiMaterialSection MaterialSection { get; } = new CpiMaterialSection();
    public ICpiPropertySection PropertySection { get; } = new CpiPropertySection();
    public ICpiSetSection SetSection { get; } = new CpiSetSection();
  }

  // ---- sections ----
  public class CpiObjectSection : CpiSection, ICpiObjectSection, ICpiObjectDataSection
  {
    // geometry objects waiting for their data block, keyed by ID
    private readonly Dictionary<string, ICpiObject> _cache = new Dictionary<string, ICpiObject>();

    public IList<IRootContainer> RootContainers { get; } = new List<IRootContainer>();
    public string Unit { get; set; }
    public string Version { get; set; }
    public void AddRootContainer(IRootContainer root) { RootContainers.Add(root); }
    public void RegisterCacheObject(ICpiObject obj) { _cache[obj.ID] = obj; }

    public ICpiObject UnRegisterCacheObject(string id)
    {
      if (id == null || !_cache.TryGetValue(id, out ICpiObject obj)) return null;
      _cache.Remove(id);
      return obj;
    }
  }

  public class CpiVisualisationSection : CpiSection, ICpiVisualisationSection
  {
    public ICpiObjectSection ObjectSection { get; } = new CpiObjectSection();
    public IList<IVisualisationType> VisualisationTypes { get; } = new List<IVisualisationType>();
    public IList<IViewContainer> ViewContainers { get; } = new List<IViewContainer>();
    public IList<IVisualisationOptions> VisualisationOptions { get; } = new List<IVisualisationOptions>();
    public void AddVisualisationType(IVisualisationType visType) { VisualisationTypes.Add(visType); }
    public void AddViewContainer(IViewContainer viewContainer) { ViewContainers.Add(viewContainer); }
    public void AddVisualisationOptions(IVisualisationOptions options) { VisualisationOptions.Add(options); }
  }

  public class CpiBsSection : CpiSection, ICpiBsSection
  {
    public IList<IBsType> BsTypes { get; } = new List<IBsType>();
    public IList<IBsItem> BsItems { get; } = new List<IBsItem>();
    public void AddBsType(IBsType type) { BsTypes.Add(type); }
    public void AddBsItem(IBsItem item) { BsItems.Add(item); }
  }

  public class CpiFitSection : CpiSection, ICpiFitSection
  {
    public IItem Item { get; set; }
    public IList<IItemData> Qtos { get; } = new List<IItemData>();
    public IList<IQtoInstance> QtoInstances { get; } = new List<IQtoInstance>();
    public void AddQto(IItemData itemData) { Qtos.Add(itemData); }
    public void AddQtoInstance(IQtoInstance instance) { QtoInstances.Add(instance); }
  }

  public class CpiTopologySection : CpiSection, ICpiTopologySection
  {
    public IList<IContactList> ListOfContactLists { get; } = new List<IContactList>();
    public IList<IIntersectionList> ListOfIntersectionLists { get; } = new List<IIntersectionList>();
    public ICollection<IHRef> HRefList { get; } = new List<IHRef>();
    public IList<IHRefRel> HRefRelList { get; } = new List<IHRefRel>();
    public void AddContactList(IContactList list) { ListOfContactLists.Add(list); }
    public void AddIntersectionList(IIntersectionList list) { ListOfIntersectionLists.Add(list); }
    public void AddHRefRel(IHRefRel hrefRel) { HRefRelList.Add(hrefRel); }
  }

  public class CpiUnitSection : CpiSection, ICpiUnitSection
  {
    public string Version { get; set; }
    public string DefaultUnitLength { get; set; }
    public string DefaultUnitTime { get; set; }
    public string DefaultUnitWeight { get; set; }
    public IList<IUnit> Units { get; } = new List<IUnit>();
    public void AddUnit(IUnit unit) { Units.Add(unit); }
  }

  public class CpiClashSection : CpiSection, ICpiClashSection
  {
    public IList<IClashReport> ClashReports { get; } = new List<IClashReport>();
    public void AddClashReport(IClashReport report) { ClashReports.Add(report); }
  }

  public class CpiLoggingSection : CpiSection, ICpiLoggingSection
  {
    public string Version { get; set; }
    public ILevelDef LevelDefinition { get; set; }
    public IList<IMsgGrp> MsgGroups { get; } = new List<IMsgGrp>();
    public void AddMsgGrp(IMsgGrp msgGrp) { MsgGroups.Add(msgGrp); }
  }

  public class CpiWorkingSpaceSection : CpiSection, ICpiWorkingSpaceSection
  {
    public IList<WorkingSpace> WorkingSpaces { get; } = new List<WorkingSpace>();
    public void AddWorkingSpace(WorkingSpace workingSpace) { WorkingSpaces.Add(workingSpace); }
  }

  public class CpiActivitySection : CpiSection, ICpiActivitySection
  {
    public IList<ISchedule> Timeschedules { get; } = new List<ISchedule>();
    public void AddTimeschedule(ISchedule schedule) { Timeschedules.Add(schedule); }
  }

  public class CpiPerformanceFactorSection : CpiSection, ICpiPerformanceFactorSection
  {
    public string Version { get; set; }
    public IList<IPerformanceFactorGroup> PerfFactorGroups { get; } = new List<IPerformanceFactorGroup>();
    public IList<IPerformanceFactor> PerfFactors { get; } = new List<IPerformanceFactor>();
    public void AddPerfFactorGroup(IPerformanceFactorGroup group) { PerfFactorGroups.Add(group); }
    public void AddPerfFactor(IPerformanceFactor factor) { PerfFactors.Add(factor); }
  }

  public class CpiSim4DSection : CpiSection, ICpiSim4DSection
  {
    public IList<IAct2Qto> Act2Qtos { get; } = new List<IAct2Qto>();
    public void AddAct2Qto(IAct2Qto act2Qto) { Act2Qtos.Add(act2Qto); }
  }

  public class CpiWbsSection : CpiSection, ICpiWbsSection
  {
    public string Version { get; set; }
    public IList<IWbs> WbsList { get; } = new List<IWbs>();
    public void AddWbs(IWbs wbs) { WbsList.Add(wbs); }
  }

  public class CpiCurrencySection : CpiSection, ICpiCurrencySection
  {
    public IBaseCurrency BaseCurrency { get; set; }
    public IList<ICurrency> Currencies { get; } = new List<ICurrency>();
    public void AddCurrency(ICurrency currency) { Currencies.Add(currency); }
  }

  public class CpiObjects : ICpiObjects
  {
    public ICpiContext Context { get; } = new CpiContext();
    public ICpiObjectSection ObjectSection { get; } = new CpiObjectSection();
    public ICpiVisualisationSection VisualisationSection { get; } = new CpiVisualisationSection();
    public ICpiBsSection BsSection { get; } = new CpiBsSection();
    public ICpiFitSection FitSection { get; } = new CpiFitSection();
    public ICpiTopologySection TopologySection { get; } = new CpiTopologySection();
    public ICpiUnitSection UnitSection { get; } = new CpiUnitSection();
    public ICpiClashSection ClashSection { get; } = new CpiClashSection();
    public ICpiLoggingSection LoggingSection { get; } = new CpiLoggingSection();
    public ICpiWorkingSpaceSection WorkingSpaceSection { get; } = new CpiWorkingSpaceSection();
    public ICpiActivitySection ActivitySection { get; } = new CpiActivitySection();
    public ICpiPerformanceFactorSection PerformanceFactorSection { get; } = new CpiPerformanceFactorSection();
    public ICpiSim4DSection Sim4DSection { get; } = new CpiSim4DSection();
    public ICpiWbsSection WbsSection { get; } = new CpiWbsSection();
    public ICpiCurrencySection CurrencySection { get; } = new CpiCurrencySection();
  }

  public class ModelFilter
  {
    // (id, section interface, data section interface) triples left out of reading / writing
    private readonly HashSet<(string, Type, Type)> _excluded = new HashSet<(string, Type, Type)>();

    public void AddExcludedId(string id, Type section, Type dataSection) { _excluded.Add((id, section, dataSection)); }
    public bool IsIdExcludedFromSection(string id, Type section, Type dataSection) { return _excluded.Contains((id, section, dataSection)); }
    public void Clear() { _excluded.Clear(); }
  }
}
