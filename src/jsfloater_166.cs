/*
 * Pushes the rigidbody up against gravity while its buoyancy point sits less than floatHeight
 * above waterLevel, damped by vertical speed.
 */
using System;
using UnityEngine;

[Serializable]
public class jsfloater_166 : MonoBehaviour
{
	public float waterLevel;

	public float floatHeight;

	public Vector3 buoyancyCentreOffset;

	public float bounceDamp;

	public jsfloater_166()
	{
	}

	public virtual void FixedUpdate()
	{
		Vector3 position = base.transform.position + base.transform.TransformDirection(this.buoyancyCentreOffset);
		// With waterLevel 0 and floatHeight 2, a point at y = 1 gives waterLine 0.5, while y = 2
		// or higher gives 0 or less and no force.
		float waterLine = 1f - (position.y - this.waterLevel) / this.floatHeight;
		if (!(waterLine <= 0f))
		{
			Vector3 force = -Physics.gravity * (waterLine - base.rigidbody.velocity.y * this.bounceDamp);
			base.rigidbody.AddForceAtPosition(force, position);
		}
	}

	public virtual void Main()
	{
	}
}
