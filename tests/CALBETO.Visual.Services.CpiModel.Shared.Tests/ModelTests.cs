/*
 * Checks the shared CPI model layer by building objects through CpiModel, CpiModelFactory and
 * ModelFactory. The areas covered are interface-to-class mapping, the delete queue, transformation
 * XML, persistence keys, classification, colour packing, reader and writer selection, the model
 * tree, and resetting readers and writers. Two nested helpers reach protected members:
 * MappingModel exposes the default mapping table, and RecordingWriter captures what a commit
 * passes on instead of deleting anything. Each test makes its own model, factory or reader, so no
 * state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Model.Geometry3D;
using Xunit;

namespace CALBETO.Visual.Services.CpiModel.Shared.Tests
{
  public class ModelTests
  {
    private class MappingModel : CpiModel
    {
      public IDictionary<Type, IMapItem> Default { get { return GetDefaultMapping(); } }
    }

    private class RecordingWriter : ModelWriterDefault
    {
      public string[] Types;
      public string[][] Ids;
      /// <summary>
      /// Captures the per-type groups handed on by CommitDeletedObjects. Each call overwrites the
      /// previous capture, which is how the second commit is seen to pass no types.
      /// </summary>
      protected override bool DeleteCpiObjects(string[] types, string[][] ids)
      {
        Types = types;
        Ids = ids;
        return true;
      }
      /// <summary>
      /// Makes the protected CommitDeletedObjects callable from the tests.
      /// </summary>
      public bool Commit() { return CommitDeletedObjects(); }
    }

    [Fact]
    public void CreateObject_GivesMappedClassesWithIdNameAndUnit()
    {
      var model = new MappingModel();
      var wall = model.CreateObject<IObject3D>("o1", "Wall", "mm");
      Assert.IsType<Object3DP>(wall);
      Assert.Equal(("o1", "Wall", "mm"), (wall.ID, wall.Name, wall.Unit));
      Assert.Equal("m1", model.CreateObject<IMaterial>("m1", "Steel").ID);

      // Reflection picks the parameterless overload and the (id, name) generic overload, so every
      // interface in the default table can be tried without naming each type.
      var create = typeof(CpiModel).GetMethod("CreateObject", Type.EmptyTypes);
      var createWithId = typeof(CpiModel).GetMethod("CreateObject", new[] { typeof(string), typeof(string) });
      foreach (MapItemClass item in model.Default.Values)
      {
        Assert.IsType(item.ImplementationClazz, create.MakeGenericMethod(item.InterfaceClazz).Invoke(model, null));
        var named = createWithId.MakeGenericMethod(item.InterfaceClazz).Invoke(model, new object[] { "id7", "n" });
        // With an initializer, the id must reach the object when it is an ICpiObject. Without one,
        // the id overload must give null. Other results are left unchecked.
        if (item.HasInitializer && named is ICpiObject)
          Assert.Equal("id7", ((ICpiObject)named).ID);
        else if (!item.HasInitializer)
          Assert.Null(named);
      }
      // An interface missing from the table gives null rather than throwing.
      Assert.Null(model.CreateObject<ICpiModelFactory>());
    }

    [Fact]
    public void ConfigureMapping_ReplacesKeepsOrChecksTheTable()
    {
      var model = new CpiModel();
      model.ConfigureMapping(new Dictionary<Type, IMapItem> { [typeof(IVertex)] = new MapItemClass(typeof(IVertex), typeof(Vertex), false) });
      // The replacement table holds only IVertex, and the null call must leave it in place:
      // IVertex is still made, but IMaterial from the default table no longer is.
      model.ConfigureMapping(null);
      Assert.NotNull(model.CreateObject<IVertex>());
      Assert.Null(model.CreateObject<IMaterial>());

      // Vertex does not implement ICpiPersistence, so the check must throw NotImplementedException
      // with a message naming both the class and the missing interface.
      var wrong = new Dictionary<Type, IMapItem> { [typeof(IObject3D)] = new MapItemClass(typeof(IObject3D), typeof(Vertex)) };
      var ex = Assert.Throws<NotImplementedException>(() => model.ConfigureMapping(wrong));
      Assert.Contains(typeof(Vertex).ToString(), ex.Message);
      Assert.Contains(typeof(ICpiPersistence).ToString(), ex.Message);

      model.Project = new CALBETO.Visual.Components.Model.CPI.Project(string.Empty);
      // Clear drops the Project, and SetUpCoreModels then throws NullReferenceException, so a
      // Project has to be set again before calling it.
      model.Clear();
      Assert.Null(model.Project);
      Assert.Throws<NullReferenceException>(() => model.SetUpCoreModels("x"));
    }

    [Fact]
    public void Delete_QueuesPersistedObjectsByInterfaceAndCommitHandsThemOn()
    {
      var model = new CpiModel();
      var writer = new RecordingWriter();
      var wall = model.CreateObject<IObject3D>("o1", "Wall", "m");
      var door = model.CreateObject<IObject3D>("o2", "Door", "m");
      var property = model.CreateObject<IProperty>();
      var currency = model.CreateObject<IBaseCurrency>();
      ModelFactory.SetPKeyVersion((ICpiPersistence)wall, "k1", 1);
      ModelFactory.SetPKeyVersion((ICpiPersistence)door, "k2", 1);
      ModelFactory.SetPKeyVersion((ICpiPersistence)property, "k3", 1);
      // The currency gets an integer key, which the queue hands on as the string "-3".
      ModelFactory.SetPKeyVersion((ICpiPersistence)currency, -3, 1);

      writer.Delete((ICpiPersistence)wall);
      writer.Delete((ICpiPersistence)property);
      writer.Delete((ICpiPersistence)door);
      writer.Delete((ICpiPersistence)currency);
      // This object never got a key, so it must not appear in the committed groups.
      writer.Delete((ICpiPersistence)model.CreateObject<IObject3D>("o3", "not persisted", "m"));
      Assert.True(writer.Commit());

      // Types are grouped by interface in the order first deleted. The door joins the wall's group
      // even though a property was deleted between them.
      Assert.Equal(new[] { typeof(IObject3D).FullName, typeof(IProperty).FullName, typeof(IBaseCurrency).FullName }, writer.Types);
      Assert.Equal(new[] { new[] { "k1", "k2" }, new[] { "k3" }, new[] { "-3" } }, writer.Ids);
      // A second commit finds the queue emptied by the first.
      writer.Commit();
      Assert.Empty(writer.Types);
    }

    [Fact]
    public void Transformation_RoundTripsThroughXml()
    {
      var model = new CpiModel();
      var source = model.CreateObject<IRootContainer>("r1", "root");
      // A non-orthonormal matrix (1.5 on the diagonal) and negative, fractional and small
      // translations show that the XML keeps each number exactly, since Assert.Equal compares
      // doubles element by element.
      source.MatrixRotation = new double[,] { { 0, -1, 0 }, { 1, 0, 0 }, { 0, 0, 1.5 } };
      source.Translation = new[] { 1.25, -2, 3e-3 };
      var xml = ModelFactory.TransformationMatrix2XmlString(source);

      var target = model.CreateObject<IRootContainer>("r2", "root");
      Assert.True(ModelFactory.TransformationFromXmlString(xml, target));
      Assert.Equal(source.MatrixRotation, target.MatrixRotation);
      Assert.Equal(source.Translation, target.Translation);

      // A null string must return false and leave the very same Translation array in place, not
      // just equal values.
      var before = target.Translation;
      Assert.False(ModelFactory.TransformationFromXmlString(null, target));
      Assert.Same(before, target.Translation);
    }

    [Fact]
    public void PersistenceKeys_AreMadeOnceAndSet()
    {
      var wall = new CpiModel().CreateObject<IObject3D>("o1", "Wall", "m");
      // The first call makes a key of 32 lowercase hex digits. The second call must return the
      // same key, so the key is kept on the object.
      var key = ModelFactory.SetGetPKey(wall);
      Assert.Matches("^[0-9a-f]{32}$", key);
      Assert.Equal(key, ModelFactory.SetGetPKey(wall));
      // A null object must raise NotImplementedException.
      Assert.Throws<NotImplementedException>(() => ModelFactory.SetGetPKey((ICpiObject)null));

      ModelFactory.SetPKeyVersion((ICpiPersistence)wall, 42, 7);
      Assert.Equal((42, 7), (((ICpiPersistence)wall).PKeyInt, ((ICpiPersistence)wall).Version));
    }

    [Fact]
    public void Classification_OfObjectsAndSections()
    {
      var factory = new CALBETO.Visual.Components.Model.CPI.CpiModelFactory();
      Assert.Equal(GeometryObjectTypes.Object2D, ModelFactory.GetGeometryObjectType(factory.CreateObject2DInstance("a", "a", "m")));
      Assert.Equal(GeometryObjectTypes.Object3D, ModelFactory.GetGeometryObjectType(factory.CreateObject3DInstance("b", "b", "m")));
      // A generic object is neither 2D nor 3D and classifies as Undefined.
      Assert.Equal(GeometryObjectTypes.Undefined, ModelFactory.GetGeometryObjectType(factory.CreateGenericObjectInstance("c", "c")));

      ICpiObjects o = new CpiObjects();
      // The fourteen sections are listed in the same order as the expected codes. The
      // working-space section is the only one that gives "n/a".
      var sections = new ICpiSection[] { o.ObjectSection, o.LoggingSection, o.ClashSection, o.FitSection, o.BsSection, o.CurrencySection,
        o.Sim4DSection, o.TopologySection, o.UnitSection, o.PerformanceFactorSection, o.VisualisationSection, o.WbsSection, o.ActivitySection, o.WorkingSpaceSection };
      Assert.Equal(new[] { "OBJ", "LOG", "CSH", "FIT", "BSS", "CNY", "SIM", "TPP", "UNT", "PRF", "VIS", "WBS", "ACT", "n/a" },
        sections.Select(ModelFactory.SectionDescriminatorValue));
    }

    [Fact]
    public void Colours_PackAndUnpackAsInt32()
    {
      var model = new CpiModel();
      var color = model.CreateObject<IColor>();
      // R, G and B pack as R*65536 + G*256 + B, so 1*65536 + 2*256 + 3 = 66051.
      color.R = 1; color.G = 2; color.B = 3;
      Assert.Equal(66051, color.ConvertToInt32());

      // Unpacking 0x7F0A0B0C takes the low three bytes 0x0A, 0x0B and 0x0C as R 10, G 11 and B 12.
      // The top byte 0x7F does not become the alpha; the alpha comes from the double argument,
      // 0.5.
      var parsed = model.CreateObject<IColor>().ParseInt32Double(0x7F0A0B0C, 0.5);
      Assert.Equal((10, 11, 12, 0.5f), (parsed.R, parsed.G, parsed.B, parsed.A));
      // Called on a null colour, ParseInt32 must give null instead of throwing.
      Assert.Null(((IColor)null).ParseInt32(5));
    }

    [Fact]
    public void ReadersAndWriters_ForEveryDataSource()
    {
      Assert.IsType<CpiXmlModelReader>(ModelFactory.CreateModelReader(DataSourceType.CpiXmlFile));
      Assert.IsType<CpiXmlModelWriter>(ModelFactory.CreateModelWriter(DataSourceType.CpiXmlFile));
      Assert.IsType<CALBETO.Visual.Services.CpiModel.Client.Logic.CpiReaderWriter.ClientModelReader>(ModelFactory.CreateModelReader(DataSourceType.AppServerClient));
      Assert.IsType<CALBETO.Visual.Services.CpiModel.Client.Logic.CpiReaderWriter.ClientModelWriter>(ModelFactory.CreateModelWriter(DataSourceType.AppServerClient));
      Assert.IsType<CALBETO.Visual.Services.CpiModel.BusinessComponents.CpiReaderWriter.ServerModelReader>(ModelFactory.CreateModelReader(DataSourceType.AppServerServer));
      Assert.IsType<CALBETO.Visual.Services.CpiModel.BusinessComponents.CpiReaderWriter.ServerModelWriter>(ModelFactory.CreateModelWriter(DataSourceType.AppServerServer));
    }

    [Fact]
    public void CreateClazzFromTypeFromAssembly_LoadsByNameOrThrows()
    {
      const string assembly = "CALBETO.Visual.Services.CpiModel.Shared";
      // Loading needs the assembly's simple name and the full type name. An unknown type gives
      // TypeLoadException, and an unknown assembly gives FileNotFoundException.
      Assert.IsType<CpiXmlModelReader>(ModelFactory.CreateClazzFromTypeFromAssembly<IModelReader>(assembly, assembly + ".CpiXmlModelReader"));
      Assert.Throws<TypeLoadException>(() => ModelFactory.CreateClazzFromTypeFromAssembly<IModelReader>(assembly, assembly + ".Nothing"));
      Assert.Throws<FileNotFoundException>(() => ModelFactory.CreateClazzFromTypeFromAssembly<IModelReader>("No.Such.Assembly", "X"));
    }

    [Fact]
    public void ModelTree_HoldsNodesPartsAndCounts()
    {
      var root = new CpiModelNode();
      var child = new CpiModelNode();
      root.AddChild(child);
      // AddChild must set the child's Parent to the node it was added to.
      Assert.Same(root, Assert.Single(root.Children).Parent);

      var factory = new CALBETO.Visual.Components.Model.CPI.CpiModelFactory();
      var part = new CpiModelPart();
      root.AddModelPart(part);
      Assert.True(root.HasModelParts);

      var container = factory.CreateContainerInstance("c1", "floor");
      var inner = factory.CreateContainerInstance("c2", "room");
      container.AddContainer(inner);
      inner.AddObject3D(factory.CreateObject3DInstance("o1", "wall", "m"));
      inner.AddObject2D(factory.CreateObject2DInstance("o2", "plan", "m"));
      inner.AddGenericObject(factory.CreateGenericObjectInstance("g1", "tag"));
      // The counts include nested content. Floor and room make ContainerCount 2, and the wall
      // inside the room plus the slab added directly make Object3DCount 2.
      part.AddRootGeometryObject(container);
      part.AddGeometryObject(factory.CreateObject3DInstance("o3", "slab", "m"));
      Assert.True(part.AddCpiProperty(factory.CreatePropertyInstance()));
      // A null property is refused with false and not counted, so PropertyCount stays at 1.
      Assert.False(part.AddCpiProperty(null));
      part.AddMaterial(factory.CreateMaterialInstance("12", "steel"));

      part.EvaluateObjectCount();
      Assert.Equal((1, 2, 2, 1, 1), (part.Object2DCount, part.Object3DCount, part.ContainerCount, part.GenericObjectCount, part.PropertyCount));
      // The material was created with the id string "12" and is found by the integer 12. An
      // unknown number gives null.
      Assert.Equal("steel", part.FindMaterial(12).Name);
      Assert.Null(part.FindMaterial(13));
      // EvaluateObjectCount is called again before PropertyCount is read after the property list
      // is cleared.
      part.ClearPropertyListProperties();
      part.EvaluateObjectCount();
      Assert.Equal(0, part.PropertyCount);

      root.RemoveModelPart(part);
      Assert.Empty(root.ModelParts);
      Assert.False(root.HasModelParts);
    }

    [Fact]
    public void ReInitializeAndReset_LeaveReaderAndWriterEmpty()
    {
      var reader = (ModelReaderDefault)ModelFactory.CreateModelReader(DataSourceType.CpiXmlFile);
      reader.CpiModel = new CpiModel();
      reader.CpiXmlFileName = "a.cpixml";
      reader.ProjectPath = "p";
      // The excluded id lets the test check that ReInitialize also clears the filter.
      reader.Filter.AddExcludedId("x", typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));
      var objects = reader.CpiModel.Objects;
      // Names become empty strings, not null, and the model gets a new Objects instance rather
      // than keeping the old one.
      reader.ReInitialize();
      Assert.Equal((string.Empty, string.Empty), (reader.CpiXmlFileName, reader.ProjectPath));
      Assert.NotSame(objects, reader.CpiModel.Objects);
      Assert.False(reader.Filter.IsIdExcludedFromSection("x", typeof(ICpiObjectSection), typeof(ICpiObjectDataSection)));

      var writer = (ModelWriterDefault)ModelFactory.CreateModelWriter(DataSourceType.CpiXmlFile);
      writer.CpiModel = new CpiModel();
      writer.DoIDMapping = false;
      writer.CpiXmlFileName = "b.cpixml";
      objects = writer.CpiModel.Objects;
      // Reset turns DoIDMapping back on, sets the file name to an empty string and replaces the
      // model's Objects.
      writer.Reset();
      Assert.True(writer.DoIDMapping);
      Assert.Equal(string.Empty, writer.CpiXmlFileName);
      Assert.NotSame(objects, writer.CpiModel.Objects);
    }
  }
}
