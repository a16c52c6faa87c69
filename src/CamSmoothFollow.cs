using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The chase camera on "Camara": once arranca is called it moves each frame smoothly toward the
/// view point of the current camera (0: target_pos behind the car, 1: the car itself) and looks
/// ahead of the car.
/// </summary>
[Serializable]
public class CamSmoothFollow : MonoBehaviour
{
	public Transform target;
	public Transform target_pos;
	public GameObject flecha2;
	public int num_camara;
	private bool sigue;

	public virtual void arranca()
	{
		sigue = true;
	}

	public virtual void Update()
	{
		if (sigue && target)
		{
			Vector3 destino = target_pos.position;
			if (num_camara == 1)
			{
				// The view from the car itself, a little above its centre.
				destino = target.position + target.up * 1.2f;
			}
			transform.position = Vector3.Lerp(transform.position, destino, 5 * Time.deltaTime);
			transform.LookAt(target.position + target.forward * 10);
		}
	}

	/// <summary>
	/// Switches between the two cameras at once and re-anchors the arrow: flecha.foo for camera 1,
	/// flecha.foo2 for camera 0.
	/// </summary>
	public virtual IEnumerator cam()
	{
		num_camara = 1 - num_camara;
		if (num_camara == 1)
		{
			((flecha)flecha2.GetComponent(typeof(flecha))).foo();
		}
		else
		{
			((flecha)flecha2.GetComponent(typeof(flecha))).foo2();
		}
		yield return null;
	}

	public virtual void Main()
	{
	}
}
