using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays pooled bullets out in shapes around a point.
/// </summary>
public static class BulletPatternsGenerator
{
    /// <summary>
    /// Spreads bulletsCount bullets evenly along the outline of a regular polygon with the given
    /// number of sides, whose corners lie radius units from center, starting at a corner: 3 bullets
    /// on a triangle sit on its corners, 6 add the middles of its sides. The first corner points
    /// along world forward turned rotation degrees around Y. The bullets keep the height of center.
    /// Fewer bullets come back when the pool runs out.
    /// </summary>
    public static List<GameObject> GenerateRegularPolygonBulletsPattern(Vector3 center, float radius, int sides, int bulletsCount, float rotation, PoolIds bulletId)
    {
        List<GameObject> bullets = new List<GameObject>();
        float sideAngle = 360f / sides;

        for (int i = 0; i < bulletsCount; i++)
        {
            // Position along the outline, counted in sides: 1.5 is the middle of the second side.
            float outline = (float)i * sides / bulletsCount;
            int side = Mathf.FloorToInt(outline);
            Vector3 corner = center + Quaternion.Euler(0f, rotation + side * sideAngle, 0f) * Vector3.forward * radius;
            Vector3 nextCorner = center + Quaternion.Euler(0f, rotation + (side + 1) * sideAngle, 0f) * Vector3.forward * radius;

            GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(bulletId);
            if (bullet == null)
            {
                continue;
            }
            bullet.transform.position = Vector3.Lerp(corner, nextCorner, outline - side);
            bullets.Add(bullet);
        }

        return bullets;
    }
}
