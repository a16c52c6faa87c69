using System;
using UnityEngine;

/// <summary>
/// A level of the city: its checkpoints in race order.
/// </summary>
[Serializable]
public class Level_constructor : MonoBehaviour
{
	public Transform[] puntos;

	public virtual void Main()
	{
	}
}
