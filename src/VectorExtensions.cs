/*
 * Drops a Vector3's z and keeps its x and y as a Vector2.
 */
using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 V2(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }
}
