/*
 * Buoyancy that finds the water surface per point. Each physics step casts a ray down from
 * raycastHeightOffset above every point in bPoints, takes the hit height as waterLevel, and pushes
 * up at that point in proportion to its depth. The force is split across the points and damped by
 * vertical velocity, but unlike the multipoint version it is not scaled by mass.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class floater_raycast : MonoBehaviour
{
    public float waterLevel;

    public float floatHeight;

    public float bounceDamp;

    public float raycastHeightOffset;

    public Transform[] bPoints;

    public floater_raycast()
    {
        floatHeight = 1f;
        bounceDamp = 0.05f;
        raycastHeightOffset = 10;
    }

    public virtual void Start()
    {
        if (bPoints[0] == null) bPoints[0] = transform;
    }

    public virtual void FixedUpdate()
    {
        for (var i = 0; i < bPoints.Length; i++) {
            var pos = bPoints[i].transform.position;
            var raycastPos = pos + new Vector3(0, raycastHeightOffset, 0);
            RaycastHit hitInfo;
            // Bitmask that limits the ray to the layers it selects.
            var layerMask = 16;
            // When the ray hits nothing, waterLevel keeps its value from the previous point or
            // step.
            if (Physics.Raycast(raycastPos, -Vector3.up, out hitInfo, float.PositiveInfinity, layerMask)) waterLevel = hitInfo.point.y;
            // With floatHeight 1, two points and a point 0.5 below the surface, waterLine is (1 +
            // 0.5) / 2 = 0.75.
            var waterLine = (1 - (pos.y - waterLevel) / floatHeight) / bPoints.Length;
            if (!(waterLine <= 0)) {
                var down = -Physics.gravity * (waterLine - rigidbody.velocity.y * bounceDamp);
                rigidbody.AddForceAtPosition(down, pos);
            }
        }
    }

    public virtual void Main() {}
}
