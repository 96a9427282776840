// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Xml;
using CpiObjects = CALBETO.Visual.Components.CPI.Common.CpiObjects;
using XmlCommon = CALBETO.Visual.Components.CPI.Xml.Common;

namespace CALBETO.Visual.Components.Model.CPI
{
  // Looks up materials and sets in what a project has merged so far, and merges further files into it.
  public class ModelMerger : IModelMerger
  {
    public ModelMerger(CpiObjects merged)
    {
      Merged = merged;
    }

    public CpiObjects Merged { get; private set; }

    public IMaterial GetMergedMaterial(string id)
    {
      IMaterial material = null;
      if (id != null && Merged != null) Merged.ObjectSection.MaterialSection.MaterialSet.TryGetValue(id, out material);
      return material;
    }

    public ISet GetMergedSet(string id)
    {
      if (id == null || Merged == null) return null;
      return new ICpiSection[] { Merged.BsSection, Merged.ClashSection, Merged.LoggingSection }
        .Select(s => s.SetSection.FindSet(id)).FirstOrDefault(s => s != null);
    }

    // Appends the content of every section of one file; single values (context, versions, fit root item,
    // level definition, base currency) come from the first file that has them.
    public void Merge(ICpiObjects source)
    {
      var m = Merged;
      if (source == null || ReferenceEquals(source, m)) return;
      if (string.IsNullOrEmpty(m.Context.ApplicationName) && string.IsNullOrEmpty(m.Context.ApplicationVersion))
      {
        m.Context.ApplicationName = source.Context.ApplicationName;
        m.Context.ApplicationVersion = source.Context.ApplicationVersion;
      }
      var targets = Sections(m);
      var sources = Sections(source);
      for (int i = 0; i < targets.Length; i++) MergeSection(targets[i], sources[i]);
      MergeObjectSection(m.ObjectSection, source.ObjectSection);
      MergeObjectSection(m.VisualisationSection.ObjectSection, source.VisualisationSection.ObjectSection);

      AddAll(m.VisualisationSection.ViewContainers, source.VisualisationSection.ViewContainers);
      AddAll(m.VisualisationSection.VisualisationTypes, source.VisualisationSection.VisualisationTypes);
      AddAll(m.VisualisationSection.VisualisationOptions, source.VisualisationSection.VisualisationOptions);
      AddAll(m.BsSection.BsTypes, source.BsSection.BsTypes);
      AddAll(m.BsSection.BsItems, source.BsSection.BsItems);
      if (m.FitSection.Item == null) m.FitSection.Item = source.FitSection.Item;
      AddAll(m.FitSection.Qtos, source.FitSection.Qtos);
      AddAll(m.FitSection.QtoInstances, source.FitSection.QtoInstances);
      AddAll(m.TopologySection.ListOfContactLists, source.TopologySection.ListOfContactLists);
      AddAll(m.TopologySection.ListOfIntersectionLists, source.TopologySection.ListOfIntersectionLists);
      AddAll(m.TopologySection.HRefList, source.TopologySection.HRefList);
      AddAll(m.TopologySection.HRefRelList, source.TopologySection.HRefRelList);
      m.UnitSection.Version = First(m.UnitSection.Version, source.UnitSection.Version);
      m.UnitSection.DefaultUnitLength = First(m.UnitSection.DefaultUnitLength, source.UnitSection.DefaultUnitLength);
      m.UnitSection.DefaultUnitTime = First(m.UnitSection.DefaultUnitTime, source.UnitSection.DefaultUnitTime);
      m.UnitSection.DefaultUnitWeight = First(m.UnitSection.DefaultUnitWeight, source.UnitSection.DefaultUnitWeight);
      AddAll(m.UnitSection.Units, source.UnitSection.Units);
      AddAll(m.ClashSection.ClashReports, source.ClashSection.ClashReports);
      m.LoggingSection.Version = First(m.LoggingSection.Version, source.LoggingSection.Version);
      if (m.LoggingSection.LevelDefinition == null) m.LoggingSection.LevelDefinition = source.LoggingSection.LevelDefinition;
      AddAll(m.LoggingSection.MsgGroups, source.LoggingSection.MsgGroups);
      AddAll(m.WorkingSpaceSection.WorkingSpaces, source.WorkingSpaceSection.WorkingSpaces);
      AddAll(m.ActivitySection.Timeschedules, source.ActivitySection.Timeschedules);
      m.PerformanceFactorSection.Version = First(m.PerformanceFactorSection.Version, source.PerformanceFactorSection.Version);
      AddAll(m.PerformanceFactorSection.PerfFactorGroups, source.PerformanceFactorSection.PerfFactorGroups);
      AddAll(m.PerformanceFactorSection.PerfFactors, source.PerformanceFactorSection.PerfFactors);
      AddAll(m.Sim4DSection.Act2Qtos, source.Sim4DSection.Act2Qtos);
      m.WbsSection.Version = First(m.WbsSection.Version, source.WbsSection.Version);
      AddAll(m.WbsSection.WbsList, source.WbsSection.WbsList);
      if (m.CurrencySection.BaseCurrency == null) m.CurrencySection.BaseCurrency = source.CurrencySection.BaseCurrency;
      AddAll(m.CurrencySection.Currencies, source.CurrencySection.Currencies);
    }

    internal static ICpiSection[] Sections(ICpiObjects o)
    {
      return new ICpiSection[] { o.ObjectSection, o.VisualisationSection, o.VisualisationSection.ObjectSection, o.BsSection,
        o.FitSection, o.TopologySection, o.UnitSection, o.ClashSection, o.LoggingSection, o.WorkingSpaceSection,
        o.ActivitySection, o.PerformanceFactorSection, o.Sim4DSection, o.WbsSection, o.CurrencySection };
    }

    // Materials and sets: the first file defining an ID wins; properties are appended.
    private static void MergeSection(ICpiSection target, ICpiSection source)
    {
      foreach (var material in source.MaterialSection.MaterialSet)
      {
        if (!target.MaterialSection.MaterialSet.ContainsKey(material.Key)) target.MaterialSection.MaterialSet[material.Key] = material.Value;
      }
      AddAll(target.PropertySection.Properties, source.PropertySection.Properties);
      foreach (var set in source.SetSection.Sets)
      {
        if (target.SetSection.FindSet(set.ID) == null) target.SetSection.AddSet(set);
      }
    }

    private static void MergeObjectSection(ICpiObjectSection target, ICpiObjectSection source)
    {
      target.Unit = First(target.Unit, source.Unit);
      target.Version = First(target.Version, source.Version);
      AddAll(target.RootContainers, source.RootContainers);
    }

    private static string First(string current, string next)
    {
      return string.IsNullOrEmpty(current) ? next : current;
    }

    private static void AddAll<T>(ICollection<T> target, IEnumerable<T> source)
    {
      if (source == null) return;
      foreach (var item in source) target.Add(item);
    }
  }

  public class Project : ICpiProject
  {
    private const string MergedFileName = "$mergedCpiData.cpixml";

    // The objects read per file, keyed by full lower-case path.
    private readonly Dictionary<string, CpiObjects> _files = new Dictionary<string, CpiObjects>();
    private string _folder;

    public Project(string path)
    {
      _folder = path ?? string.Empty;
    }

    public string ApplicationName { get; set; } = string.Empty;
    public string ApplicationVersion { get; set; } = string.Empty;
    public IProgressMonitor ProgressMonitor { get; set; }
    public bool UseMergedModel { get; set; }
    public CpiObjects MergedModel { get; private set; }
    ICpiObjects ICpiProject.MergedModel => MergedModel;

    private static string Key(string file)
    {
      return Path.GetFullPath(file).ToLower();
    }

    private CpiObjects ReadFile(string file, CpiXmlReaderDefault reader)
    {
      reader.ModelMerger = new ModelMerger(MergedModel ?? new CpiObjects());
      if (UseMergedModel) reader.GeometryOption = EGeometryOption.OnDemandVertexStructure;
      return reader.ReadCpiFile(Path.GetFullPath(file));
    }

    private void Clear()
    {
      _files.Clear();
      MergedModel = new CpiObjects();
    }

    public CpiObjects ReadSingleCpiXml(string file, CpiXmlReaderDefault reader)
    {
      var objects = reader.ReadCpiFile(file);
      _files.Clear();
      _files[Key(file)] = objects;
      MergedModel = objects;
      return objects;
    }

    public HashSet<string> ReadProjectFromFiles(IEnumerable<string> files, string baseFolder, CpiXmlReaderDefault reader)
    {
      Clear();
      var read = new HashSet<string>();
      foreach (var name in files)
      {
        var file = baseFolder == null ? name : Path.Combine(baseFolder, name);
        var objects = ReadFile(file, reader);
        _files[Key(file)] = objects;
        new ModelMerger(MergedModel).Merge(objects);
        read.Add(Key(file));
      }
      return read;
    }

    public HashSet<string> ReadProjectFromXml(string path, string[] subFolders, CpiXmlReaderDefault reader)
    {
      var folders = new List<string> { path };
      if (subFolders != null) folders.AddRange(subFolders.Select(s => Path.Combine(path, s)));
      var files = folders.Where(Directory.Exists)
        .SelectMany(f => Directory.GetFiles(f, "*.cpixml").OrderBy(n => n, StringComparer.Ordinal))
        .Where(f => !Path.GetFileName(f).StartsWith("$")).ToList();
      var read = ReadProjectFromFiles(files, null, reader);
      _folder = path;
      return read;
    }

    public HashSet<string> UpdateProjectFromFiles(IEnumerable<string> files, CpiXmlReaderDefault reader)
    {
      var updated = new HashSet<string>();
      foreach (var file in files)
      {
        _files[Key(file)] = ReadFile(file, reader);
        updated.Add(Key(file));
      }
      MergedModel = new CpiObjects();
      var merger = new ModelMerger(MergedModel);
      foreach (var objects in _files.Values) merger.Merge(objects);
      return updated;
    }

    public bool AppendProjectFromFiles(Dictionary<string, CpiObjects> map, CpiXmlReaderDefault reader)
    {
      if (MergedModel == null) MergedModel = new CpiObjects();
      foreach (var file in map.Keys.ToList())
      {
        var objects = ReadFile(file, reader);
        map[file] = objects;
        _files[Key(file)] = objects;
        new ModelMerger(MergedModel).Merge(objects);
      }
      return true;
    }

    public void SetUpCoreModels(string path)
    {
      var folder = string.IsNullOrEmpty(path) ? _folder : path;
      if (UseMergedModel && MergedModel != null)
        XmlCommon.WriteToFile(new CpiXmlWriter(), MergedModel, Path.Combine(folder, MergedFileName), false);
      _folder = folder;
    }

    // Reads a file of the project folder (the merged file) and returns the objects, null when it does not exist.
    private CpiObjects ReadProjectFile(CpiXmlReaderDefault reader, string file)
    {
      var full = Path.Combine(_folder ?? string.Empty, file);
      return File.Exists(full) ? reader.ReadCpiFile(full) : null;
    }

    public IProperty ReadCpiProperty(string refId, string name, CpiXmlReaderDefault reader, string file)
    {
      return ReadCpiProperties(refId, reader, file).FirstOrDefault(p => p.Properties != null && p.Properties.Name == name);
    }

    public List<IProperty> ReadCpiProperties(string refId, CpiXmlReaderDefault reader, string file)
    {
      var objects = ReadProjectFile(reader, file);
      if (objects == null) return new List<IProperty>();
      return ModelMerger.Sections(objects).SelectMany(s => s.PropertySection.Properties).Where(p => p.ObjID == refId).ToList();
    }

    public bool ReadCpiGeometry(IObject3D object3D, CpiXmlReaderDefault reader, string file)
    {
      var full = Path.Combine(_folder ?? string.Empty, file);
      if (object3D == null || !File.Exists(full)) return false;
      string xml = null;
      using (var xr = XmlReader.Create(full))
      {
        while (xml == null && xr.Read())
        {
          if (xr.NodeType != XmlNodeType.Element || (xr.Name != "data3D" && xr.Name != "data2D") || xr.GetAttribute("refID") != object3D.ID) continue;
          using (var sub = xr.ReadSubtree())
          {
            while (sub.Read())
            {
              if (sub.NodeType == XmlNodeType.Element && sub.Name == "geometry")
              {
                xml = sub.ReadOuterXml();
                break;
              }
            }
          }
          if (xml == null) return false;
        }
      }
      if (xml == null) return false;
      reader.DoRootContainerTransformation = false;
      reader.BuildGeometry(object3D, new GeometryProperties { RefID = object3D.ID, GeometryXMLData = xml }, object3D.Unit);
      return true;
    }

    public void WriteSingleCpiXml(CpiXmlWriter writer, ICpiObjects objects, string file, bool compress)
    {
      XmlCommon.WriteToFile(writer, objects, file, compress);
    }
  }
}
