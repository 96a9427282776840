// Stand-in for the CALBETO.Visual.Components library, which is not available: only the members this project calls.
using System;

namespace CALBETO.Visual.Components.Util
{
  // Length units; the names are the CPIXML uom strings.
  public enum EUnit { mm, cm, dm, m, km }

  public static class Unit
  {
    // Metres per unit.
    public static double Scale(EUnit unit)
    {
      switch (unit)
      {
        case EUnit.mm: return 0.001;
        case EUnit.cm: return 0.01;
        case EUnit.dm: return 0.1;
        case EUnit.m: return 1.0;
        case EUnit.km: return 1000.0;
        default: throw new ArgumentOutOfRangeException(nameof(unit));
      }
    }

    // A missing unit means metres.
    public static EUnit ToUnit(string unit)
    {
      if (string.IsNullOrEmpty(unit)) return EUnit.m;
      switch (unit.Trim())
      {
        case "mm": return EUnit.mm;
        case "cm": return EUnit.cm;
        case "dm": return EUnit.dm;
        case "m": return EUnit.m;
        case "km": return EUnit.km;
        default: throw new ArgumentException("Unknown unit of length: " + unit, nameof(unit));
      }
    }

    public static string ToString(EUnit unit)
    {
      return unit.ToString();
    }
  }
}

namespace CALBETO.Visual.Components.Util.VMP
{
  // Square n x n matrix.
  public class AMatrix
  {
    private readonly double[,] _values;

    public AMatrix(int n)
    {
      _values = new double[n, n];
    }

    public double this[int r, int c]
    {
      get { return _values[r, c]; }
      set { _values[r, c] = value; }
    }

    public void CopyFrom(double[,] values)
    {
      Array.Copy(values, _values, values.Length);
    }
  }
}

namespace CALBETO.Visual.Components.Util.Geometry3D
{
  using CALBETO.Visual.Components.Util.VMP;

  public class Point
  {
    public Point() { }

    public Point(double x, double y, double z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public double this[int index]
    {
      get
      {
        switch (index)
        {
          case 0: return X;
          case 1: return Y;
          case 2: return Z;
          default: throw new ArgumentOutOfRangeException(nameof(index));
        }
      }
      set
      {
        switch (index)
        {
          case 0: X = value; break;
          case 1: Y = value; break;
          case 2: Z = value; break;
          default: throw new ArgumentOutOfRangeException(nameof(index));
        }
      }
    }

    public void CopyFrom(Point p)
    {
      X = p.X;
      Y = p.Y;
      Z = p.Z;
    }

    // matrix * point (the upper left 3 x 3 block), as a new point.
    public Point TransformPoint(AMatrix m)
    {
      return new Point(
        m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z,
        m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z,
        m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
    }

    public static Point operator +(Point a, Point b)
    {
      return new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    // Converts the coordinates, in place, from the given unit to the base unit.
    public void ConvertToBaseUnit(EUnit from)
    {
      double factor = Unit.Scale(from) / Unit.Scale(global::CALBETO.Visual.Components.Model.CPI.Core.BaseUnit);
      X *= factor;
      Y *= factor;
      Z *= factor;
    }
  }
}
