using System;
using UnityEngine;

/// <summary>
/// Holds the public field cual and has no behaviour of its own.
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
