/*
 * Empty component with no fields and no behaviour of its own.
 */
using System;
using UnityEngine;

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
