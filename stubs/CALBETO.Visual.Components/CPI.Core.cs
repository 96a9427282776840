// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Core
{
  public interface ICpiModelReader
  {
    string CpiXmlFileName { get; set; }
    string ProjectPath { get; set; }
    string[] ProjectSubFolders { get; set; }
    IEnumerable<string> CpiXmlFileList { get; set; }
    HashSet<string> NewFiles { get; }
    void ReInitialize();
    void Reset();
    int Read();
    int Update();
    int Append();
    void Finish();
  }

  public interface ICpiModelWriter
  {
    void ReInitialize();
    void Reset();
    bool DoIDMapping { get; set; }
    ModelFilter Filter { get; set; }
    string CpiXmlFileName { get; set; }
    int Write();
  }

  public interface ICpiPersistence
  {
    string PKeyStr { get; set; }
    int PKeyInt { get; set; }
    int Version { get; set; }
    bool IsPersistent();
  }

  public interface ICpiPersistenceData
  {
    object Data { get; set; }
  }

  public interface ICpiPostInit
  {
    void PostInit(ICpiModel cpiModel);
  }

  /// Names the extra interfaces that an implementation of the marked model interface must have.
  [AttributeUsage(AttributeTargets.Interface)]
  public class ModelInterfacesAttribute : Attribute
  {
    public bool Persistence { get; set; }
    public bool PersistenceData { get; set; }
    public bool PostInit { get; set; }
  }

  /// Base of the persisted model classes: an object is persistent once it has a key.
  public abstract class PersistentObject : ICpiPersistence
  {
    public string PKeyStr { get; set; }
    public int PKeyInt { get; set; }
    public int Version { get; set; }

    public bool IsPersistent()
    {
      return !string.IsNullOrEmpty(PKeyStr) || PKeyInt != 0;
    }
  }

  /// Base of the model classes with an id and a name, taken from the initializer when there is one.
  public abstract class NamedObject : PersistentObject, ICpiObject
  {
    protected NamedObject() { }

    protected NamedObject(IInitializer init)
    {
      ID = init.Id;
      Name = init.Name;
    }

    public string ID { get; set; }
    public string Name { get; set; }
  }
}
