/*
 * Buoyancy: every physics step pushes the rigidbody upward at each point in bPoints, harder the
 * deeper the point sits below waterLevel plus floatHeight. The force is scaled by mass, split
 * evenly across the points, and damped by vertical velocity.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class floater_multipoint : MonoBehaviour
{
    public float waterLevel;

    public float floatHeight;

    public float bounceDamp;

    public Transform[] bPoints;

    public floater_multipoint()
    {
        floatHeight = 1f;
        bounceDamp = 0.05f;
    }

    public virtual void Start()
    {
        // bPoints needs at least one slot; an empty first slot falls back to this object's
        // transform.
        if (bPoints[0] == null) bPoints[0] = transform;
    }

    public virtual void FixedUpdate()
    {
        for (var i = 0; i < bPoints.Length; i++) {
            var pos = bPoints[i].transform.position;
            // With mass 100, two points and a point exactly at waterLevel, waterLine is 0.05 × 100
            // × 1 / 2 = 2.5; at floatHeight above the water it is 0 and no force is added.
            var waterLine = 0.05f * rigidbody.mass * (1 - (pos.y - waterLevel) / floatHeight) / bPoints.Length;
            if (!(waterLine <= 0)) {
                var down = -Physics.gravity * (waterLine - rigidbody.velocity.y * bounceDamp);
                rigidbody.AddForceAtPosition(down, pos);
            }
        }
    }

    public virtual void Main() {}
}
