using System.Collections.Generic;
using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A smooth curve through the added points (Catmull-Rom), walked from the first point to the last
  /// and held there. A step of 1000 walks the whole curve, so callers that step by 10000·deltaTime
  /// play it in a tenth of a second.
  /// </summary>
  public class GenericSplineFunction
  {
    const float STEPS_PER_CURVE = 1000.0f;

    List<Vector3> points = new List<Vector3>();
    float position = 0.0f;

    /// <summary>
    /// True once the walk has reached the last point.
    /// </summary>
    public bool EndState
    {
      get { return position >= 1.0f; }
    }

    /// <summary>
    /// Adds a point to the end of the curve. `last` names the closing point; the curve runs through
    /// the points in the order given either way.
    /// </summary>
    public void AddPoint(Vector3 point, bool last)
    {
      points.Add(point);
    }

    public void ForceEnd()
    {
      position = 1.0f;
    }

    public void Restart()
    {
      position = 0.0f;
    }

    public void UpdateUntilEnd(float step)
    {
      position = Mathf.Min(1.0f, position + step / STEPS_PER_CURVE);
    }

    public Vector3 GetActualPoint()
    {
      if (points.Count == 0)
        return Vector3.zero;
      if (points.Count == 1)
        return points[0];
      float segmentPosition = position * (points.Count - 1);
      int i = Mathf.Min((int)segmentPosition, points.Count - 2);
      float t = segmentPosition - i;
      Vector3 p0 = points[Mathf.Max(i - 1, 0)];
      Vector3 p1 = points[i];
      Vector3 p2 = points[i + 1];
      Vector3 p3 = points[Mathf.Min(i + 2, points.Count - 1)];
      return 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t * t
        + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t * t * t);
    }
  }
}
