// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.Model.WorkingSpaces;
using CALBETO.Visual.Components.Util;

namespace CALBETO.Visual.Components.CPI.Xml
{
  // Writes a model, or single fragments of it, in the CPIXML layout that CpiXmlReaderDefault and src's parsers read.
  public class CpiXmlWriter
  {
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private readonly Dictionary<string, string> _idMap = new Dictionary<string, string>();
    private ModelFilter _filter = new ModelFilter();

    public delegate void WriteXmlDelegate(object source, XmlTextWriter writer);

    public CpiXmlWriter() { }

    public IProgressMonitor ProgressMonitor { get; set; }
    public bool DoIDMapping { get; set; }

    public ModelFilter Filter
    {
      get { return _filter; }
      set { _filter = value ?? new ModelFilter(); }
    }

    // ---- fragments as string / bytes ----
    public string WriteToString(object source, WriteXmlDelegate writeXmlDelegate)
    {
      StringWriter text = new StringWriter(Inv);
      if (writeXmlDelegate != null)
      {
        XmlTextWriter w = new XmlTextWriter(text) { Formatting = Formatting.Indented };
        writeXmlDelegate(source, w);
        w.Flush();
      }
      return text.ToString();
    }

    public byte[] WriteToByteArray(object source, WriteXmlDelegate writeXmlDelegate)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        if (writeXmlDelegate != null)
        {
          XmlTextWriter w = new XmlTextWriter(stream, new UTF8Encoding(false)) { Formatting = Formatting.Indented };
          writeXmlDelegate(source, w);
          w.Flush();
        }
        return stream.ToArray();
      }
    }

    // ---- helpers ----
    private static string N(double v) { return v.ToString("R", Inv); }
    private static string N(float v) { return v.ToString("R", Inv); }
    private static string Vec(IVertex v) { return v == null ? null : N(v.X) + " " + N(v.Y) + " " + N(v.Z); }
    private static string Date(DateTime? d) { return d == null ? null : XmlConvert.ToString(d.Value, XmlDateTimeSerializationMode.RoundtripKind); }
    private static string Color(IColor c) { return c == null ? null : c.R + " " + c.G + " " + c.B + " " + N(c.A); }

    private static void Attr(XmlTextWriter w, string name, string value)
    {
      if (value != null) w.WriteAttributeString(name, value);
    }
    private static void Attr(XmlTextWriter w, string name, double? value)
    {
      if (value != null) w.WriteAttributeString(name, N(value.Value));
    }
    private static void Attr(XmlTextWriter w, string name, long? value)
    {
      if (value != null) w.WriteAttributeString(name, value.Value.ToString(Inv));
    }
    private static void Attr(XmlTextWriter w, string name, bool value)
    {
      w.WriteAttributeString(name, value ? "true" : "false");
    }

    // The id as written: unchanged, or with DoIDMapping one new id per distinct old id of this write.
    private string Id(string id)
    {
      if (!DoIDMapping || string.IsNullOrEmpty(id)) return id;
      lock (_idMap)
      {
        string mapped;
        if (!_idMap.TryGetValue(id, out mapped)) _idMap[id] = mapped = Guid.NewGuid().ToString("N");
        return mapped;
      }
    }

    private void Start(XmlTextWriter w, string element, string id, string name)
    {
      w.WriteStartElement(element);
      Attr(w, "ID", Id(id));
      Attr(w, "name", name);
    }

    private bool Excluded(string id)
    {
      return _filter.IsIdExcludedFromSection(id, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));
    }

    private static void WriteColor(XmlTextWriter w, string element, IColor c)
    {
      if (c == null) return;
      w.WriteStartElement(element);
      Attr(w, "r", c.R);
      Attr(w, "g", c.G);
      Attr(w, "b", c.B);
      Attr(w, "a", N(c.A));
      w.WriteEndElement();
    }

    private static void WriteDate(XmlTextWriter w, string element, IDateTimeGroup d)
    {
      if (d == null) return;
      w.WriteStartElement(element);
      Attr(w, "date", XmlConvert.ToString(d.Date, XmlDateTimeSerializationMode.Local));
      if (d.Time != null) Attr(w, "time", XmlConvert.ToString(d.Time.Value, XmlDateTimeSerializationMode.Local));
      w.WriteEndElement();
    }

    // ---- public fragment writers ----
    public void WriteBsSets(IEnumerable<ISet> sets, XmlTextWriter w)
    {
      foreach (ISet set in sets)
      {
        ISmartSet smart = set as ISmartSet;
        Start(w, smart != null ? "smartSet" : "objectSet", set.ID, set.Name);
        Attr(w, "contentType", set.ContentType);
        if (smart != null) Attr(w, "rule", smart.Rule);
        IObjectSet objectSet = set as IObjectSet;
        if (objectSet != null)
        {
          foreach (string id in objectSet.ElementIDs)
          {
            w.WriteStartElement("el");
            Attr(w, "ID", Id(id));
            w.WriteEndElement();
          }
        }
        w.WriteEndElement();
      }
    }

    public void WriteCamera(ICamera camera, XmlTextWriter w)
    {
      w.WriteStartElement("camera");
      Attr(w, "viewAngle", camera.ViewAngle);
      Attr(w, "aspectRatio", camera.AspectRatio);
      Attr(w, "eye", Vec(camera.Eye));
      Attr(w, "farPlane", camera.FarPlane);
      Attr(w, "nearPlane", camera.NearPlane);
      Attr(w, "projType", camera.ProjType);
      Attr(w, "up", Vec(camera.Up));
      Attr(w, "lookat", Vec(camera.LookAt));
      w.WriteEndElement();
    }

    public void WriteClashGraphicData(IClash clash, XmlTextWriter w)
    {
      Dictionary<IVertex, int> numbers = new Dictionary<IVertex, int>(ReferenceEqualityComparer.Instance);
      foreach (IVertex v in clash.Vertices)
      {
        if (v == null || numbers.ContainsKey(v)) continue;
        numbers[v] = numbers.Count + 1;
        w.WriteStartElement("p");
        Attr(w, "nr", numbers[v]);
        Attr(w, "x", v.X);
        Attr(w, "y", v.Y);
        Attr(w, "z", v.Z);
        w.WriteEndElement();
      }
      foreach (ILine line in clash.Lines)
      {
        int a, b;
        w.WriteStartElement("l");
        if (line.PointA != null && numbers.TryGetValue(line.PointA, out a)) Attr(w, "p1", a);
        if (line.PointB != null && numbers.TryGetValue(line.PointB, out b)) Attr(w, "p2", b);
        w.WriteEndElement();
      }
    }

    public void WriteClashGroupPixmaps(IEnumerable<IPixmap> pixmaps, XmlTextWriter w)
    {
      foreach (IPixmap pixmap in pixmaps)
      {
        w.WriteStartElement("pixmap");
        Attr(w, "type", pixmap.Type);
        Attr(w, "name", pixmap.Name);
        // The reader keeps the element's inner XML, so it goes back unescaped.
        if (!string.IsNullOrEmpty(pixmap.Value)) w.WriteRaw(pixmap.Value);
        w.WriteEndElement();
      }
    }

    public void WriteClashStack(IClashStack stack, XmlTextWriter w)
    {
      w.WriteStartElement("stack");
      foreach (string id in stack.LeftIDs)
      {
        w.WriteStartElement("L");
        Attr(w, "refID", Id(id));
        w.WriteEndElement();
      }
      foreach (string id in stack.RightIDs)
      {
        w.WriteStartElement("R");
        Attr(w, "refID", Id(id));
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    public void WriteClpPlanes(IEnumerable<IClpPlane> planes, XmlTextWriter w)
    {
      foreach (IClpPlane plane in planes)
      {
        w.WriteStartElement("clpPlane");
        Attr(w, "d", plane.D);
        Attr(w, "n", Vec(plane.N));
        Attr(w, "off", plane.Off);
        w.WriteEndElement();
      }
    }

    public void WriteCrewSize(ICrewSize crewSize, XmlTextWriter w)
    {
      w.WriteStartElement("crewSize");
      Attr(w, "min", crewSize.Min);
      Attr(w, "max", crewSize.Max);
      w.WriteEndElement();
    }

    public void WriteDirectional(IDirectional directional, XmlTextWriter w)
    {
      w.WriteStartElement("directional");
      Attr(w, "dir", Vec(directional.Dir));
      w.WriteEndElement();
    }

    public void WriteEffort(IEffort effort, XmlTextWriter w)
    {
      w.WriteStartElement("effort");
      Attr(w, "min", effort.Min);
      Attr(w, "max", effort.Max);
      Attr(w, "unit", effort.Unit);
      w.WriteEndElement();
    }

    public void WriteEquipment(IEquipment equipment, XmlTextWriter w)
    {
      w.WriteStartElement("equipment");
      Attr(w, "name", equipment.Name);
      Attr(w, "min", equipment.Min);
      Attr(w, "max", equipment.Max);
      Attr(w, "desc", equipment.Description);
      w.WriteEndElement();
    }

    public void WritePositional(IPositional positional, XmlTextWriter w)
    {
      w.WriteStartElement("positional");
      Attr(w, "pos", Vec(positional.Pos));
      w.WriteEndElement();
    }

    public void WriteSpot(ISpot spot, XmlTextWriter w)
    {
      w.WriteStartElement("spot");
      Attr(w, "dir", Vec(spot.Dir));
      Attr(w, "cutoff", spot.Cutoff);
      Attr(w, "pos", Vec(spot.Pos));
      w.WriteEndElement();
    }

    // The <geometry> block of one object, its coordinates converted from obj.Unit into unit.
    // Uses no instance state: src calls it from several threads through one shared writer.
    public void WriteObject3DData(IObject3D obj, XmlTextWriter w, string unit)
    {
      ICpiGeometryData data = (obj as ICpiPersistenceData)?.Data as ICpiGeometryData;
      if (data != null && data.XMLData != null)
      {
        // Geometry held as (compressed) XML is written as it is (it is kept in the object's unit).
        byte[] bytes = data.IsCompressed
          ? global::CALBETO.Visual.Components.CPI.Common.Common.Decompress(data.XMLData, data.XMLDataOriginSize)
          : data.XMLData;
        XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true };
        using (XmlReader r = XmlReader.Create(new StringReader(Encoding.ASCII.GetString(bytes)), settings))
        {
          if (r.MoveToContent() == XmlNodeType.Element) w.WriteNode(r, true);
        }
        return;
      }

      double f = Unit.Scale(Unit.ToUnit(obj.Unit)) / Unit.Scale(Unit.ToUnit(unit));
      Func<double, string> s = x => N(f == 1d ? x : x * f);

      // Distinct vertices (by reference, first seen), numbered from 1.
      Dictionary<IVertex, int> nr = new Dictionary<IVertex, int>(ReferenceEqualityComparer.Instance);
      List<IVertex> order = new List<IVertex>();
      Action<IVertex> add = v =>
      {
        if (v != null && !nr.ContainsKey(v))
        {
          order.Add(v);
          nr[v] = order.Count;
        }
      };
      Action<ITriangle> addT = t => { for (int i = 0; i < 3; i++) add(t[i]); };
      Action<IPolygon> addP = p =>
      {
        foreach (IVertex v in p.Vertices) add(v);
        foreach (ITriangle t in p.Tessellation) addT(t);
      };
      Action<IFace> addF = face =>
      {
        foreach (ITriangle t in face.Triangles) addT(t);
        foreach (IPolygon p in face.Polygons) addP(p);
      };
      foreach (IVertex v in obj.Points) add(v);
      foreach (ITriangle t in obj.Triangles) addT(t);
      foreach (IPolygon p in obj.Polygons) addP(p);
      foreach (IFace face in obj.Faces) addF(face);
      foreach (ISolid solid in obj.Solids) foreach (IFace face in solid.Faces) addF(face);

      w.WriteStartElement("geometry");
      foreach (IVertex v in order)
      {
        w.WriteStartElement("p");
        Attr(w, "nr", nr[v]);
        w.WriteAttributeString("x", s(v.X));
        w.WriteAttributeString("y", s(v.Y));
        w.WriteAttributeString("z", s(v.Z));
        w.WriteEndElement();
      }
      foreach (ITriangle t in obj.Triangles) WriteTriangle(w, t, nr);
      foreach (IPolygon p in obj.Polygons) WritePolygon(w, p, nr);
      foreach (IFace face in obj.Faces) WriteFace(w, face, nr);
      foreach (ISolid solid in obj.Solids)
      {
        w.WriteStartElement("solid");
        foreach (IFace face in solid.Faces) WriteFace(w, face, nr);
        w.WriteEndElement();
      }
      IOOBBxy obbXY = obj.OptOBBxy;
      if (obbXY != null)
      {
        w.WriteStartElement("optOBBxy");
        w.WriteAttributeString("ref", s(obbXY.Origin.X) + " " + s(obbXY.Origin.Y) + " " + s(obbXY.Origin.Z));
        w.WriteAttributeString("vx", s(obbXY.Axis1.X) + " " + s(obbXY.Axis1.Y));
        w.WriteAttributeString("vy", s(obbXY.Axis2.X) + " " + s(obbXY.Axis2.Y));
        w.WriteAttributeString("h", s(obbXY.Height));
        w.WriteEndElement();
      }
      IOOBB obb = obj.OptOBB;
      if (obb != null)
      {
        Func<IVertex, string> xyz = v => s(v.X) + " " + s(v.Y) + " " + s(v.Z);
        w.WriteStartElement("optOBB");
        w.WriteAttributeString("ref", xyz(obb.Origin));
        w.WriteAttributeString("vx", xyz(obb.Axis1));
        w.WriteAttributeString("vy", xyz(obb.Axis2));
        w.WriteAttributeString("vz", xyz(obb.Axis3));
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private static void WriteTriangle(XmlTextWriter w, ITriangle t, Dictionary<IVertex, int> nr)
    {
      w.WriteStartElement("t");
      for (int i = 0; i < 3; i++)
        if (t[i] != null) Attr(w, "p" + (i + 1), nr[t[i]]);
      // u v per vertex in the order the reader pairs them: VerticesToList up to a repeat of its first vertex.
      IDictionary<IVertex, TextureCoordinates> tex = t.TextureCoords;
      if (tex != null && tex.Count > 0)
      {
        List<string> coords = new List<string>();
        IVertex first = null;
        foreach (IVertex v in t.VerticesToList)
        {
          if (ReferenceEquals(v, first)) break;
          if (first == null) first = v;
          TextureCoordinates tc;
          if (v == null || !tex.TryGetValue(v, out tc) || tc == null)
          {
            coords = null;
            break;
          }
          coords.Add(N(tc.U));
          coords.Add(N(tc.V));
        }
        if (coords != null && coords.Count > 0)
        {
          w.WriteStartElement("tex");
          w.WriteAttributeString("coords", string.Join(" ", coords));
          w.WriteEndElement();
        }
      }
      w.WriteEndElement();
    }

    private static void WritePolygon(XmlTextWriter w, IPolygon p, Dictionary<IVertex, int> nr)
    {
      w.WriteStartElement("polygon");
      w.WriteAttributeString("points", string.Join(" ", p.Vertices.Where(v => v != null).Select(v => nr[v].ToString(Inv))));
      if (p.Tessellation.Count > 0)
      {
        w.WriteStartElement("tess");
        foreach (ITriangle t in p.Tessellation) WriteTriangle(w, t, nr);
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private static void WriteFace(XmlTextWriter w, IFace face, Dictionary<IVertex, int> nr)
    {
      w.WriteStartElement("face");
      w.WriteAttributeString("shape", face.Shape.ToString());
      foreach (ITriangle t in face.Triangles) WriteTriangle(w, t, nr);
      foreach (IPolygon p in face.Polygons) WritePolygon(w, p, nr);
      w.WriteEndElement();
    }

    // ---- whole document ----
    public void Write(ICpiObjects objects, XmlTextWriter w)
    {
      lock (_idMap) _idMap.Clear();
      w.Formatting = Formatting.Indented;
      bool document = w.WriteState == WriteState.Start;
      if (document) w.WriteStartDocument();
      w.WriteStartElement("cpixml");
      if (objects.Context != null)
      {
        w.WriteStartElement("context");
        Attr(w, "application", objects.Context.ApplicationName);
        Attr(w, "applicationVersion", objects.Context.ApplicationVersion);
        w.WriteEndElement();
      }
      WriteObjectSections(objects.ObjectSection, w);
      WriteVisualisationSection(objects.VisualisationSection, w);
      WriteBsSection(objects.BsSection, w);
      WriteFitSection(objects.FitSection, w);
      WriteTopologySection(objects.TopologySection, w);
      WriteUnitSection(objects.UnitSection, w);
      WriteClashSection(objects.ClashSection, w);
      WriteLoggingSection(objects.LoggingSection, w);
      WriteWorkingSpaceSection(objects.WorkingSpaceSection, w);
      WriteActivitySection(objects.ActivitySection, w);
      WritePerfFactorSection(objects.PerformanceFactorSection, w);
      WriteSim4DSection(objects.Sim4DSection, w);
      WriteWbsSection(objects.WbsSection, w);
      WriteCurrencySection(objects.CurrencySection, w);
      w.WriteEndElement();
      if (document) w.WriteEndDocument();
      w.Flush();
    }

    private void WriteSetSection(ICpiSection section, XmlTextWriter w)
    {
      if (section.SetSection == null || section.SetSection.Sets.Count == 0) return;
      w.WriteStartElement("setSection");
      WriteBsSets(section.SetSection.Sets, w);
      w.WriteEndElement();
    }

    // objectSection and its objectDataSection (skipped when empty)
    private void WriteObjectSections(ICpiObjectSection section, XmlTextWriter w)
    {
      if (section == null) return;
      List<IProperty> properties = section.PropertySection.Properties.Where(p => !Excluded(p.ObjID)).ToList();
      if (section.RootContainers.Count == 0 && section.MaterialSection.MaterialSet.Count == 0 && properties.Count == 0) return;

      w.WriteStartElement("objectSection");
      Attr(w, "version", section.Version);
      foreach (IMaterial m in section.MaterialSection.MaterialSet.Values)
      {
        Start(w, "material", m.ID, m.Name);
        Attr(w, "texture", m.TextureFilename);
        Attr(w, "ambient", Color(m.Ambient));
        Attr(w, "diffuse", Color(m.Diffuse));
        Attr(w, "specular", Color(m.Specular));
        Attr(w, "transparency", m.Transparency);
        Attr(w, "shininess", m.Shininess);
        w.WriteEndElement();
      }
      List<IGeometryObject> geometryObjects = new List<IGeometryObject>();
      foreach (IRootContainer root in section.RootContainers)
      {
        Start(w, "rootContainer", root.ID, root.Name);
        // A root container's translation is kept in the base unit.
        Attr(w, "uom", global::CALBETO.Visual.Components.Model.CPI.Core.BaseUnitString);
        double[,] rot = root.MatrixRotation;
        if (rot != null)
          Attr(w, "rotation", string.Join(" ", Enumerable.Range(0, 9).Select(i => N(rot[i / 3, i % 3]))));
        if (root.Translation != null) Attr(w, "translation", string.Join(" ", root.Translation.Select(N)));
        foreach (IContainer c in root.Containers) WriteContainer(c, w, geometryObjects);
        w.WriteEndElement();
      }
      foreach (IGrouping<string, IProperty> group in properties.GroupBy(p => p.ObjID))
      {
        w.WriteStartElement("properties");
        Attr(w, "refID", Id(group.Key));
        foreach (IProperty p in group)
        {
          w.WriteStartElement("property");
          if (p.Properties != null)
          {
            Attr(w, "name", p.Properties.Name);
            Attr(w, "value", p.Properties.Value);
            Attr(w, "datatype", p.Properties.DataType);
            Attr(w, "unit", p.Properties.Unit);
          }
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      w.WriteEndElement();

      if (geometryObjects.Count == 0) return;
      w.WriteStartElement("objectDataSection");
      foreach (IGeometryObject g in geometryObjects)
      {
        IObject3D obj = g as IObject3D;
        if (obj == null) continue;
        w.WriteStartElement(g is IObject2D ? "data2D" : "data3D");
        Attr(w, "refID", Id(g.ID));
        WriteObject3DData(obj, w, obj.Unit);
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteContainer(IContainer c, XmlTextWriter w, List<IGeometryObject> geometryObjects)
    {
      Start(w, "container", c.ID, c.Name);
      Attr(w, "composite", c.IsComposite);
      foreach (IObject3D o in c.Objects3D) WriteGeometryObject("object3D", o, w, geometryObjects);
      foreach (IObject2D o in c.Objects2D) WriteGeometryObject("object2D", o, w, geometryObjects);
      foreach (IGenericObject o in c.GenericObjects)
      {
        Start(w, "genericObject", o.ID, o.Name);
        w.WriteEndElement();
      }
      foreach (IContainer child in c.Containers) WriteContainer(child, w, geometryObjects);
      w.WriteEndElement();
    }

    private void WriteGeometryObject(string element, IGeometryObject o, XmlTextWriter w, List<IGeometryObject> geometryObjects)
    {
      if (o == null || Excluded(o.ID)) return;
      Start(w, element, o.ID, o.Name);
      Attr(w, "uom", o.Unit);
      Attr(w, "negative", o.Negative);
      Attr(w, "refID", o.RefID);
      if (o.Material != null) Attr(w, "matID", Id(o.Material.ID));
      w.WriteEndElement();
      geometryObjects.Add(o);
    }

    private void WriteVisualisationSection(ICpiVisualisationSection section, XmlTextWriter w)
    {
      if (section == null) return;
      ICpiObjectSection own = section.ObjectSection;
      bool ownEmpty = own == null || (own.RootContainers.Count == 0 && own.MaterialSection.MaterialSet.Count == 0 && own.PropertySection.Properties.Count == 0);
      if (ownEmpty && section.ViewContainers.Count == 0 && section.VisualisationTypes.Count == 0 && section.VisualisationOptions.Count == 0) return;

      w.WriteStartElement("visualisationSection");
      WriteObjectSections(own, w);
      foreach (IViewContainer vc in section.ViewContainers) WriteViewContainer(vc, w);
      foreach (IVisualisationType visType in section.VisualisationTypes)
      {
        w.WriteStartElement("visType");
        Attr(w, "ID", Id(visType.ID));
        Attr(w, "type", visType.Type);
        foreach (IVisualisationState state in visType.VisualisationStates)
        {
          w.WriteStartElement("visState");
          Attr(w, "matID", Id(state.MatID));
          Attr(w, "visible", state.Visible);
          Attr(w, "state", state.VisState.ToString());
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      foreach (IVisualisationOptions o in section.VisualisationOptions)
      {
        w.WriteStartElement("visOptions");
        Attr(w, "name", o.Name);
        if (o.WindowColor != null)
        {
          // always with an end tag: src reads the window colours up to the first end element
          w.WriteStartElement("windowColor");
          WriteColor(w, "rgbTop", o.WindowColor.RgbTop);
          WriteColor(w, "rgbBottom", o.WindowColor.RgbBottom);
          w.WriteFullEndElement();
        }
        WriteValue(w, "transparency", "value", o.Transparency.ToString());
        WriteValue(w, "renderMode", "renderMode", o.RenderMode.ToString());
        WriteValue(w, "bloom", "value", o.Bloom ? "true" : "false");
        WriteValue(w, "showAxis", "value", o.ShowAxis ? "true" : "false");
        WriteValue(w, "shadow", "value", o.Shadow ? "true" : "false");
        WriteValue(w, "multiSelection", "multiSelection", o.MultiSelection.ToString());
        WriteValue(w, "performance", "performance", o.Performance.ToString());
        WriteValue(w, "silhouette", "value", o.Silhouette ? "true" : "false");
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private static void WriteValue(XmlTextWriter w, string element, string attribute, string value)
    {
      w.WriteStartElement(element);
      w.WriteAttributeString(attribute, value);
      w.WriteEndElement();
    }

    private void WriteViewContainer(IViewContainer vc, XmlTextWriter w)
    {
      Start(w, "viewContainer", vc.ID, vc.Name);
      // views first: src adds a view to the container opened last
      foreach (IView view in vc.Views)
      {
        Start(w, "view", view.ID, view.Name);
        Attr(w, "current", view.Current);
        Attr(w, "thumbnail", view.Thumbnail);
        foreach (ILight light in view.Lights)
        {
          w.WriteStartElement("light");
          Attr(w, "name", light.Name);
          Attr(w, "nr", light.Nr);
          Attr(w, "off", light.Off);
          if (light.Spot != null) WriteSpot(light.Spot, w);
          if (light.Pos != null) WritePositional(light.Pos, w);
          if (light.Dir != null) WriteDirectional(light.Dir, w);
          WriteColor(w, "diff", light.Diff);
          WriteColor(w, "spec", light.Spec);
          WriteColor(w, "amb", light.Amb);
          w.WriteEndElement();
        }
        if (view.Camera != null) WriteCamera(view.Camera, w);
        WriteClpPlanes(view.Planes, w);
        WriteColor(w, "bgColor", view.BgColor);
        w.WriteEndElement();
      }
      foreach (IViewContainer child in vc.ViewContainers) WriteViewContainer(child, w);
      w.WriteEndElement();
    }

    private void WriteBsSection(ICpiBsSection section, XmlTextWriter w)
    {
      if (section == null || (section.BsTypes.Count == 0 && section.BsItems.Count == 0 && section.SetSection.Sets.Count == 0)) return;
      w.WriteStartElement("bsSection");
      foreach (IBsType type in section.BsTypes) WriteBsType(type, w);
      foreach (IBsItem item in section.BsItems) WriteBsItem(item, w);
      WriteSetSection(section, w);
      w.WriteEndElement();
    }

    private void WriteBsType(IBsType type, XmlTextWriter w)
    {
      Start(w, "bsType", type.ID, type.Name);
      Attr(w, "type", type.Type);
      foreach (IBsType sub in type.SubTypes) WriteBsType(sub, w);
      w.WriteEndElement();
    }

    private void WriteBsItem(IBsItem item, XmlTextWriter w)
    {
      Start(w, "bsItem", item.ID, item.Name);
      Attr(w, "refID", Id(item.ContainerID));
      if (item.Type != null) Attr(w, "typeID", Id(item.Type.ID));
      foreach (IObjectSet set in item.BsSets)
      {
        w.WriteStartElement("bsSet");
        Attr(w, "refID", Id(set.ID));
        w.WriteEndElement();
      }
      foreach (IBsItem child in item.Children) WriteBsItem(child, w);
      w.WriteEndElement();
    }

    private void WriteFitSection(ICpiFitSection section, XmlTextWriter w)
    {
      if (section == null || (section.Item == null && section.Qtos.Count == 0 && section.QtoInstances.Count == 0)) return;
      w.WriteStartElement("fitSection");
      if (section.Item != null) WriteItem(section.Item, w);
      foreach (IItemData data in section.Qtos)
      {
        w.WriteStartElement("itemData");
        Attr(w, "itemID", Id(data.ItemID));
        Attr(w, "desc", data.Desc);
        foreach (IFormula formula in data.FormulaList)
        {
          w.WriteStartElement("formula");
          Attr(w, "qto", formula.Qto);
          Attr(w, "orig", formula.Orig);
          Attr(w, "text", formula.Text);
          Attr(w, "var", formula.Var);
          foreach (IResult result in formula.Results)
          {
            w.WriteStartElement("result");
            Attr(w, "refID", Id(result.ObjID));
            Attr(w, "datatype", result.DataType);
            Attr(w, "value", result.Value);
            Attr(w, "quality", result.Quality);
            if (!string.IsNullOrEmpty(result.Name)) w.WriteString(result.Name);
            w.WriteEndElement();
          }
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      foreach (IQtoInstance q in section.QtoInstances)
      {
        Start(w, "qtoInstance", q.ID, q.Name);
        Attr(w, "itemID", Id(q.ItemID));
        Attr(w, "objID", Id(q.ObjID));
        Attr(w, "posID", Id(q.PosID));
        Attr(w, "unit", q.Unit);
        Attr(w, "value", q.Value);
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteItem(IItem item, XmlTextWriter w)
    {
      Start(w, "item", item.ID, item.Name);
      Attr(w, "desc", item.Desc);
      Attr(w, "key", item.Key);
      Attr(w, "matchKey", item.MatchKey);
      foreach (IItem child in item.Items) WriteItem(child, w);
      w.WriteEndElement();
    }

    private void WriteTopologySection(ICpiTopologySection section, XmlTextWriter w)
    {
      if (section == null || (section.ListOfContactLists.Count == 0 && section.ListOfIntersectionLists.Count == 0
        && section.HRefList.Count == 0 && section.HRefRelList.Count == 0)) return;
      w.WriteStartElement("topologySection");
      foreach (IContactList list in section.ListOfContactLists)
      {
        w.WriteStartElement("contactList");
        Attr(w, "eps", list.Eps);
        Attr(w, "unit", list.Unit);
        Attr(w, "sym", list.Sym);
        foreach (IContact c in list.Contacts) WritePair(w, "contact", c.IDLeft, c.IDRight);
        w.WriteEndElement();
      }
      foreach (IIntersectionList list in section.ListOfIntersectionLists)
      {
        w.WriteStartElement("intersectionList");
        Attr(w, "eps", list.Eps);
        Attr(w, "unit", list.Unit);
        Attr(w, "sym", list.Sym);
        foreach (IIntersection i in list.Intersections) WritePair(w, "intersection", i.IDLeft, i.IDRight);
        w.WriteEndElement();
      }
      foreach (IHRef href in section.HRefList)
      {
        w.WriteStartElement("hRef");
        Attr(w, "ID", Id(href.ID));
        Attr(w, "z", href.Z);
        // z is kept in the base unit
        Attr(w, "unit", global::CALBETO.Visual.Components.Model.CPI.Core.BaseUnitString);
        w.WriteEndElement();
      }
      foreach (IHRefRel rel in section.HRefRelList)
      {
        w.WriteStartElement("hRefRel");
        Attr(w, "lower", Id(rel.HRefL));
        Attr(w, "upper", Id(rel.HRefU));
        Attr(w, "objID", Id(rel.ObjID));
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WritePair(XmlTextWriter w, string element, string left, string right)
    {
      w.WriteStartElement(element);
      Attr(w, "L", Id(left));
      Attr(w, "R", Id(right));
      w.WriteEndElement();
    }

    private void WriteUnitSection(ICpiUnitSection section, XmlTextWriter w)
    {
      if (section == null || (section.Units.Count == 0 && section.Version == null && section.DefaultUnitLength == null
        && section.DefaultUnitTime == null && section.DefaultUnitWeight == null)) return;
      w.WriteStartElement("unitSection");
      Attr(w, "version", section.Version);
      Attr(w, "defaultUnitLength", section.DefaultUnitLength);
      Attr(w, "defaultUnitTime", section.DefaultUnitTime);
      Attr(w, "defaultUnitWeight", section.DefaultUnitWeight);
      foreach (IUnit u in section.Units)
      {
        w.WriteStartElement("unit");
        Attr(w, "name", u.Name);
        Attr(w, "baseUnit", u.BaseUnit);
        Attr(w, "convFactor", u.ConvFactor);
        Attr(w, "desc", u.Description);
        Attr(w, "dim", u.Dim);
        Attr(w, "linearBaseUnit", u.LinearBaseUnit);
        Attr(w, "digits", u.Digits);
        Attr(w, "roundMode", u.RoundMode.ToString());
        Attr(w, "digitsMode", u.DigitsMode.ToString());
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteClashSection(ICpiClashSection section, XmlTextWriter w)
    {
      if (section == null || (section.ClashReports.Count == 0 && section.SetSection.Sets.Count == 0)) return;
      w.WriteStartElement("clashSection");
      foreach (IClashReport report in section.ClashReports)
      {
        Start(w, "report", report.ID, report.Name);
        foreach (IClashRun run in report.Runs)
        {
          // src reads eps, stack and result as the first, second and third child of run
          Start(w, "run", run.ID, run.Name);
          Attr(w, "createdBy", run.CreatedBy);
          Attr(w, "calcDate", Date(run.CalcDate));
          Attr(w, "state", run.CalculationState.ToString());
          w.WriteStartElement("eps");
          Attr(w, "unit", run.EpsValue?.Unit);
          Attr(w, "value", run.EpsValue != null ? run.EpsValue.Value : 0d);
          w.WriteEndElement();
          if (run.Stack != null) WriteClashStack(run.Stack, w);
          else w.WriteElementString("stack", string.Empty);
          w.WriteStartElement("result");
          w.WriteStartElement("clashes");
          foreach (IClash clash in run.Clashes)
          {
            Start(w, "clash", clash.ID, clash.Name);
            Attr(w, "L", Id(clash.IDLeft));
            Attr(w, "R", Id(clash.IDRight));
            Attr(w, "cs", clash.ClashState.ToString());
            Attr(w, "key", clash.Key);
            Attr(w, "detected", Date(clash.Detected));
            WriteClashGraphicData(clash, w);
            w.WriteEndElement();
          }
          w.WriteFullEndElement();
          w.WriteFullEndElement();
          w.WriteEndElement();
        }
        if (report.ClashGroups.Count > 0)
        {
          w.WriteStartElement("groups");
          foreach (IClashGroup group in report.ClashGroups)
          {
            Start(w, "clashGrp", group.ID, group.Name);
            Attr(w, "key", group.Key);
            Attr(w, "rs", group.ReviewState.ToString());
            Attr(w, "prio", group.Priority);
            Attr(w, "refID", Id(group.RefID));
            foreach (INote note in group.Notes)
            {
              w.WriteStartElement("note");
              Attr(w, "type", note.Type.ToString());
              Attr(w, "created", Date(note.Created));
              Attr(w, "author", note.Author);
              if (!string.IsNullOrEmpty(note.Text)) w.WriteString(note.Text);
              w.WriteEndElement();
            }
            WriteClashGroupPixmaps(group.Pixmaps, w);
            w.WriteEndElement();
          }
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      WriteSetSection(section, w);
      w.WriteEndElement();
    }

    private void WriteLoggingSection(ICpiLoggingSection section, XmlTextWriter w)
    {
      if (section == null || ((section.LevelDefinition == null || section.LevelDefinition.LevelSet.Count == 0)
        && section.SetSection.Sets.Count == 0 && section.MsgGroups.Count == 0)) return;
      w.WriteStartElement("loggingSection");
      Attr(w, "version", section.Version);
      if (section.LevelDefinition != null)
      {
        w.WriteStartElement("levelDef");
        foreach (ILevel level in section.LevelDefinition.LevelSet.Values)
        {
          Start(w, "level", level.ID, level.Name);
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      WriteSetSection(section, w);
      foreach (IMsgGrp grp in section.MsgGroups)
      {
        w.WriteStartElement("msgGrp");
        Attr(w, "ID", Id(grp.ID));
        Attr(w, "desc", grp.Description);
        foreach (IMsgInfo info in grp.MsgInfos)
        {
          w.WriteStartElement("msgInfo");
          Attr(w, "timeStamp", Date(info.TimeStamp));
          Attr(w, "module", info.Module);
          Attr(w, "type", info.Type);
          if (info.RefLevel != null) Attr(w, "refLevelID", Id(info.RefLevel.ID));
          foreach (IMsgTxt txt in info.MsgTxts) w.WriteElementString("msgTxt", txt.Content ?? string.Empty);
          foreach (IMsgSet set in info.MsgSets)
          {
            w.WriteStartElement("msgSet");
            if (set.RefSet != null) Attr(w, "refID", Id(set.RefSet.ID));
            w.WriteEndElement();
          }
          w.WriteEndElement();
        }
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteWorkingSpaceSection(ICpiWorkingSpaceSection section, XmlTextWriter w)
    {
      if (section == null || section.WorkingSpaces.Count == 0) return;
      w.WriteStartElement("workingSpaceSection");
      foreach (WorkingSpace ws in section.WorkingSpaces)
      {
        w.WriteStartElement("workingSpace");
        Attr(w, "refID", Id(ws.WorkingSpaceObjectID));
        Attr(w, "parentID", Id(ws.ParentID));
        Attr(w, "type", ws.Type);
        double[] values = { ws.Right, ws.Left, ws.Back, ws.Front, ws.Top, ws.Bottom, ws.RotationX, ws.RotationY, ws.RotationZ };
        Attr(w, "value", string.Join(" ", values.Select(N)));
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteActivitySection(ICpiActivitySection section, XmlTextWriter w)
    {
      if (section == null || section.Timeschedules.Count == 0) return;
      w.WriteStartElement("activitySection");
      foreach (ISchedule schedule in section.Timeschedules)
      {
        Start(w, "schedule", schedule.ID, schedule.Name);
        Attr(w, "ref", schedule.Ref);
        Attr(w, "duration", XmlConvert.ToString(TimeSpan.FromMinutes(schedule.Duration)));
        if (!string.IsNullOrEmpty(schedule.Desc)) w.WriteElementString("desc", schedule.Desc);
        WriteDate(w, "start", schedule.StartDate);
        WriteDate(w, "end", schedule.EndDate);
        foreach (IActivity activity in schedule.Activities) WriteActivity(activity, w);
        w.WriteFullEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteActivity(IActivity activity, XmlTextWriter w)
    {
      Start(w, "activity", activity.ID, activity.Name);
      Attr(w, "wbs", activity.Wbs);
      Attr(w, "duration", XmlConvert.ToString(TimeSpan.FromMinutes(activity.Duration)));
      Attr(w, "refID", Id(activity.RefID));
      Attr(w, "visType", activity.VisType.ToString());
      WriteDate(w, "start", activity.StartDate);
      WriteDate(w, "end", activity.EndDate);
      foreach (IActivity sub in activity.SubActivities) WriteActivity(sub, w);
      w.WriteFullEndElement();
    }

    private void WritePerfFactorSection(ICpiPerformanceFactorSection section, XmlTextWriter w)
    {
      if (section == null || (section.PerfFactorGroups.Count == 0 && section.PerfFactors.Count == 0)) return;
      w.WriteStartElement("perfFactorSection");
      Attr(w, "version", section.Version);
      foreach (IPerformanceFactor factor in section.PerfFactors) WritePerfFactor(factor, w);
      foreach (IPerformanceFactorGroup group in section.PerfFactorGroups) WritePerfFactorGroup(group, w);
      w.WriteEndElement();
    }

    private void WritePerfFactorGroup(IPerformanceFactorGroup group, XmlTextWriter w)
    {
      Start(w, "perfFactorGroup", group.ID, group.Name);
      Attr(w, "desc", group.Description);
      foreach (IPerformanceFactor factor in group.PerfFactors) WritePerfFactor(factor, w);
      foreach (IPerformanceFactorGroup sub in group.PerfFactorGroups) WritePerfFactorGroup(sub, w);
      w.WriteEndElement();
    }

    private void WritePerfFactor(IPerformanceFactor factor, XmlTextWriter w)
    {
      Start(w, "perfFactor", factor.ID, factor.Name);
      Attr(w, "unit", factor.Unit);
      Attr(w, "desc", factor.Description);
      if (factor.Effort != null) WriteEffort(factor.Effort, w);
      if (factor.CrewSize != null) WriteCrewSize(factor.CrewSize, w);
      IEquipment e = factor.Equipment;
      // Equipment is never null; an unset one is left out
      if (e != null && (e.Name != null || e.Min != null || e.Max != null || e.Description != null)) WriteEquipment(e, w);
      w.WriteEndElement();
    }

    private void WriteSim4DSection(ICpiSim4DSection section, XmlTextWriter w)
    {
      if (section == null || section.Act2Qtos.Count == 0) return;
      w.WriteStartElement("sim4DSection");
      foreach (IAct2Qto a in section.Act2Qtos)
      {
        w.WriteStartElement("act2qto");
        Attr(w, "actID", Id(a.ActID));
        Attr(w, "vtID", Id(a.VtID));
        foreach (ISetRef setRef in a.SetRefs)
        {
          w.WriteStartElement("setRef");
          Attr(w, "refID", Id(setRef.RefID));
          w.WriteEndElement();
        }
        w.WriteFullEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteWbsSection(ICpiWbsSection section, XmlTextWriter w)
    {
      if (section == null || section.WbsList.Count == 0) return;
      w.WriteStartElement("wbsSection");
      Attr(w, "version", section.Version);
      foreach (IWbs wbs in section.WbsList)
      {
        Start(w, "wbs", wbs.ID, wbs.Name);
        foreach (ICategory c in wbs.Categories) WriteCategory(c, w);
        w.WriteFullEndElement();
      }
      w.WriteEndElement();
    }

    private void WriteCategory(ICategory category, XmlTextWriter w)
    {
      Start(w, "ctgy", category.ID, category.Name);
      Attr(w, "rNoPart", category.RNoPart);
      foreach (IPosition pos in category.Positions)
      {
        Start(w, "pos", pos.ID, pos.Name);
        Attr(w, "rNoPart", pos.RNoPart);
        Attr(w, "UP", pos.UP);
        Attr(w, "curr", pos.Currency);
        Attr(w, "unit", pos.Unit);
        w.WriteEndElement();
      }
      foreach (ICategory sub in category.Categories) WriteCategory(sub, w);
      w.WriteFullEndElement();
    }

    private void WriteCurrencySection(ICpiCurrencySection section, XmlTextWriter w)
    {
      if (section == null || (section.BaseCurrency == null && section.Currencies.Count == 0)) return;
      w.WriteStartElement("currencySection");
      if (section.BaseCurrency != null)
      {
        IBaseCurrency b = section.BaseCurrency;
        w.WriteStartElement("baseCurrency");
        Attr(w, "name", b.Name);
        Attr(w, "isoCode", b.IsoCode);
        Attr(w, "desc", b.Desc);
        Attr(w, "fracDigits", b.FracDigits);
        w.WriteEndElement();
      }
      foreach (ICurrency c in section.Currencies)
      {
        w.WriteStartElement("currency");
        Attr(w, "name", c.Name);
        Attr(w, "isoCode", c.IsoCode);
        Attr(w, "desc", c.Desc);
        Attr(w, "fracDigits", c.FracDigits);
        Attr(w, "rate", c.Rate);
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }
  }

  public static class Common
  {
    // Creates or overwrites the file: indented UTF-8 CPIXML, GZip-compressed when compress is true.
    public static void WriteToFile(CpiXmlWriter writer, ICpiObjects objects, string fileName, bool compress)
    {
      using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
      using (Stream stream = compress ? new GZipStream(file, CompressionLevel.Optimal, true) : (Stream)file)
      {
        XmlTextWriter w = new XmlTextWriter(stream, new UTF8Encoding(false)) { Formatting = Formatting.Indented };
        writer.Write(objects, w);
        w.Flush();
      }
    }
  }
}
