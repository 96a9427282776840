/*
 * Main checks the arguments, then runs a reader and, if asked, a writer over one shared CpiModel
 * instance. The reader gets the model and an absolute path before Read and Finish, and the writer
 * is given that same model, so it writes exactly what was just read. Print only reads the
 * resulting ICpiObjects: the two recursive helpers flatten nested containers and view containers,
 * and it sums counts section by section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Services.CpiModel.Shared;

// Reads the CPIXML file named by the first argument, prints what each section holds, and writes
// the model to the second argument when one is given.
public static class Program
{
  public static int Main(string[] args)
  {
    // Both a missing first argument and a path that does not exist end with exit code 1. The
    // second argument is not checked, because it names a file to be created.
    if (args.Length == 0 || !File.Exists(args[0]))
    {
      Console.Error.WriteLine(args.Length == 0 ? "usage: Example <in.cpixml> [out.cpixml]" : "file not found: " + args[0]);
      return 1;
    }
    // The casts assume the factory returns the default reader and writer classes for
    // DataSourceType.CpiXmlFile. Any other non-null type throws InvalidCastException here.
    var reader = (ModelReaderDefault)ModelFactory.CreateModelReader(DataSourceType.CpiXmlFile);
    reader.CpiModel = new CpiModel();
    // Path.GetFullPath resolves a relative argument against the current directory before the path
    // is handed over.
    reader.CpiXmlFileName = Path.GetFullPath(args[0]);
    reader.Read();
    reader.Finish();
    Print(reader.CpiModel.Objects);
    if (args.Length > 1)
    {
      var writer = (ModelWriterDefault)ModelFactory.CreateModelWriter(DataSourceType.CpiXmlFile);
      writer.CpiModel = reader.CpiModel;
      writer.CpiXmlFileName = Path.GetFullPath(args[1]);
      writer.Write();
      Console.WriteLine("written: " + args[1]);
    }
    return 0;
  }

  private static void Print(ICpiObjects o)
  {
    // The root containers are not in this list. Containers adds every container below them, at any
    // depth, and ToList walks the tree once for all the totals that follow.
    var containers = o.ObjectSection.RootContainers.SelectMany(r => Containers(r.Containers)).ToList();
    var objects3D = containers.SelectMany(c => c.Objects3D).ToList();
    Console.WriteLine("context: {0} {1}", o.Context.ApplicationName, o.Context.ApplicationVersion);
    // Each 3D object is cast to the concrete Object3D to reach Vertices, so an IObject3D of
    // another class throws here.
    Console.WriteLine("objects: {0} root containers, {1} containers, {2} 3D objects with {3} vertices, {4} 2D objects, {5} generic objects",
      o.ObjectSection.RootContainers.Count, containers.Count, objects3D.Count,
      objects3D.Sum(x => ((CALBETO.Visual.Components.Model.Geometry3D.Object3D)x).Vertices.Count()),
      containers.Sum(c => c.Objects2D.Count), containers.Sum(c => c.GenericObjects.Count));
    Console.WriteLine("materials: {0}, properties: {1}", o.ObjectSection.MaterialSection.MaterialSet.Count, o.ObjectSection.PropertySection.Properties.Count);
    // The first number counts only top-level view containers, while the view count walks every
    // nesting level through ViewContainers.
    Console.WriteLine("visualisation: {0} view containers, {1} views, {2} vis types, {3} vis options",
      o.VisualisationSection.ViewContainers.Count, ViewContainers(o.VisualisationSection.ViewContainers).Sum(v => v.Views.Count),
      o.VisualisationSection.VisualisationTypes.Count, o.VisualisationSection.VisualisationOptions.Count);
    Console.WriteLine("building structure: {0} types, {1} items, {2} sets", o.BsSection.BsTypes.Count, o.BsSection.BsItems.Count, o.BsSection.SetSection.Sets.Count);
    // Item is one optional value, so it is shown as 0 or 1 rather than as a count; the base
    // currency below is shown the same way.
    Console.WriteLine("qto: {0} item, {1} item data, {2} instances", o.FitSection.Item == null ? 0 : 1, o.FitSection.Qtos.Count, o.FitSection.QtoInstances.Count);
    Console.WriteLine("topology: {0} contact lists, {1} intersection lists, {2} height references, {3} relations",
      o.TopologySection.ListOfContactLists.Count, o.TopologySection.ListOfIntersectionLists.Count, o.TopologySection.HRefList.Count, o.TopologySection.HRefRelList.Count);
    Console.WriteLine("units: {0}", o.UnitSection.Units.Count);
    Console.WriteLine("clash: {0} reports, {1} runs, {2} sets", o.ClashSection.ClashReports.Count, o.ClashSection.ClashReports.Sum(r => r.Runs.Count), o.ClashSection.SetSection.Sets.Count);
    Console.WriteLine("logging: {0} message groups, {1} messages, {2} sets", o.LoggingSection.MsgGroups.Count, o.LoggingSection.MsgGroups.Sum(g => g.MsgInfos.Count), o.LoggingSection.SetSection.Sets.Count);
    Console.WriteLine("working spaces: {0}", o.WorkingSpaceSection.WorkingSpaces.Count);
    Console.WriteLine("schedules: {0} with {1} activities", o.ActivitySection.Timeschedules.Count, o.ActivitySection.Timeschedules.Sum(s => s.Activities.Count));
    Console.WriteLine("performance factors: {0} groups, {1} factors", o.PerformanceFactorSection.PerfFactorGroups.Count, o.PerformanceFactorSection.PerfFactors.Count);
    Console.WriteLine("4D simulation: {0} act2qto", o.Sim4DSection.Act2Qtos.Count);
    Console.WriteLine("wbs: {0}", o.WbsSection.WbsList.Count);
    Console.WriteLine("currencies: {0} base, {1} others", o.CurrencySection.BaseCurrency == null ? 0 : 1, o.CurrencySection.Currencies.Count);
  }

  private static IEnumerable<IViewContainer> ViewContainers(IEnumerable<IViewContainer> containers)
  {
    // This is a lazy pre-order walk. Each container comes before its descendants, so A holding B
    // holding C yields A, B, C.
    return containers.SelectMany(c => new[] { c }.Concat(ViewContainers(c.ViewContainers)));
  }

  private static IEnumerable<IContainer> Containers(IEnumerable<IContainer> containers)
  {
    // This is the same pre-order walk as ViewContainers, applied to geometry containers.
    return containers.SelectMany(c => new[] { c }.Concat(Containers(c.Containers)));
  }
}
