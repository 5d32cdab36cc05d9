/*
 * Models a 2D line in slope-intercept form, y = m·x + n, and also keeps two points that lie on it;
 * a vertical line stores an infinite incline, and n then holds its x position. The operators build
 * on each other: | gives the perpendicular through a point, & intersects two lines, ^ combines the
 * two to project a point onto a line, and % doubles that projection to mirror a point across the
 * line. Comparisons between a point and a line tell which side the point lies on, with a 0.01
 * tolerance. The static AutoRound flag is shared by all instances and, when set, rounds stored
 * points and results to three decimals.
 */
using System;
using UnityEngine;

/**
 * This class represents an 2 dimensional line. It's based on UnityEngine.Vector2
 * and named variables so it's clear what's happening with the class.
 * 
 * I left out most of the special cases in here, i know about 'em if you want to
 * add them yourself. Btw, this class does NOT support flipped axes yet. Vectors
 * with negative values may not be taken care off correctly.
 */
public class Line2D : IFormattable
{
  public const float c_fEpsilon= 0.01f;
  /// <summary>
  /// Inclines smaller in magnitude than this are snapped to exactly 0, which makes the line
  /// horizontal.
  /// </summary>
  private const float c_fMinInc = 0.001f;

  private static bool s_bRound= false;
  /// <summary>
  /// Shared by all lines and read at construction and in most operators, so changing it affects
  /// every later result.
  /// </summary>
  public static bool AutoRound { get { return s_bRound; } set { s_bRound = value; } }

  private Vector2
    m_v2PointA,
    m_v2PointB;

  /// <summary>
  /// Slope and y-intercept of the line; for a vertical line, the incline is positive infinity and
  /// the translation is the line's x.
  /// </summary>
  private float
    m_fIncline,
    m_fTranslation;

  public bool isVertical()
  {
    return float.IsInfinity(m_fIncline);
  }

  public bool isHorizontal()
  {
    // Exact comparison is enough because both constructors snap near-zero inclines to 0.
    return m_fIncline == 0;
  }

  public float Incline { get { return m_fIncline; } }
  public float Translation { get { return m_fTranslation; } }
  public Vector2 PointA { get { return m_v2PointA; } }
  public Vector2 PointB { get { return m_v2PointB; } }

  public override string ToString()
  {
    return ToString(string.Empty);
  }

  /// <summary>
  /// A provider whose GetFormat returns an ICustomFormatter for this type takes over the
  /// formatting; otherwise the text lists the incline, the translation and both points.
  /// </summary>
  public string ToString(string format, IFormatProvider formatProvider)
  {
    if (null != formatProvider)
    {
      ICustomFormatter customFormatter =
        formatProvider.GetFormat(this.GetType()) as ICustomFormatter;
      if (null != customFormatter)
        return customFormatter.Format(format, this, formatProvider);
    }
    return "line - m: " + m_fIncline + " n: " + m_fTranslation + " -> " +
      "pointA: " + m_v2PointA.ToString(format) +
      " pointB: " + m_v2PointB.ToString(format);
  }

  public string ToString(string format)
  {
    return ToString(format, null);
  }

  public string ToString(IFormatProvider formatProvider)
  {
    return ToString(null, formatProvider);
  }

  public Line2D(Vector2 v2PointA, Vector2 v2PointB)
  {
    m_v2PointA = v2PointA;
    m_v2PointB = v2PointB;

    if (AutoRound)
    {
      m_v2PointA = round(m_v2PointA);
      m_v2PointB = round(m_v2PointB);
    }

    // Points whose x values differ by less than 0.01 make a vertical line; this test uses the
    // unrounded inputs.
    if (Mathf.Abs(v2PointA.x - v2PointB.x) < c_fEpsilon)
    {    
      m_fIncline = float.PositiveInfinity;
      m_fTranslation = v2PointB.x;
    }
    else
    {
      Vector2 delta = v2PointB - v2PointA;
      // Example: A (0,1) and B (2,5) give incline 2 and translation 1.
      m_fIncline = delta.y / delta.x;
      m_fTranslation = v2PointA.y - m_v2PointA.x * m_fIncline;

      // A nearly flat line is made horizontal at the height of A.
      if (Mathf.Abs(m_fIncline) < c_fMinInc)
      {
        m_fIncline = 0;
        m_fTranslation = v2PointA.y;
      }
    }
  }
  public Line2D(float m, float n)
  {
    m_fIncline = m;
    m_fTranslation = n;

    if (Mathf.Abs(m_fIncline) < c_fMinInc)
    {
      m_fIncline = 0;
    }

    // Inclines above 1000 in magnitude are treated as vertical, and n is then read as the x
    // position, giving points (n,0) and (n,1); otherwise the points are where the line crosses x =
    // 0 and x = 1.
    if (float.IsInfinity(m) || Mathf.Abs(m) > 1000)
    {
      m_fIncline = float.PositiveInfinity;
      m_v2PointA = new Vector2(n, 0);
      m_v2PointB = new Vector2(n, 1);
    }
    else
    {
      m_v2PointA = new Vector2(0, n);
      m_v2PointB = new Vector2(1, m + n);
    }

    if (AutoRound)
    {
      m_v2PointA = round(m_v2PointA);
      m_v2PointB = round(m_v2PointB);
    }
  }
  /// <summary>
  /// Copies all four fields directly without applying AutoRound again.
  /// </summary>
  public Line2D(Line2D other)
  {
    m_v2PointA = other.m_v2PointA;
    m_v2PointB = other.m_v2PointB;

    m_fIncline = other.m_fIncline;
    m_fTranslation = other.m_fTranslation;
  }
  /// <summary>
  /// Rounds each coordinate to three decimals, so 1.23456 becomes 1.235.
  /// </summary>
  public static Vector2 round(Vector2 v2From)
  {
    int iScale = 1000;

    float fX, fY;
    fX = Mathf.Round(iScale * v2From.x);
    fY = Mathf.Round(iScale * v2From.y);

    fX /= iScale;
    fY /= iScale;

    return new Vector2(fX, fY);
  }

  public static bool VertEqual(Vector2 v2A, Vector2 v2B)
  {
    return (v2A - v2B).magnitude < c_fEpsilon;
  }
  /// <summary>
  /// Two lines compare equal whenever their inclines match, whatever their translations, so any two
  /// parallel lines are equal here.
  /// </summary>
  public static bool operator ==(Line2D lineA, Line2D lineB)
  {
    return lineA.Incline == lineB.Incline;
  }

  public static bool operator !=(Line2D lineA, Line2D lineB)
  {
    return lineA.Incline != lineB.Incline;
  }

  /// <summary>
  /// Returns the intersection and throws when the inclines match, which includes two vertical
  /// lines. Example: y = 2x + 1 and y = -x + 4 give x = 3/3 = 1 and y = 3.
  /// </summary>
  public static Vector2 operator &(Line2D lineA, Line2D lineB)
  {
    if (lineA == lineB)
      throw new Exception("lines are parallel -> no intersection!");

    float x, y;
    if (lineA.isVertical())
    {
      x = lineA.Translation;
      y = (x * lineB.Incline) + (lineB.Translation);
    }
    else if (lineB.isVertical())
    {
      x = lineB.Translation;
      y = (x * lineA.Incline) + (lineA.Translation);
    }
    else
    {
      x = (lineB.Translation - lineA.Translation) / (lineA.Incline - lineB.Incline);
      y = (x * lineA.Incline) + (lineA.Translation);
    }

    if (AutoRound)
      return round(new Vector2(x, y));

    return new Vector2(x, y);
  }

  /// <summary>
  /// Builds the perpendicular through point. A horizontal line gives a vertical line at point.x, a
  /// vertical line gives a horizontal line at point.y, and any other line gives incline -1/m; for
  /// example, incline 2 through (1,1) gives incline -0.5 and translation 1.5.
  /// </summary>
  public static Line2D operator |(Line2D line, Vector2 point)
  {
    float m, n;

    if (line.isHorizontal())
    {
      m = float.PositiveInfinity;
      n = point.x;
    }
    else if (line.isVertical())
    {
      m = 0;
      n = point.y;
    }
    else
    {
      m = -(1f / line.Incline);
      n = point.y - (m * point.x);
    }

    return new Line2D(m, n);
  }

  /// <summary>
  /// Mirrors the point across the line as twice the foot of the perpendicular minus the point, so
  /// reflecting (3,2) across y = 0 gives (3,-2).
  /// </summary>
  public static Vector2 operator %(Line2D line, Vector2 point)
  {
    Vector2 v2 = (line ^ point) * 2 - point;

    if (AutoRound)
      return round(v2);

    return v2;
  }

  /// <summary>
  /// Returns the foot of the perpendicular from point onto the line; the perpendicular from | has a
  /// different incline, so &amp; finds a crossing.
  /// </summary>
  public static Vector2 operator ^(Line2D line, Vector2 point)
  {
    Vector2 v2 = line & (line | point);

    if (AutoRound)
      return round(v2);

    return v2;
  }

  /// <summary>
  /// True when the point lies within 0.01 of its projection onto the line.
  /// </summary>
  public static bool operator ==(Vector2 point, Line2D line)
  {
		if (AutoRound)
			point = round (point);
    return ((line ^ point) - point).magnitude < c_fEpsilon;
  }

  public static bool operator !=(Vector2 point, Line2D line)
  {
    return !(point == line);
  }

  /// <summary>
  /// Side tests: &lt; and &gt; need the point to be more than 0.01 below or above the line (by x,
  /// left or right, for a vertical line), while &lt;= and &gt;= also accept points within 0.01 of
  /// it.
  /// </summary>
  public static bool operator <(Vector2 point, Line2D line)
  {
    if (AutoRound)
      point = round(point);

    if (line.isVertical())
      return point.x + c_fEpsilon < line.Translation;


    return point.y + c_fEpsilon < (point.x * line.Incline) + line.Translation;
  }

  /// <summary>
  /// For example, with the line y = 0, the point (0, 0.005) satisfies &lt;= and &gt;= but neither
  /// &lt; nor &gt;.
  /// </summary>
  public static bool operator <=(Vector2 point, Line2D line)
  {
    if (AutoRound)
      point = round(point);

    if (line.isVertical())
      return point.x - c_fEpsilon < line.Translation;

    return point.y - c_fEpsilon < (point.x * line.Incline) + line.Translation;
  }

  public static bool operator >(Vector2 point, Line2D line)
  {
    if (AutoRound)
      point = round(point);

    if (line.isVertical())
      return point.x - c_fEpsilon > line.Translation;

    return point.y - c_fEpsilon > (point.x * line.Incline) + line.Translation;
  }

  public static bool operator >=(Vector2 point, Line2D line)
  {
    if (AutoRound)
      point = round(point);

    if (line.isVertical())
      return point.x + c_fEpsilon > line.Translation;

    return point.y + c_fEpsilon > (point.x * line.Incline) + line.Translation;
  }
}
