/*
 * The 2D counterpart of LineSegment, working in the XY plane; it adds a direction Angle and a
 * Distance to the unbounded line.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineSegment2D
{
    public Vector2 point1;
    public Vector2 point2;
    public Vector2 vec;

    public LineSegment2D(Vector2 p1, Vector2 p2)
    {
        point1 = p1;
        point2 = p2;
        vec = p2 - p1;
    }

    public Vector2 Normal
    {
        get
        {
            // This is vec turned 90 degrees counterclockwise and normalized; Distance and
            // IsDistanceLessThan use it as the unit normal.
            return new Vector2(-vec.y, vec.x).normalized;
        }
    }

    public float Magnitude
    {
        get
        {
            return vec.magnitude;
        }
    }

    public Vector3 MiddlePoint
    {
        get
        {
            // The Vector2 average is widened to a Vector3 with z set to 0.
            return (point1 + point2) / 2; 
        }
    }

    public float Angle
    {
        get
        {
            // Degrees from +x in the range -180 to 180: vec (0,1) gives 90 and vec (-1,0) gives
            // 180.
            return Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
        }
    }
    /// <summary>
    /// As LineSegment.IsIntersect, in the XY plane: the other segment's z is ignored.
    /// </summary>
    public bool IsIntersect(LineSegment lineSegment)
    {
        Vector2 ls_p = lineSegment.point1;
        Vector2 ls_ab = lineSegment.vec;
        // 2D cross product in XY; zero means parallel or collinear, which counts as no intersection.
        float xMultiplyy = ls_ab.x * vec.y - ls_ab.y * vec.x;
        if (xMultiplyy != 0)
        {
            float t2 = (point1.x * vec.y - point1.y * vec.x - ls_p.x * vec.y + ls_p.y * vec.x) / xMultiplyy;
            float t1 = Mathf.Abs(vec.x) >= Mathf.Abs(vec.y) ? (ls_p.x + t2 * ls_ab.x - point1.x) / vec.x : (ls_p.y + t2 * ls_ab.y - point1.y) / vec.y;
            if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAngleLessThan(LineSegment lineSegment, float minAngle)
    {
        // As in LineSegment: true when the directions in XY are nearly opposite.
        float angle = Vector3.Angle(vec, (Vector2)lineSegment.vec);
        if (180 - angle < minAngle)
        {
            return true;
        }
        return false;
    }

    public bool IsDistanceLessThan(Vector2 point, float distance)
    {
        Vector2 vecP = point2 - point;
        // The Vector2 values are widened to Vector3 with z 0, so this is the plain 2D
        // perpendicular distance to the line; t1 then requires the foot of the perpendicular to
        // lie on the segment.
        if (Mathf.Abs(Vector3.Dot(vecP, Normal)) < distance)
        {
            float t1 = Vector2.Dot(vec, point - point1) / Vector2.Dot(vec, vec);
            if (t1 >= 0 && t1 <= 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This is the distance to the infinite line, not to the segment: for (0,0)-(2,0) and point
    /// (5,3), vecP is (-3,-3) and the normal is (0,1), giving 3 even though the point lies past the
    /// end.
    /// </summary>
    public float Distance(Vector2 point)
    {
        Vector2 vecP = point2 - point;
        return Mathf.Abs(Vector3.Dot(vecP, Normal));
    }
}
