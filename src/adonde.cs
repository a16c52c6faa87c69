using System;
using UnityEngine;

/// <summary>
/// A traffic waypoint: the waypoints a traffic car may go on to from here.
/// </summary>
[Serializable]
public class adonde : MonoBehaviour
{
	public Transform[] target;

	public virtual void Main()
	{
	}
}
