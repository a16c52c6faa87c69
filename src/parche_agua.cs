/*
 * Retags car colliders while they are inside this trigger and logs entry and exit.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class parche_agua : MonoBehaviour
{
	private GameObject hand_agua;

	public parche_agua()
	{
	}

	public virtual void Start()
	{
		this.hand_agua = GameObject.Find("agua");
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		Debug.Log(RuntimeServices.op_Addition("entrando tunel ", other.tag));
		// Entry changes only col_carro to col_carro2, and exit changes only col_carro2 back, so
		// other tags stay unchanged apart from the entry log.
		if (other.tag == "col_carro")
		{
			other.tag = "col_carro2";
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.tag == "col_carro2")
		{
			other.tag = "col_carro";
			Debug.Log(RuntimeServices.op_Addition("saliendo tunel ", other.tag));
		}
	}

	public virtual void Main()
	{
	}
}
