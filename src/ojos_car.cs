/*
 * Reacts to trigger contacts on a collider whose grandparent holds the player car scripts.
 * Hydrants start their fountain, fake cars are told to stop, and street props are knocked loose
 * with their lights turned off. Water starts the fall-into-water routine unless bol_tunel was set
 * by a tunnel trigger. Entering and leaving a tunnel turns the tunnel lights found in Start on and
 * off.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ojos_car : MonoBehaviour
{
	public Material mat_postes;

	public Transform luces_tunel;

	private bool bol_tunel;

	public ojos_car()
	{
	}

	public virtual void Start()
	{
		// An object named Luces_tunel_map must exist, because the tunnel handlers use luces_tunel
		// without checking it.
		this.luces_tunel = GameObject.Find("Luces_tunel_map").transform;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.name == "hidrante")
		{
			StartCoroutine(((fx_postes)other.GetComponent(typeof(fx_postes))).hidra());
		}
		if (other.transform.root.tag == "car_fake")
		{
			StartCoroutine(((ai_simple)other.transform.root.GetComponent(typeof(ai_simple))).parate());
		}
		if (other.transform.root.tag == "Padre_postes")
		{
			// A collider with its own Rigidbody is treated as the prop itself; otherwise the prop
			// is taken to be two levels up, and that ancestor's renderer, body and fx_postes are
			// used.
			if (other.transform.rigidbody)
			{
				other.transform.renderer.material = this.mat_postes;
				other.transform.rigidbody.isKinematic = false;
				if (((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_fx)
				{
					((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_fx.active = false;
				}
				if (((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_bulbo)
				{
					((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_bulbo.light.intensity = 0f;
				}
				// target_bulbo2 is dimmed only inside this check, so it is used only when
				// target_fx2 is set.
				if (((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_fx2)
				{
					((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_fx2.active = false;
					((fx_postes)other.transform.GetComponent(typeof(fx_postes))).target_bulbo2.light.intensity = 0f;
				}
			}
			else
			{
				other.transform.parent.parent.renderer.material = this.mat_postes;
				other.transform.parent.parent.rigidbody.isKinematic = false;
				if (((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_fx)
				{
					((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_fx.active = false;
				}
				if (((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_bulbo)
				{
					((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_bulbo.light.intensity = 0f;
				}
				if (((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_fx2)
				{
					((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_fx2.active = false;
					((fx_postes)other.transform.parent.parent.transform.GetComponent(typeof(fx_postes))).target_bulbo2.light.intensity = 0f;
				}
			}
		}
		if (other.transform.tag == "agua")
		{
			// While bol_tunel is true, water contacts do nothing.
			if (!this.bol_tunel)
			{
				StartCoroutine(((PlayerCar_Script)this.transform.parent.parent.GetComponent(typeof(PlayerCar_Script))).cayo_al_agua());
				StartCoroutine(this.apagaHumo());
			}
		}
		if (other.transform.tag == "tunel")
		{
			this.bol_tunel = true;
			this.luces_tunel.active = true;
		}
	}

	public virtual IEnumerator apagaHumo()
	{
		// Runs alongside cayo_al_agua; after 0.7 seconds it stops the slip and fire emitters on
		// collision_car.
		yield return new WaitForSeconds(0.7f);
		((collision_car)this.transform.parent.parent.GetComponent(typeof(collision_car))).SlipPrefab.emit = false;
		((collision_car)this.transform.parent.parent.GetComponent(typeof(collision_car))).fuego.emit = false;
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.transform.tag == "tunel")
		{
			// Leaving a tunnel below y = -37 resets the player, so an exit at y = -40 calls
			// resetea_player before the flags are cleared.
			if (this.transform.position.y < -37f)
			{
				((PlayerCar_Script)this.transform.parent.parent.GetComponent(typeof(PlayerCar_Script))).resetea_player();
			}
			this.bol_tunel = false;
			this.luces_tunel.active = false;
		}
	}

	public virtual void Main()
	{
	}
}
