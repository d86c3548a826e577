/*
 * Evaluates a cubic Bezier curve from the first four entries of points, treated as local
 * coordinates of its own GameObject; public methods map results to world space, and direction
 * normalizes velocity.
 */
using UnityEngine;

public class BezierCurve 
{
    public Vector3[] points;
    public GameObject gameObject;
    public BezierCurve(Vector3[] points )
    {
        gameObject = new GameObject();
        this.points = points;
    }
    public Vector3 GetPoint(float t)
    {
        return gameObject.transform.TransformPoint(GetPoint(points[0], points[1], points[2], points[3], t));
    }
    public Vector3 GetVelocity(float t)
    {
        // Subtracting the transform position removes translation, so the transformed derivative
        // becomes a world-space direction vector rather than a point.
        return gameObject.transform.TransformPoint(GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - gameObject.transform.position;
    }
    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }
    Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float OneMinusT = 1f - t;
        // At t = 0.5 the four weights are 0.125, 0.375, 0.375 and 0.125.
        return
            OneMinusT * OneMinusT * OneMinusT * p0 +
            3f * OneMinusT * OneMinusT * t * p1 +
            3f * OneMinusT * t * t * p2 +
            t * t * t * p3;
    }
    Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float OneMinusT = 1f - t;
        return
            3f * OneMinusT * OneMinusT * (p1 - p0) +
            6f * OneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2);
    }
}
