// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.Model
{
  public class EpsValue : PersistentObject, IEpsValue
  {
    public string Unit { get; set; }
    public double Value { get; set; }
  }

  public class Note : PersistentObject, INote
  {
    public NoteType Type { get; set; }
    public string Text { get; set; }
    public DateTime? Created { get; set; }
    public string Author { get; set; }
  }

  public class Pixmap : PersistentObject, IPixmap
  {
    public string Type { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
  }

  public class Unit : PersistentObject, IUnit
  {
    public Unit(IInitializer init)
    {
      Name = init.Name;
    }

    public string BaseUnit { get; set; }
    public double? ConvFactor { get; set; }
    public string Description { get; set; }
    public string Dim { get; set; }
    public string LinearBaseUnit { get; set; }
    public string Name { get; set; }
    public int Digits { get; set; }
    public ERoundMode RoundMode { get; set; }
    public EDigitsMode DigitsMode { get; set; }
  }
}

namespace CALBETO.Visual.Components.Model.WorkingSpaces
{
  public class WorkingSpace
  {
    public string WorkingSpaceObjectID { get; set; }
    public string ParentID { get; set; }
    public string Type { get; set; }
    public double Right { get; set; }
    public double Left { get; set; }
    public double Back { get; set; }
    public double Front { get; set; }
    public double Top { get; set; }
    public double Bottom { get; set; }
    public double RotationX { get; set; }
    public double RotationY { get; set; }
    public double RotationZ { get; set; }
  }
}
