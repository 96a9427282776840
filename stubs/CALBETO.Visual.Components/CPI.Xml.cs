// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Xml;
using System.Xml.XPath;

namespace CALBETO.Visual.Components.CPI.Xml
{
  // Typed attribute reads: null when the attribute is absent or empty; numbers and dates in the XML (invariant) form.
  public static class XmlAttributeExtensions
  {
    private static readonly char[] _whitespace = new char[] { ' ', '\t', '\r', '\n' };

    public static double? GetAttributeAsDouble(this XmlReader reader, string name)
    {
      return CpiXmlConvert.ToDouble(reader.GetAttribute(name));
    }

    public static int? GetAttributeAsInt32(this XmlReader reader, string name)
    {
      return ToInt32(reader.GetAttribute(name));
    }

    public static bool? GetAttributeAsBoolean(this XmlReader reader, string name)
    {
      return ToBoolean(reader.GetAttribute(name));
    }

    public static byte? GetAttributeAsByte(this XmlReader reader, string name)
    {
      return CpiXmlConvert.ToByte(reader.GetAttribute(name));
    }

    public static float? GetAttributeAsFloat(this XmlReader reader, string name)
    {
      return CpiXmlConvert.ToFloat(reader.GetAttribute(name));
    }

    public static DateTime? GetAttributeAsDateTime(this XmlReader reader, string name)
    {
      return ToDateTime(reader.GetAttribute(name));
    }

    public static double? GetAttributeAsDouble(this XPathNavigator navigator, string name, string namespaceUri)
    {
      return CpiXmlConvert.ToDouble(navigator.GetAttribute(name, namespaceUri));
    }

    public static int? GetAttributeAsInt32(this XPathNavigator navigator, string name, string namespaceUri)
    {
      return ToInt32(navigator.GetAttribute(name, namespaceUri));
    }

    public static bool? GetAttributeAsBoolean(this XPathNavigator navigator, string name, string namespaceUri)
    {
      return ToBoolean(navigator.GetAttribute(name, namespaceUri));
    }

    // "1 2.5 -3" -> { 1, 2.5, -3 }; null when the attribute is absent or holds no number.
    public static double[] GetAttributeAsDoubleArray(this XPathNavigator navigator, string name, string namespaceUri)
    {
      string value = navigator.GetAttribute(name, namespaceUri);
      if (string.IsNullOrWhiteSpace(value)) return null;
      string[] parts = value.Split(_whitespace, StringSplitOptions.RemoveEmptyEntries);
      double[] result = new double[parts.Length];
      for (int i = 0; i < parts.Length; i++)
        result[i] = XmlConvert.ToDouble(parts[i]);
      return result;
    }

    public static DateTime? GetAttributeAsDateTime(this XPathNavigator navigator, string name)
    {
      return ToDateTime(navigator.GetAttribute(name, string.Empty));
    }

    private static int? ToInt32(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      return XmlConvert.ToInt32(value);
    }

    // XML booleans (true/false/1/0); the .NET spelling True/False is accepted as well.
    private static bool? ToBoolean(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      string v = value.Trim();
      if (string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || v == "1") return true;
      if (string.Equals(v, "false", StringComparison.OrdinalIgnoreCase) || v == "0") return false;
      throw new FormatException("'" + value + "' is not a boolean");
    }

    private static DateTime? ToDateTime(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
    }
  }

  // Number conversion of CPIXML strings (invariant culture); null for a null or empty string.
  public static class CpiXmlConvert
  {
    public static double? ToDouble(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      return XmlConvert.ToDouble(value);
    }

    public static byte? ToByte(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      return XmlConvert.ToByte(value);
    }

    public static float? ToFloat(string value)
    {
      if (string.IsNullOrEmpty(value)) return null;
      return XmlConvert.ToSingle(value);
    }
  }
}
