// Stand-in for the platformer kit's MMDebug (MoreMountains.Tools): RayCast hands on to Physics2D.Raycast (no gizmo drawing).
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMDebug
    {
        public static RaycastHit2D RayCast(Vector2 rayOriginPoint, Vector2 rayDirection, float rayDistance, LayerMask mask, Color color, bool drawGizmo = false)
        {
            return Physics2D.Raycast(rayOriginPoint, rayDirection, rayDistance, mask);
        }
    }
}
