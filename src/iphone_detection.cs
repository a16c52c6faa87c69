using System;
using UnityEngine;

/// <summary>
/// Only the empty Main is shown; nothing in this class acts yet.
/// </summary>
[Serializable]
public class iphone_detection : MonoBehaviour
{
	public iphone_detection()
	{
	}

	public virtual void Main()
	{
	}
}
