/*
 * Straight-segment tests between two points. Intersection and angle use the XZ plane, while
 * IsDistanceLessThan uses x and y, because converting a Vector3 to a Vector2 drops z. Normal,
 * Magnitude and MiddlePoint are worked out from the stored points and vec each time they are read.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineSegment
{
    public Vector3 point1;
    public Vector3 point2;
    public Vector3 vec;

    public LineSegment(Vector3 p1, Vector3 p2)
    {
        point1 = p1;
        point2 = p2;
        vec = p2 - p1;
    }

    /// <summary>
    /// Crossing vec with up gives a unit vector perpendicular to the segment in XZ; it is zero for
    /// a vertical or zero-length segment.
    /// </summary>
    public Vector3 Normal
    {
        get
        {
            return Vector3.Cross(vec, Vector3.up).normalized;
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
            return (point1 + point2) * 0.5f;
        }
    }

    public bool IsIntersect(LineSegment lineSegment)
    {
        Vector3 ls_p = lineSegment.point1;
        Vector3 ls_ab = lineSegment.vec;
        // This is the XZ cross product of the two directions, and zero means parallel or
        // collinear, which is reported as no intersection. Example: this (0,0,0)-(2,0,0) and the
        // other (1,0,-1)-(1,0,1) give -4, then t2 = 0.5 and t1 = 0.5, so the result is true.
        float xMultiplyz = ls_ab.x * vec.z - ls_ab.z * vec.x;
        if (xMultiplyz != 0)
        {
            //两线段相交
            float t2 = (point1.x * vec.z - point1.z * vec.x - ls_p.x * vec.z + ls_p.z * vec.x) / xMultiplyz;
            // The parameter along this segment is taken on whichever of x and z it spans more, so a
            // segment along z does not divide by zero.
            float t1 = Mathf.Abs(vec.x) >= Mathf.Abs(vec.z) ? (ls_p.x + t2 * ls_ab.x - point1.x) / vec.x : (ls_p.z + t2 * ls_ab.z - point1.z) / vec.z;
            Debug.Log("t1: " + t1 + " t2:" + t2);
            // The bounds are inclusive, so segments that only touch at an endpoint count as
            // intersecting.
            if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAngleLessThan(LineSegment lineSegment, float minAngle)
    {
        float angle = Vector3.Angle(vec, lineSegment.vec);
        // Vector3.Angle is 0 to 180, so this is true when the directions are nearly opposite: an
        // angle of 170 with minAngle 15 gives 10 < 15.
        if (180 - angle < minAngle)
        {
            return true;
        }
        return false;
    }

    public bool IsDistanceLessThan(Vector3 point, float distance)
    {
        Vector2 p1 = point1;
        Vector2 p2 = point2;
        Vector2 p = point;
        Vector2 vecP = p2 - p;
        Vector2 vecAB = p2 - p1;
        Vector2 Normal = new Vector2(-vecAB.y, vecAB.x).normalized;
        // The distance to the infinite line is checked first, then t1 checks that the foot of the
        // perpendicular falls within the segment.
        if (Mathf.Abs(Vector2.Dot(vecP, Normal)) < distance)
        {
            float t1 = Vector2.Dot(vecAB, p - p1) / Vector2.Dot(vecAB, vecAB);
            if (t1 >= 0 && t1 <= 1)
            {
                return true;
            }
        }
        return false;
    }
}
