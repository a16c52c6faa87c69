using System;
using UnityEngine;

/// <summary>
/// Only the public cual field and an empty Main are shown.
/// </summary>
[Serializable]
public class ojos : MonoBehaviour
{
	public int cual;

	public ojos()
	{
	}

	public virtual void Main()
	{
	}
}
