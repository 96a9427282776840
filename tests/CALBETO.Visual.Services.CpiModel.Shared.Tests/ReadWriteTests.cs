/*
 * Tests reading and writing single CPI XML files. They cover the full sample file through the
 * model reader, millimetre-to-metre conversion, root container transformations, the default,
 * all-in-one and on-demand geometry options, and filters on read and write. They also cover XML
 * sources built from byte arrays, and round trips through the model writer and the stream
 * generator's WriteCamera and WriteObject3DData. Small documents are assembled from the Doc, Root,
 * Obj and Data string helpers and saved as files in a temporary directory that Dispose deletes.
 * AssertSample checks the sample section by section and is reused after a write and read-back to
 * show the model survives; Counts gives a short fingerprint to compare two reading paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Model.Geometry3D;
using CALBETO.Visual.Components.Util;
using Xunit;
using static CALBETO.Visual.Services.CpiModel.Shared.CpiXmlStreamGenerator;
using Camera = CALBETO.Visual.Components.Model.Visualisation.Camera;
using Zip = CALBETO.Visual.Components.CPI.Common.Common;

namespace CALBETO.Visual.Services.CpiModel.Shared.Tests
{
  public class ReadWriteTests : IDisposable
  {
    /// <summary>
    /// The sample file is looked up in the test assembly's output folder, so it has to be copied
    /// there with the build.
    /// </summary>
    private static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "sample.cpixml");
    /// <summary>
    /// One triangle with a point on each axis at 1000, 2000 and 3000; read in metres these stay as
    /// written, read in millimetres they become 1, 2 and 3.
    /// </summary>
    private const string Tri = "<geometry><p nr='1' x='1000' y='0' z='0'/><p nr='2' x='0' y='2000' z='0'/><p nr='3' x='0' y='0' z='3000'/><t p1='1' p2='2' p3='3'/></geometry>";
    /// <summary>
    /// Tri's points as XYZ formats them when neither unit conversion nor a transformation applies.
    /// </summary>
    private static readonly string[] Unmoved = { "1000 0 0", "0 2000 0", "0 0 3000" };
    /// <summary>
    /// A new, uniquely named directory per test instance.
    /// </summary>
    private readonly DirectoryInfo _dir = Directory.CreateTempSubdirectory();

    public void Dispose() { _dir.Delete(true); }

    private string Temp(string xml = null)
    {
      // A fresh file name per call; with null xml only the path is returned, for the writer's
      // output or a file that must not exist.
      var path = Path.Combine(_dir.FullName, Guid.NewGuid().ToString("N") + ".cpixml");
      if (xml != null) File.WriteAllText(path, xml);
      return path;
    }

    private static string Doc(string roots, string data) => "<cpixml><objectSection>" + roots + "</objectSection><objectDataSection>" + data + "</objectDataSection></cpixml>";
    /// <summary>
    /// Root wraps the objects in a single container with ID 'C' + id; id defaults to R, so a second
    /// root in one document needs another id.
    /// </summary>
    private static string Root(string objects, string attributes = "uom='m'", string id = "R") =>
      "<rootContainer ID='" + id + "' " + attributes + "><container ID='C" + id + "'>" + objects + "</container></rootContainer>";
    /// <summary>
    /// Obj uses the ID as the name too, which is what Find and Points search by.
    /// </summary>
    private static string Obj(string id, string attributes = "uom='m'") => "<object3D ID='" + id + "' name='" + id + "' " + attributes + "/>";
    private static string Data(string refId, string geometry = Tri) => "<data3D refID='" + refId + "'>" + geometry + "</data3D>";

    /// <summary>
    /// A is in metres with cube side 2 and B is in millimetres with cube side 2000, so both
    /// describe the same 2 m cube after conversion.
    /// </summary>
    private static readonly string Cubes = Doc(Root(Obj("A") + Obj("B", "uom='mm'")), Data("A", Cube(2)) + Data("B", Cube(2000)));

    // 8 corners and 12 triangles: large enough for the compressed form to be smaller
    private static string Cube(int size)
    {
      var xml = new StringBuilder("<geometry>");
      // Corner i takes x, y and z from bits 0, 1 and 2 of i; for example i = 5 (binary 101) gives
      // (size, 0, size) as point nr 6.
      for (int i = 0; i < 8; i++)
        xml.Append("<p nr='" + (i + 1) + "' x='" + (i & 1) * size + "' y='" + (i >> 1 & 1) * size + "' z='" + (i >> 2) * size + "'/>");
      // Each three-digit string lists the point numbers of one triangle, two per cube face; one
      // digit per point suffices because nr runs from 1 to 8.
      foreach (var t in "124 143 568 587 126 165 348 387 137 175 248 286".Split(' '))
        xml.Append("<t p1='" + t[0] + "' p2='" + t[1] + "' p3='" + t[2] + "'/>");
      return xml.Append("</geometry>").ToString();
    }

    /// <summary>
    /// Reads with CpiXmlReader directly, not through the model reader; the filter is assigned only
    /// when given, so the reader keeps its own otherwise.
    /// </summary>
    private static CpiObjects Read(string path, EGeometryOption option = EGeometryOption.DefaultVertexStructure, ModelFilter filter = null)
    {
      var reader = new CpiXmlReader(new CpiModel()) { GeometryOption = option };
      if (filter != null) reader.Filter = filter;
      return reader.ReadFromFile(path);
    }

    private static ICpiModel ReadModel(string path)
    {
      // Goes through the factory-made reader as the project tests do; Read must return 0 and
      // Finish completes the model.
      var reader = (ModelReaderDefault)ModelFactory.CreateModelReader(DataSourceType.CpiXmlFile);
      reader.CpiModel = new CpiModel();
      reader.CpiXmlFileName = path;
      Assert.Equal(0, reader.Read());
      reader.Finish();
      return reader.CpiModel;
    }

    private string WriteModel(ICpiModel model, bool idMapping, string excludedId = null)
    {
      // DoIDMapping makes the writer give objects new IDs; an excluded ID is filtered from both
      // the object section and the data section.
      var writer = (ModelWriterDefault)ModelFactory.CreateModelWriter(DataSourceType.CpiXmlFile);
      writer.CpiModel = model;
      writer.CpiXmlFileName = Temp();
      writer.DoIDMapping = idMapping;
      if (excludedId != null) writer.Filter.AddExcludedId(excludedId, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));
      Assert.Equal(0, writer.Write());
      return writer.CpiXmlFileName;
    }

    /// <summary>
    /// Yields each container followed by all of its nested containers, recursively, so objects at
    /// any depth are reached.
    /// </summary>
    private static IEnumerable<IContainer> All(IEnumerable<IContainer> containers) => containers.SelectMany(c => new[] { c }.Concat(All(c.Containers)));
    /// <summary>
    /// Searches 3D and 2D objects in every container at every depth, and fails unless exactly one
    /// object carries the name.
    /// </summary>
    private static Object3D Find(ICpiObjectSection section, string name) => section.RootContainers.SelectMany(r => All(r.Containers))
      .SelectMany(c => c.Objects3D.Cast<IGeometryObject>().Concat(c.Objects2D)).OfType<Object3D>().Single(o => o.Name == name);
    /// <summary>
    /// Invariant formatting keeps the decimal point independent of the machine's culture, so
    /// expected strings like "0.25" match.
    /// </summary>
    private static string XYZ(IVertex v) => FormattableString.Invariant($"{v.X} {v.Y} {v.Z}");
    private static string[] Points(ICpiObjectSection section, string name) => Find(section, name).Vertices.Select(XYZ).ToArray();

    /// <summary>
    /// Properties, sets, clash reports, schedules and the total vertex count of Slab, Outline and
    /// Box.
    /// </summary>
    private static int[] Counts(ICpiObjects o) => new[] { o.ObjectSection.PropertySection.Properties.Count, o.BsSection.SetSection.Sets.Count,
      o.ClashSection.ClashReports.Count, o.ActivitySection.Timeschedules.Count, new[] { "Slab", "Outline", "Box" }.Sum(n => Points(o.ObjectSection, n).Length) };

    /// <summary>
    /// Touches at least one value in each section, so a section dropped by reading or writing makes
    /// this method fail.
    /// </summary>
    private static void AssertSample(ICpiObjects o)
    {
      var os = o.ObjectSection;
      Assert.Equal(("CpiModel example", 2), (o.Context.ApplicationName, os.RootContainers.Count));
      var building = Assert.Single(os.RootContainers[0].Containers);
      var level = Assert.Single(building.Containers);
      Assert.Equal(("Level 1", true, "Annotation"), (level.Name, level.IsComposite, Assert.Single(building.GenericObjects).Name));
      var slab = (Object3D)Assert.Single(level.Objects3D);
      var outline = (Object3D)Assert.Single(level.Objects2D);
      var box = (Object3D)Assert.Single(Assert.Single(os.RootContainers[1].Containers).Objects3D);
      Assert.True(slab.BelongsToCompositeContainer && !box.BelongsToCompositeContainer);
      Assert.Equal((2, (byte)200, 0.5f, "Wood"), (os.MaterialSection.MaterialSet.Count, slab.Material.Diffuse.B, slab.Material.Diffuse.A, box.Material.Name));
      var volume = os.PropertySection.Properties.Single(p => p.ObjID == "O1" && p.Properties.Name == "Volume").Properties;
      Assert.Equal((3, "1.5", "m3"), (os.PropertySection.Properties.Count, volume.Value, volume.Unit));

      // RC1 turns (x, y) into (-y, x) and moves by (10, 20, 0)
      Assert.Equal(new[] { "10 20 0", "10 24 0", "7 24 0", "7 20 0" }, slab.Vertices.Select(XYZ));
      Assert.Equal(new[] { "10 20 0", "10 24 0", "7 24 0" }, outline.Vertices.Select(XYZ));
      Assert.Equal(("m", "m", 2, 1, 0), (slab.Unit, box.Unit, slab.Triangles.Count, outline.Triangles.Count, box.Triangles.Count));
      var tex = slab.Triangles[1].TextureCoords;
      // The second triangle's texture coordinates, looked up by each of its vertices in corner
      // order.
      Assert.Equal(new[] { "0 0", "1 1", "0 1" }, slab.Triangles[1].VerticesToList.Select(v => tex[v].U + " " + tex[v].V));
      var polygon = Assert.Single(slab.Polygons);
      Assert.Equal((4, 2, "7 24 0"), (polygon.Vertices.Count, polygon.Tessellation.Count, XYZ(polygon.Tessellation[1][1])));
      var face = Assert.Single(box.Faces);
      // Box has seven vertices in all, one planar face with polygons, and (line below) a solid
      // with a planar and a cylindrical face.
      Assert.Equal((7, EFaceShape.Plane, "1 1 0", "0 1 0"), (box.Vertices.Count(), face.Shape, XYZ(face.Triangles[0][2]), XYZ(Assert.Single(face.Polygons).Tessellation[0][2])));
      Assert.Equal(new[] { "Plane 1 1 1", "Cylinder 1 0 1" }, Assert.Single(box.Solids).Faces.Select(f => f.Shape + " " + XYZ(f.Triangles[0][2])));
      Assert.Equal((1d, "0 1 0", "0 0 1"), (box.OptOBBxy.Height, XYZ(box.OptOBBxy.Axis2), XYZ(box.OptOBB.Axis3)));

      var vis = o.VisualisationSection;
      var view = Assert.Single(Assert.Single(Assert.Single(vis.ViewContainers).ViewContainers).Views);
      Assert.Equal((3, "10 -10 5", 45d), (Find(vis.ObjectSection, "Marker").Vertices.Count(), XYZ(view.Camera.Eye), Assert.Single(view.Lights).Spot.Cutoff));
      Assert.Equal((VisState.HIDDEN, ETransparency.Blend), (Assert.Single(vis.VisualisationTypes).VisualisationStates[1].VisState, Assert.Single(vis.VisualisationOptions).Transparency));
      var bsItem = Assert.Single(o.BsSection.BsItems);
      Assert.Equal(("Structure", "Slabs", "O1 O2 G1", 3), (bsItem.Type.Name, Assert.Single(bsItem.Children).Type.Name,
        string.Join(" ", Assert.Single(bsItem.BsSets).ElementIDs), o.BsSection.SetSection.Sets.Count));

      var result = Assert.Single(Assert.Single(Assert.Single(o.FitSection.Qtos).FormulaList).Results);
      Assert.Equal(("Slabs", "O1", 1.5), (Assert.Single(o.FitSection.Item.Items).Name, result.ObjID, result.Value));
      Assert.Equal("O3", Assert.Single(Assert.Single(o.TopologySection.ListOfContactLists).Contacts).IDRight);
      Assert.Equal(new[] { 3d, 0d }, o.TopologySection.HRefList.Select(h => h.Z));
      Assert.Equal(ERoundMode.HALFUP, Assert.Single(o.UnitSection.Units).RoundMode);

      var report = Assert.Single(o.ClashSection.ClashReports);
      var clash = Assert.Single(Assert.Single(report.Runs).Clashes);
      Assert.Equal(("O3", 0.01, "Check the slab edge"), (clash.IDRight, report.Runs[0].EpsValue.Value, Assert.Single(Assert.Single(report.ClashGroups).Notes).Text));
      Assert.Equal(new[] { "0 0 0", "1 0 0" }, clash.Vertices.Select(XYZ));
      var info = Assert.Single(Assert.Single(o.LoggingSection.MsgGroups).MsgInfos);
      Assert.Equal(("Warning", "LS1"), (info.RefLevel.Name, Assert.Single(info.MsgSets).RefSet.ID));

      var ws = Assert.Single(o.WorkingSpaceSection.WorkingSpaces);
      Assert.Equal(new[] { 1d, 2, 3, 4, 5, 6, 0, 0, 90 }, new[] { ws.Right, ws.Left, ws.Back, ws.Front, ws.Top, ws.Bottom, ws.RotationX, ws.RotationY, ws.RotationZ });
      var schedule = Assert.Single(o.ActivitySection.Timeschedules);
      Assert.Equal(("WBS1", 14400, new DateTime(2024, 4, 1)), (schedule.Ref, schedule.Duration, schedule.StartDate.Date));
      Assert.Equal(new[] { 7200, 90, 4320 }, schedule.Activities.SelectMany(a => new[] { a }.Concat(a.SubActivities)).Select(a => a.Duration));
      var pf = o.PerformanceFactorSection;
      var pour = Assert.Single(Assert.Single(pf.PerfFactorGroups[0].PerfFactorGroups).PerfFactors);
      Assert.Equal(("Formwork", "Cleanup", 0.5), (Assert.Single(pf.PerfFactorGroups[0].PerfFactors).Name, Assert.Single(pf.PerfFactors).Name, pour.Effort.Min.Value));
      Assert.Equal(("A1", "S2"), (Assert.Single(o.Sim4DSection.Act2Qtos).ActID, o.Sim4DSection.Act2Qtos[0].SetRefs[1].RefID));
      var shell = Assert.Single(Assert.Single(o.WbsSection.WbsList).Categories);
      Assert.Equal((120.5, 95d), (Assert.Single(shell.Positions).UP.Value, Assert.Single(Assert.Single(shell.Categories).Positions).UP.Value));
      Assert.Equal(("EUR", 1.08), (o.CurrencySection.BaseCurrency.IsoCode, Assert.Single(o.CurrencySection.Currencies).Rate));
    }

    [Fact]
    public void Read_SampleThroughModelReader_FillsEverySection()
    {
      var objects = ReadModel(Sample).Objects;
      AssertSample(objects);
      // A bare CpiXmlReader on the same file must produce the same counts as the model reader.
      Assert.Equal(Counts(objects), Counts(new CpiXmlReader(new CpiModel()).ReadFromFile(Sample)));

      // numbers apart by two spaces; elements read whole with no whitespace before their next sibling
      var o = Read(Temp("<cpixml><objectSection><material ID='M' name='M' diffuse='7  8 9'/></objectSection><visualisationSection><viewContainer ID='VC' name='C'>"
        + "<view ID='V' name='V'><thumbnail>v.png</thumbnail><camera viewAngle='45' nearPlane='1' eye='1  2 3'/><bgColor r='9' g='0' b='0'/></view></viewContainer></visualisationSection>"
        + "<workingSpaceSection><workingSpace refID='O3' type='Crane' value='1  2 3'/></workingSpaceSection><activitySection><schedule ID='S' name='S'>"
        + "<activity ID='A1' name='A1'><activity ID='A11' name='A11'/><activity ID='A12' name='A12'/></activity><activity ID='A2' name='A2'/></schedule></activitySection></cpixml>"));
      // The double space in value still yields exactly three numbers, taken as Right, Left and
      // Back.
      var ws = Assert.Single(o.WorkingSpaceSection.WorkingSpaces);
      Assert.Equal(new[] { 1d, 2, 3 }, new[] { ws.Right, ws.Left, ws.Back });
      var activities = Assert.Single(o.ActivitySection.Timeschedules).Activities;
      // Nested activities are read in document order, each child right after its parent, and A2 is
      // not swallowed by A1.
      Assert.Equal(new[] { "A1", "A11", "A12", "A2" }, activities.SelectMany(a => new[] { a }.Concat(a.SubActivities)).Select(a => a.Name));
      var view = Assert.Single(Assert.Single(o.VisualisationSection.ViewContainers).Views);
      Assert.Equal(("v.png", "1 2 3", (byte)9), (view.Thumbnail, XYZ(view.Camera.Eye), view.BgColor.R));
      Assert.Equal((byte)9, Assert.Single(o.ObjectSection.MaterialSection.MaterialSet).Value.Diffuse.B);
    }

    [Fact]
    public void Read_GeometryInMillimetres_ComesOutInMetres()
    {
      // A is in millimetres and B in metres, with the same triangle.
      var o = Read(Temp(Doc(Root(Obj("A", "uom='mm'") + Obj("B")), Data("A") + Data("B")))).ObjectSection;
      var a = Find(o, "A");
      // Unit becomes m while OriginalUnit keeps the millimetres the file declared.
      Assert.Equal(("m", EUnit.mm), (a.Unit, a.OriginalUnit));
      Assert.Equal(new[] { "1 0 0", "0 2 0", "0 0 3" }, Points(o, "A"));
      Assert.Equal(Unmoved, Points(o, "B"));
    }

    [Fact]
    public void Read_RootContainerTransformation_MovesVerticesAndIsResetAfterwards()
    {
      // The rotation rows map (x, y) to (-y, x) and the translation is in millimetres like the
      // points: Tri's (1000, 0, 0) becomes (0, 1000, 0), then moves to (1000, 3000, 3000), read as
      // 1 3 3 metres.
      var moved = Root(Obj("A", "uom='mm'"), "uom='mm' rotation='0 -1 0 1 0 0 0 0 1' translation='1000 2000 3000'");
      var o = Read(Temp(Doc(moved + Root(Obj("B"), id: "R2"), Data("A") + Data("B")))).ObjectSection;
      Assert.Equal(new[] { "1 3 3", "-1 2 3", "1 2 6" }, Points(o, "A"));
      // B lives in a second root, R2, so the first root's transformation does not reach it.
      Assert.Equal(Unmoved, Points(o, "B"));
      // After reading, the root holds an identity rotation and a zero translation, since its
      // vertices already carry the transformation.
      Assert.Equal(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } }, o.RootContainers[0].MatrixRotation);
      Assert.Equal(new double[3], o.RootContainers[0].Translation);
    }

    [Fact]
    public void Read_DataWithoutObject_IsRejectedExceptInAllInOneMode()
    {
      // data3D X has no matching object3D in the object section.
      var path = Temp(Doc(Root(Obj("A")), Data("A") + Data("X")));
      var o = Read(path);
      Assert.Equal(3, Points(o.ObjectSection, "A").Length);
      // In the default mode no object is created for X, so there is nothing to unregister.
      Assert.Null(((CpiObjectSection)o.ObjectSection).UnRegisterCacheObject("X"));
      // In AllInOneVertexStructure the reader creates an object for X itself, in metres, with
      // Tri's points.
      var created = (Object3D)((CpiObjectSection)Read(path, EGeometryOption.AllInOneVertexStructure).ObjectSection).UnRegisterCacheObject("X");
      Assert.Equal(("X", "m"), (created.ID, created.Unit));
      Assert.Equal(Unmoved, created.Vertices.Select(XYZ));
    }

    [Fact]
    public void Read_OnDemand_KeepsCompressedGeometryAndNoVertices()
    {
      // On demand, both cube objects keep their geometry as data instead of vertices.
      var o = Read(Temp(Cubes), EGeometryOption.OnDemandVertexStructure);
      foreach (var name in new[] { "A", "B" })
      {
        var obj = Find(o.ObjectSection, name);
        Assert.Empty(obj.Vertices);
        var data = Assert.IsAssignableFrom<ICpiGeometryData>(((ICpiPersistenceData)obj).Data);
        Assert.True(data.IsCompressed);
        // Decompress needs the original size stored with the compressed bytes; the result is the
        // geometry element as ASCII XML.
        var geometry = XElement.Parse(Encoding.ASCII.GetString(Zip.Decompress(data.XMLData, data.XMLDataOriginSize)));
        // All 12 triangles are kept and the largest x is 2 for B as well, so B's millimetres are
        // converted before compressing.
        Assert.Equal((12, 2d), (geometry.Elements("t").Count(), geometry.Elements("p").Max(p => (double)p.Attribute("x"))));
      }
    }

    [Fact]
    public void Read_NegativeObjectExcludedByFilter_GetsNoGeometry()
    {
      // N1 and P1 share refID R-N1; N2 has a refID of its own.
      var objects = Obj("N1", "uom='m' negative='true' refID='R-N1'") + Obj("N2", "uom='m' negative='true' refID='R-N2'") + Obj("P1", "uom='m' refID='R-N1'");
      var filter = new ModelFilter();
      filter.AddExcludedId("R-N1", typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));
      var o = Read(Temp(Doc(Root(objects), Data("N1") + Data("N2") + Data("P1"))), filter: filter).ObjectSection;
      // Only the negative object whose refID is excluded loses its geometry; P1 has the same refID
      // but is not negative and keeps its three points.
      Assert.Equal((0, 3, 3), (Points(o, "N1").Length, Points(o, "N2").Length, Points(o, "P1").Length));
    }

    [Fact]
    public void XmlSources_FromByteArraysAndFiles()
    {
      Func<string, byte[]> bytes = Encoding.UTF8.GetBytes;
      // With true the bytes must hold one root element; with false they are fragments wrapped in
      // an element named dummyroot.
      var navigator = CpiXmlReader.CreateByteArrayNavigator(bytes("<a><b/><b/></a>"), true);
      Assert.Equal(("a", 2), (navigator.Name, navigator.Select("b").Count));
      navigator = CpiXmlReader.CreateByteArrayNavigator(bytes("<b/><b x='1'/>"), false);
      Assert.Equal(("dummyroot", "1"), (navigator.Name, navigator.Select("b").Cast<XPathNavigator>().Last().GetAttribute("x", "")));
      var reader = CpiXmlReader.CreateByteArraryXmlReader(bytes("<a x='2'/>"), true);
      Assert.Equal(("a", "2"), (reader.Name, reader.GetAttribute("x")));
      reader = CpiXmlReader.CreateByteArraryXmlReader(bytes("<b/><c/>"), false);
      // The reader starts on dummyroot and one Read moves it to the first fragment, b.
      Assert.Equal(("dummyroot", true, "b"), (reader.Name, reader.Read(), reader.Name));

      var path = Temp("<cpixml>\n  <context application='x'/>\n</cpixml>");
      // ReadXMLFileStream returns the file text unchanged, newline and indentation included.
      Assert.Equal(File.ReadAllText(path), new CpiXmlReader().ReadXMLFileStream(path, false));
      var missing = Temp();
      // A missing file raises a plain Exception whose message contains the path.
      Assert.Contains(missing, Assert.Throws<Exception>(() => new CpiXmlReader().ReadXMLFileStream(missing, false)).Message);
    }

    [Fact]
    public void Write_SampleThroughModelWriter_ReadsBackToTheSameModel()
    {
      // Read, write without ID mapping, read again: every check in AssertSample must still hold.
      AssertSample(ReadModel(WriteModel(ReadModel(Sample), false)).Objects);
    }

    [Fact]
    public void WriteCamera_GivesXmlThatReadsBackToTheSameCamera()
    {
      var camera = new Camera { ViewAngle = 40, AspectRatio = 1.25, NearPlane = 0.1, FarPlane = 500, ProjType = "orthographic",
        Eye = new Vertex { X = 1.5, Y = -2, Z = 3 }, Up = new Vertex { Z = 1 }, LookAt = new Vertex { X = 0.25, Y = 0.5, Z = -7 } };

      var xml = WriteToString(camera, WriteCamera);
      // Writing to a string and to a byte array must give the same UTF-8 text.
      Assert.Equal(xml, Encoding.UTF8.GetString(WriteToByteArray(camera, WriteCamera)));
      var back = new Camera();
      // The XML holds a single camera element, hence true; ReadCamera fills the camera passed in.
      new CpiXmlReader().ReadCamera(back, CpiXmlReader.CreateByteArraryXmlReader(Encoding.UTF8.GetBytes(xml), true));
      Assert.Equal((40d, 1.25, 0.1, 500d, "orthographic"), (back.ViewAngle, back.AspectRatio, back.NearPlane, back.FarPlane.Value, back.ProjType));
      Assert.Equal(new[] { "1.5 -2 3", "0 0 1", "0.25 0.5 -7" }, new[] { back.Eye, back.Up, back.LookAt }.Select(XYZ));

      // Given a vertex instead of a camera, WriteCamera writes nothing to either output.
      Assert.Equal(string.Empty, WriteToString(camera.Eye, WriteCamera));
      Assert.Empty(WriteToByteArray(camera.Eye, WriteCamera));
    }

    [Fact]
    public void Write_WithIdMapping_WritesNewIdsAndKeepsReferences()
    {
      var file = WriteModel(ReadModel(Sample), true);
      // After ID mapping the quoted value "O1" appears nowhere in the file.
      Assert.DoesNotContain("\"O1\"", File.ReadAllText(file));
      var o = Read(file);
      var slab = Find(o.ObjectSection, "Slab");
      Assert.NotEqual("O1", slab.ID);
      // Properties, material, clash and set references all follow the slab's new ID.
      Assert.Equal(new[] { "Material", "Volume" }, o.ObjectSection.PropertySection.Properties.Where(p => p.ObjID == slab.ID).Select(p => p.Properties.Name));
      Assert.Equal((4, "Concrete"), (slab.Vertices.Count(), slab.Material.Name));
      Assert.Equal(slab.ID, o.ClashSection.ClashReports[0].Runs[0].Clashes[0].IDLeft);
      Assert.Contains(slab.ID, o.BsSection.BsItems[0].BsSets[0].ElementIDs);
    }

    [Fact]
    public void Write_FilteredObject_IsLeftOut()
    {
      var file = WriteModel(ReadModel(Sample), false, "O3");
      var text = File.ReadAllText(file);
      // O3 is left out of both the object section and the data section.
      Assert.DoesNotContain("<object3D ID=\"O3\"", text);
      Assert.DoesNotContain("<data3D refID=\"O3\"", text);
      var o = Read(file).ObjectSection;
      Assert.Empty(Assert.Single(o.RootContainers[1].Containers).Objects3D);
      // O3's property is dropped as well, leaving the two properties of O1.
      Assert.Equal(new[] { "O1", "O1" }, o.PropertySection.Properties.Select(p => p.ObjID));
      Assert.Equal(4, Points(o, "Slab").Length);

      // a model built by hand has no Project: the writer's Filter and DoIDMapping still apply
      var model = new CpiModel();
      var root = model.CreateObject<IRootContainer>("H0", "Site");
      var container = model.CreateObject<IContainer>("HC", "Level");
      root.AddContainer(container);
      container.AddObject3D(model.CreateObject<IObject3D>("H1", "Kept", "m"));
      container.AddObject3D(model.CreateObject<IObject3D>("H2", "Filtered", "m"));
      model.Objects.ObjectSection.RootContainers.Add(root);
      // H2 is filtered out and H1, with ID mapping on, is written under another ID.
      file = WriteModel(model, true, "H2");
      text = File.ReadAllText(file);
      Assert.DoesNotContain("Filtered", text);
      Assert.DoesNotContain("\"H1\"", text);
      Assert.Equal("Kept", Assert.Single(Assert.Single(Assert.Single(Read(file).ObjectSection.RootContainers).Containers).Objects3D).Name);
    }

    [Fact]
    public void WriteObject3DData_FromCompressedGeometry_WritesTheSamePoints()
    {
      var path = Temp(Cubes);
      var loaded = Read(path).ObjectSection;
      // The same file read twice: once with vertices, once with compressed geometry only.
      var compressed = Read(path, EGeometryOption.OnDemandVertexStructure).ObjectSection;
      foreach (var name in new[] { "A", "B" })
      {
        Assert.Empty(Find(compressed, name).Vertices);
        // Writing A or B gives 12 triangles with 3 corners each, 36 coordinate strings.
        var expected = Corners(WriteToString(Find(loaded, name), WriteObject3DData));
        Assert.Equal(36, expected.Length);
        // Writing from compressed data must produce the same corners in the same order as writing
        // from loaded vertices.
        Assert.Equal(expected, Corners(WriteToString(Find(compressed, name), WriteObject3DData)));
      }
    }

    // the triangles' corners as coordinates, whatever the numbering of the points
    private static string[] Corners(string geometryXml)
    {
      var geometry = XElement.Parse(geometryXml);
      // Maps each point nr to its coordinates, formatted invariantly so they compare as text.
      var points = geometry.Elements("p").ToDictionary(p => (int)p.Attribute("nr"),
        p => string.Join(" ", new[] { "x", "y", "z" }.Select(a => ((double)p.Attribute(a)).ToString(CultureInfo.InvariantCulture))));
      // Replaces each triangle corner's point number with that point's coordinates, in triangle
      // order.
      return geometry.Elements("t").SelectMany(t => new[] { "p1", "p2", "p3" }.Select(a => points[(int)t.Attribute(a)])).ToArray();
    }
  }
}
