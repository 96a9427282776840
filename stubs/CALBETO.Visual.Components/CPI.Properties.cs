// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
  // Attribute values of one CPIXML element, filled by CpiXmlReaderDefault and handed to its Create* hooks.
  public class Act2QtoProperties
  {
    public string ActID { get; set; }
    public string VtID { get; set; }
    public string Data { get; set; }
  }
  public class ActivitySectionProperties { }
  public class BaseCurrencyProperties
  {
    public string Name { get; set; }
    public string IsoCode { get; set; }
    public string Desc { get; set; }
    public int FracDigits { get; set; }
  }
  public class BsItemProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string RefID { get; set; }
    public string TypeID { get; set; }
  }
  public class BsSectionProperties { }
  public class BsTypeProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
  }
  public class ClashReportProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string ClashRunXmlData { get; set; }
  }
  public class ClashSectionProperties { }
  public class ContactListProperties
  {
    public double? Eps { get; set; }
    public string Unit { get; set; }
    public bool? Sym { get; set; }
  }
  public class ContactProperties
  {
    public string IDLeft { get; set; }
    public string IDRight { get; set; }
  }
  public class ContainerProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public bool? IsComposite { get; set; }
  }
  public class CpiContextProperties
  {
    public string ApplicationName { get; set; }
    public string ApplicationVersion { get; set; }
  }
  public class CpiFitSectionProperties { }
  public class CpiPerformanceFactorSectionProperties
  {
    public string Version { get; set; }
  }
  public class CpiPropertyProperties
  {
    public string Name { get; set; }
    public string Value { get; set; }
    public string DataType { get; set; }
    public string Unit { get; set; }
  }
  public class CpiSim4DSectionProperties { }
  public class CpiUnitSectionProperties
  {
    public string Version { get; set; }
    public string DefaultUnitLength { get; set; }
    public string DefaultUnitTime { get; set; }
    public string DefaultUnitWeight { get; set; }
  }
  public class CpiVisualisationSectionProperties { }
  public class CpiWbsSectionProperties
  {
    public string Version { get; set; }
  }
  public class CPIWbsProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string Data { get; set; }
  }
  public class CurrencyProperties
  {
    public string Name { get; set; }
    public string IsoCode { get; set; }
    public string Desc { get; set; }
    public int FracDigits { get; set; }
    public double Rate { get; set; }
  }
  public class GenericObjectProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
  }
  public class GeometryObjectProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string UoM { get; set; }
    public bool? IsNegative { get; set; }
    public string RefID { get; set; }
    public string MaterialId { get; set; }
  }
  public class GeometryProperties
  {
    public string RefID { get; set; }
    public string GeometryXMLData { get; set; }
  }
  public class HRefProperties
  {
    public string ID { get; set; }
    public double ZValue { get; set; }
    public string Unit { get; set; }
  }
  public class HRefRelProperties
  {
    public string LowerHRef { get; set; }
    public string UpperHRef { get; set; }
    public string ObjID { get; set; }
  }
  public class IntersectionListProperties
  {
    public double? Eps { get; set; }
    public string Unit { get; set; }
    public bool? Sym { get; set; }
  }
  public class IntersectionProperties
  {
    public string IDLeft { get; set; }
    public string IDRight { get; set; }
  }
  public class ItemDataProperties
  {
    public string ItemID { get; set; }
    public string Desc { get; set; }
    public string ItemDataFragment { get; set; }
  }
  public class ItemProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string Desc { get; set; }
    public string Key { get; set; }
    public string MatchKey { get; set; }
  }
  public class LevelDefProperties
  {
    public string xmlData { get; set; }
  }
  public class LoggingSectionProperties
  {
    public string Version { get; set; }
  }
  public class MaterialProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string TextureFileName { get; set; }
    public string Ambient { get; set; }
    public string Diffuse { get; set; }
    public string Specular { get; set; }
    public double? Transparency { get; set; }
    public double? Shininess { get; set; }
  }
  public class MsgGrpProperties
  {
    public string ID { get; set; }
    public string Description { get; set; }
  }
  public class MsgInfoProperties
  {
    public DateTime? TimeStamp { get; set; }
    public string Module { get; set; }
    public string Type { get; set; }
    public string RefLevelID { get; set; }
    public string xmlData { get; set; }
  }
  public class ObjectDataSectionProperties { }
  public class ObjectSectionProperties
  {
    public string Version { get; set; }
  }
  public class PerformanceFactorGroupProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string Desc { get; set; }
  }
  public class PerformanceFactorProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string Unit { get; set; }
    public string Desc { get; set; }
    public string Data { get; set; }
  }
  public class QtoInstanceProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string ItemID { get; set; }
    public string ObjID { get; set; }
    public string PosID { get; set; }
    public string Unit { get; set; }
    public double? Value { get; set; }
  }
  public class RootContainerProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string UoM { get; set; }
    public double[,] mRotation { get; set; }
    public double[] vTranslation { get; set; }
  }
  public class ScheduleProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public string Ref { get; set; }
    public TimeSpan? Duration { get; set; }
    public string Data { get; set; }
  }
  public class SetProperties
  {
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string ContentType { get; set; }
    public string Rule { get; set; }
    public List<string> Ids { get; set; } = new List<string>();
    public List<string> UnusedIds { get; set; } = new List<string>();
  }
  public class TopologySectionProperties { }
  public class UnitProperties
  {
    public string Name { get; set; }
    public string BaseUnit { get; set; }
    public double? ConvFactor { get; set; }
    public string Desc { get; set; }
    public string Dim { get; set; }
    public string LinearBaseUnit { get; set; }
    public int? Digits { get; set; }
    public string RoundMode { get; set; }
    public string DigitsMode { get; set; }
  }
  public class ViewContainerProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
  }
  public class ViewProperties
  {
    public string ID { get; set; }
    public string Name { get; set; }
    public bool Current { get; set; }
    public string Thumbnail { get; set; }
    public string ViewData { get; set; }
  }
  public class VisualisationOptionsProperties
  {
    public string Name { get; set; }
    public string VisualisationData { get; set; }
  }
  public class VisualisationTypeProperties
  {
    public string ID { get; set; }
    public string Type { get; set; }
    public string visStateData { get; set; }
  }
  public class WorkingSpaceProperties
  {
    public string RefId { get; set; }
    public string ParentId { get; set; }
    public string Type { get; set; }
    public string Value { get; set; }
  }
  public class WorkingSpaceSectionProperties { }
}
