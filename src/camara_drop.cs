/*
 * Component with no behaviour: its one method, Main, has an empty body.
 */
using System;
using UnityEngine;

[Serializable]
public class camara_drop : MonoBehaviour
{
	public virtual void Main ()
	{
	}
}
