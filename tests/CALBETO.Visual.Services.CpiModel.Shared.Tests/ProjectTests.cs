/*
 * Tests that the model reader treats several CPI XML files as one project. The scenarios are
 * reading a folder with named subfolders or an explicit file list, updating one changed file,
 * appending files through a map, and a merged model that loads properties and geometry only when
 * asked. Each test writes small files into its own temporary folder with WriteCpi and gets a fresh
 * reader from NewReader. It then calls Read, Update or Append, followed by Finish. The resulting
 * project model is checked by flattening its root containers down to their object3D elements, and
 * Dispose removes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.Model.Geometry3D;
using Xunit;

namespace CALBETO.Visual.Services.CpiModel.Shared.Tests
{
  public class ProjectTests : IDisposable
  {
    /// <summary>
    /// A unique folder per test instance; the GUID in "N" form has no hyphens, and because each
    /// test gets its own folder, tests running in parallel never share files.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "cpiproject-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      // Deletes recursively; the existence check covers a test that failed before WriteCpi first
      // created the folder.
      if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    // One root container, one container, one object3D (material, two properties, a triangle); the material is written only if defineMaterial.
    private string WriteCpi(string relative, string id, string name, string matId, bool defineMaterial, string volume)
    {
      var path = Path.Combine(_dir, relative);
      // Creates _dir itself and any subfolder such as Sub on first use, so nothing has to be set
      // up beforehand.
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      // When defineMaterial is false the object still references matId, so that file depends on
      // another file of the project to define the material.
      var material = defineMaterial ? $"<material ID=\"{matId}\" name=\"Mat {matId}\" ambient=\"10 20 30\"/>" : string.Empty;
      // Every ID derives from id: root R{id}, container C{id}, object {id} with refID ref{id}; the
      // properties and data3D elements point back to the object through refID={id}.
      File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<cpixml>
  <objectSection version=""1.0"">
    {material}
    <rootContainer ID=""R{id}"" name=""Root"" uom=""m"">
      <container ID=""C{id}"" name=""Group"">
        <object3D ID=""{id}"" name=""{name}"" uom=""m"" refID=""ref{id}"" matID=""{matId}""/>
      </container>
    </rootContainer>
    <properties refID=""{id}"">
      <property name=""Volume"" value=""{volume}"" datatype=""double"" unit=""m3""/>
      <property name=""Label"" value=""{name}"" datatype=""string""/>
    </properties>
  </objectSection>
  <objectDataSection>
    <data3D refID=""{id}"">
      <geometry>
        <p nr=""1"" x=""0"" y=""0"" z=""0""/>
        <p nr=""2"" x=""2"" y=""0"" z=""0""/>
        <p nr=""3"" x=""0"" y=""2"" z=""0""/>
        <t p1=""1"" p2=""2"" p3=""3""/>
      </geometry>
    </data3D>
  </objectDataSection>
</cpixml>
");
      return path;
    }

    private static ModelReaderDefault NewReader()
    {
      // The factory returns an interface; the cast is needed to reach ProjectPath, CpiXmlFileList,
      // NewFiles and the other members the tests set.
      var reader = (ModelReaderDefault)ModelFactory.CreateModelReader(DataSourceType.CpiXmlFile);
      // A new CpiModel per reader, so the second read in a test starts from an empty project.
      reader.CpiModel = new CpiModel();
      return reader;
    }

    private static List<IObject3D> Objects(ICpiObjects objects)
    {
      // Flattens only one level of containers under each root, which is the shape WriteCpi
      // produces.
      return objects.ObjectSection.RootContainers.SelectMany(r => r.Containers).SelectMany(c => c.Objects3D).ToList();
    }

    private static string[] Keys(params string[] files)
    {
      // NewFiles holds full, lower-cased paths, so expected values go through GetFullPath and
      // ToLower and are sorted so the comparison ignores order.
      return files.Select(f => Path.GetFullPath(f).ToLower()).OrderBy(f => f).ToArray();
    }

    [Fact]
    public void ReadProject_FolderOrFileList_MergesAllFilesAndSharesMaterials()
    {
      var first = WriteCpi("First.cpixml", "O1", "Slab", "M1", true, "1.5");
      var second = WriteCpi(Path.Combine("Sub", "Second.cpixml"), "O2", "Wall", "M1", false, "2.5");
      var reader = NewReader();
      // Reading by folder: ProjectPath is the root and ProjectSubFolders names Sub, so
      // Second.cpixml is picked up as well.
      reader.ProjectPath = _dir;
      reader.ProjectSubFolders = new[] { "Sub" };
      // Read returns 0 on success; Finish must run before the merged model is inspected.
      Assert.Equal(0, reader.Read());
      reader.Finish();

      Assert.Equal(Keys(first, second), reader.NewFiles.OrderBy(f => f));
      var objects = Objects(reader.CpiModel.Project.MergedModel);
      Assert.Equal(new[] { "O1", "O2" }, objects.Select(o => o.ID));
      // The second file defines no material, yet its object resolves M1 to the very instance the
      // first file defined.
      Assert.Equal("M1", objects[1].Material?.ID);
      Assert.Same(objects[0].Material, objects[1].Material);

      reader = NewReader();
      // The same two files given as an explicit list must produce the same files, IDs and shared
      // material.
      reader.CpiXmlFileList = new[] { first, second };
      reader.Read();
      reader.Finish();
      Assert.Equal(Keys(first, second), reader.NewFiles.OrderBy(f => f));
      objects = Objects(reader.CpiModel.Project.MergedModel);
      Assert.Equal(new[] { "O1", "O2" }, objects.Select(o => o.ID));
      Assert.Same(objects[0].Material, objects[1].Material);
    }

    [Fact]
    public void UpdateProject_ReplacesTheChangedFilesContent()
    {
      WriteCpi("a.cpixml", "O1", "Slab", "M1", true, "1.5");
      var changed = WriteCpi("b.cpixml", "O2", "Wall", "M1", false, "2.5");
      var reader = NewReader();
      reader.ProjectPath = _dir;
      reader.Read();
      reader.Finish();

      // Rewrites b.cpixml with the same object ID but a new name, then updates only that file.
      WriteCpi("b.cpixml", "O2", "Column", "M1", false, "2.5");
      reader.CpiXmlFileList = new[] { changed };
      Assert.Equal(0, reader.Update());

      Assert.Equal(Keys(changed), reader.NewFiles);
      var objects = Objects(reader.CpiModel.Project.MergedModel);
      // O2 is replaced, not added a second time; IDs are sorted because the update may change the
      // order.
      Assert.Equal(new[] { "O1", "O2" }, objects.Select(o => o.ID).OrderBy(i => i));
      Assert.Contains(objects, o => o.Name == "Column");
      Assert.DoesNotContain(objects, o => o.Name == "Wall");
    }

    [Fact]
    public void AppendProject_AddsTheFilesContentAndFillsTheMap()
    {
      var first = WriteCpi("a.cpixml", "O1", "Slab", "M1", true, "1.5");
      var appended = WriteCpi(Path.Combine("more", "c.cpixml"), "O3", "Beam", "M3", true, "3.5");
      var reader = NewReader();
      reader.CpiXmlFileList = new[] { first };
      reader.Read();
      reader.Finish();

      // Keys are the files to append; Append fills each null value with that file's own
      // CpiObjects.
      var map = new Dictionary<string, CpiObjects> { [appended] = null };
      reader.CpiXmlAppendMap = map;
      Assert.Equal(0, reader.Append());

      var read = Assert.Single(Objects(map[appended]));
      Assert.Equal(("O3", "Beam", "M3"), (read.ID, read.Name, read.Material?.ID));
      var merged = Objects(reader.CpiModel.Project.MergedModel);
      Assert.Equal(new[] { "O1", "O3" }, merged.Select(o => o.ID));
      // The object in the map and in the merged model is one instance.
      Assert.Same(read, merged[1]);
    }

    [Fact]
    public void MergedModel_ReadsPropertiesAndGeometryOnDemand()
    {
      WriteCpi("a.cpixml", "O1", "Slab", "M1", true, "1.5");
      WriteCpi("b.cpixml", "O2", "Wall", "M1", false, "2.5");
      var reader = NewReader();
      ((CALBETO.Visual.Components.Model.CPI.Project)reader.CpiModel.Project).UseMergedModel = true;
      reader.ProjectPath = _dir;
      reader.Read();
      reader.Finish();

      Assert.True(File.Exists(Path.Combine(_dir, "$mergedCpiData.cpixml")));
      // In this mode the model's Objects is the merged model itself.
      Assert.Same(reader.CpiModel.Project.MergedModel, reader.CpiModel.Objects);
      var objects = Objects(reader.CpiModel.Objects);
      var wall = (Object3D)objects.Single(o => o.ID == "O2");
      // Vertices stay empty while Data holds the geometry to read later.
      Assert.Empty(wall.Vertices);
      Assert.IsAssignableFrom<ICpiGeometryData>(wall.Data);

      Assert.Equal("2.5", reader.ReadCpiProperty("O2", "Volume").Properties.Value);
      Assert.Equal("1.5", reader.ReadCpiProperty("O1", "Volume").Properties.Value);
      Assert.Null(reader.ReadCpiProperty("O2", "Nothing"));
      var all = reader.ReadCpiProperties("O2");
      // All properties of O2 come back; sorting by name makes the order fixed.
      Assert.Equal(new[] { ("Label", "Wall"), ("Volume", "2.5") }, all.Select(p => (p.Properties.Name, p.Properties.Value)).OrderBy(p => p.Name));
      Assert.True(reader.ReadCpiGeometry(wall));
      // ReadCpiGeometry fills the vertices; the X values 0, 2, 0 are the triangle's points as
      // WriteCpi writes them.
      Assert.Equal(new[] { 0.0, 2.0, 0.0 }, wall.Vertices.Select(v => v.X));

      // An object made outside the read files: property lookups give null or empty, geometry
      // reading returns false and leaves its vertices empty.
      var unknown = new CALBETO.Visual.Components.Model.CPI.CpiModelFactory().CreateObject3DInstance("X9", "none", "m");
      Assert.Null(reader.ReadCpiProperty("X9", "Volume"));
      Assert.Empty(reader.ReadCpiProperties("X9"));
      Assert.False(reader.ReadCpiGeometry(unknown));
      Assert.Empty(((Object3D)unknown).Vertices);
    }
  }
}
