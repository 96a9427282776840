// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.Model.Visualisation
{
  public class View : NamedObject, IView
  {
    public View(IInitializer init) : base(init) { }

    public bool Current { get; set; }
    public string Thumbnail { get; set; }
    public ICamera Camera { get; set; }
    public IColor BgColor { get; set; }
    public IList<ILight> Lights { get; } = new List<ILight>();
    public IList<IClpPlane> Planes { get; } = new List<IClpPlane>();
    public void AddLight(ILight light) { Lights.Add(light); }
    public void AddPlane(IClpPlane plane) { Planes.Add(plane); }
  }

  public class ViewContainer : NamedObject, IViewContainer
  {
    public ViewContainer(IInitializer init) : base(init) { }

    public IList<IView> Views { get; } = new List<IView>();
    public IList<IViewContainer> ViewContainers { get; } = new List<IViewContainer>();
    public void AddView(IView view) { Views.Add(view); }
    public void AddViewContainer(IViewContainer viewContainer) { ViewContainers.Add(viewContainer); }
  }

  public class Camera : PersistentObject, ICamera
  {
    public double ViewAngle { get; set; }
    public double AspectRatio { get; set; }
    public IVertex Eye { get; set; }
    public double? FarPlane { get; set; }
    public double NearPlane { get; set; }
    public string ProjType { get; set; }
    public IVertex Up { get; set; }
    public IVertex LookAt { get; set; }
  }

  public class ClpPlane : PersistentObject, IClpPlane
  {
    public double D { get; set; }
    public IVertex N { get; set; }
    public bool Off { get; set; }
  }

  public class Color : PersistentObject, IColor
  {
    public byte R { get; set; }
    public byte G { get; set; }
    public byte B { get; set; }
    // Opaque unless an alpha is given.
    public float A { get; set; } = 1f;
  }

  public class Directional : PersistentObject, IDirectional
  {
    public IVertex Dir { get; set; }
  }

  public class Light : PersistentObject, ILight
  {
    public string Name { get; set; }
    public int Nr { get; set; }
    public bool Off { get; set; }
    public ISpot Spot { get; set; }
    public IPositional Pos { get; set; }
    public IDirectional Dir { get; set; }
    public IColor Diff { get; set; }
    public IColor Spec { get; set; }
    public IColor Amb { get; set; }
  }

  public class Positional : PersistentObject, IPositional
  {
    public IVertex Pos { get; set; }
  }

  public class Spot : PersistentObject, ISpot
  {
    public IVertex Dir { get; set; }
    public double Cutoff { get; set; }
    public IVertex Pos { get; set; }
  }

  public class VisualisationState : PersistentObject, IVisualisationState
  {
    public string MatID { get; set; }
    // Visible unless the file says otherwise.
    public bool Visible { get; set; } = true;
    public VisState VisState { get; set; }
  }

  public class VisualisationType : PersistentObject, IVisualisationType
  {
    public string ID { get; set; }
    public string Type { get; set; }
    public IList<IVisualisationState> VisualisationStates { get; } = new List<IVisualisationState>();
    public void AddVisualisationState(IVisualisationState state) { VisualisationStates.Add(state); }
  }

  public class VisualisationOptions : PersistentObject, IVisualisationOptions
  {
    public string Name { get; set; }
    public IWindowColor WindowColor { get; set; }
    public ETransparency Transparency { get; set; }
    public ERenderMode RenderMode { get; set; }
    public bool Bloom { get; set; }
    public bool ShowAxis { get; set; }
    public bool Shadow { get; set; }
    public EMultiSelection MultiSelection { get; set; }
    public EPerformance Performance { get; set; }
    public bool Silhouette { get; set; }
  }

  public class WindowColor : PersistentObject, IWindowColor
  {
    public IColor RgbTop { get; set; }
    public IColor RgbBottom { get; set; }
  }
}
