/*
 * Lets a physics-driven prop be put back in place and spray a particle effect once. Start records
 * the world position and local rotation that restart later writes back. hidra sets roto so the
 * fountain plays only once, and only the non-kinematic branch of restart clears roto again.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class fx_postes : MonoBehaviour
{
	public Transform target_bulbo;

	public Transform target_fx;

	public Transform target_bulbo2;

	public Transform target_fx2;

	public Vector3 posi;

	public Quaternion roti;

	public Transform fuente;

	private bool roto;

	public fx_postes()
	{
	}

	public virtual void Start()
	{
		this.posi = base.transform.position;
		this.roti = base.transform.localRotation;
	}

	public virtual void Awake()
	{
		// Under a root named decoracion, an object whose parent's name contains perrero is moved
		// to sit directly under that root.
		if (base.transform.root.name == "decoracion")
		{
			if (base.transform.parent.name.Contains("perrero"))
			{
				base.transform.parent = base.transform.root;
			}
		}
	}

	public virtual IEnumerator restart()
	{
		if (!base.transform.rigidbody.isKinematic)
		{
			this.roto = false;
			base.rigidbody.velocity = new Vector3(1f, 0f, 0f);
			base.rigidbody.angularVelocity = Vector3.zero;
			base.transform.rigidbody.isKinematic = true;
			// The body stays kinematic for 0.1 seconds before the stored pose is written back and
			// physics is re-enabled.
			yield return new WaitForSeconds(0.1f);
			base.transform.position = this.posi;
			base.transform.localRotation = this.roti;
			base.transform.rigidbody.isKinematic = false;
		}
		base.transform.position = this.posi;
		base.transform.localRotation = this.roti;
		// Outside the decoracion hierarchy the prop ends kinematic, so it stays fixed until other
		// code sets isKinematic to false.
		if (base.transform.root.name != "decoracion")
		{
			base.transform.rigidbody.isKinematic = true;
		}
	}

	public virtual IEnumerator hidra()
	{
		if (!this.roto)
		{
			this.roto = true;
			this.fuente.transform.position = base.transform.position;
			this.fuente.particleSystem.Play();
			yield return new WaitForSeconds(5f);
			this.fuente.particleSystem.Stop();
		}
	}

	public virtual void Main()
	{
	}
}
