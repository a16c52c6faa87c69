/*
 * Drives a car along a chain of adonde waypoints. It holds the car altura above the ground found
 * by downward raycasts, tilts it to the slope and lays its shadow on the surface. The apaga flag
 * decides whether FixedUpdate drives: reinicia sets it, aligns the car, waits 2.4 s and clears it.
 * parate stops the car with physics on for 3 to 6 s, then calls reinicia. Collisions and a forward
 * obstacle ray start parate, a close obstacle just after a restart makes the car reverse, and the
 * visibility callbacks pause driving while the car is off screen.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class ai_simple : MonoBehaviour
{
	public AudioClip expSound;
	public AudioClip bocina;
	/// <summary>
	/// Current waypoint. Its target array holds the candidates for the next one, picked at random
	/// once the car is closer than about 7.07 units.
	/// </summary>
	public adonde proximo;
	public Transform rueda1;
	public Transform rueda2;
	public Transform rueda3;
	public Transform rueda4;
	/// <summary>
	/// Forward speed in units per second along transform.forward. retrocede flips its sign, and
	/// parate sets it back to 10 after a reverse.
	/// </summary>
	public int velocidad = 10;
	public Transform sombra;
	/// <summary>
	/// Needs at least five entries. Awake switches all five off by day, 0 and 1 light while the car
	/// is stopped, and 2 and 3 flash with the horn.
	/// </summary>
	public Transform[] luces;
	private RaycastHit rcHit;
	public float altura = 0.9f;
	private float actual_distance;
	/// <summary>
	/// While true, FixedUpdate only keeps the shadow placed and the car does not move.
	/// </summary>
	public bool apaga = true;
	private float nextActionTime;
	private float nextActionTime2;
	private float period = 0.06f;
	private float period2 = 0.5f;
	private Quaternion newRot;
	private Vector3 origen;
	private bool activo = true;
	private bool encontacto;
	private Vector3 dirForward;
	private float alt_rueda;
	/// <summary>
	/// The first reinicia turns the car to face proximo; later ones arm activa_mosca instead.
	/// </summary>
	private bool primera_vez = true;
	/// <summary>
	/// For 5 s after a restart, anything within 2 units ahead makes the car reverse.
	/// </summary>
	private bool activa_mosca;
	public bool DeDia;

	public virtual IEnumerator Start ()
	{
	    // Lowers the local centre of mass to y -1.5, which makes the car harder to tip while its
	    // rigidbody is not kinematic.
	    Vector3 centro = rigidbody.centerOfMass;
	    centro.y = -1.5f;
	    rigidbody.centerOfMass = centro;
	    origen = transform.position;
	    StartCoroutine(reinicia());
	    yield return new WaitForSeconds(1.2f);
	    Sombra();
	    if(home.sound_fx)
	    {
	        audio.Play();
	    }
	}
	
	public virtual void Awake ()
	{
	    if(!home.denoche)
	    {
		luces[0].active = false;
		luces[1].active = false;
		luces[2].active = false;
		luces[3].active = false;
		luces[4].active = false;
	    }
	}
	
	public virtual void aparece ()
	{
	    renderer.enabled = true;
	    sombra.renderer.enabled = true;
	    rueda1.renderer.enabled = true;
	    rueda2.renderer.enabled = true;
	    rueda3.renderer.enabled = true;
	    rueda4.renderer.enabled = true;
	}
	
	public virtual void desaparece ()
	{
	    renderer.enabled = false;
	    sombra.renderer.enabled = false;
	    rueda1.renderer.enabled = false;
	    rueda2.renderer.enabled = false;
	    rueda3.renderer.enabled = false;
	    rueda4.renderer.enabled = false;
	}
	
	/// <summary>
	/// Puts the car back at origen with physics off and runs the launch restart again. Since
	/// primera_vez is already false by then, this also arms activa_mosca.
	/// </summary>
	public virtual void resetea ()
	{
	    apaga = true;
	    rigidbody.isKinematic = true;
	    transform.position = origen;
	    StartCoroutine(reinicia());
	    Sombra();
	}
	
	public virtual IEnumerator apaga_mosca ()
	{
	    yield return new WaitForSeconds(5);
	    activa_mosca = false;
	}
	
	public virtual void retrocede ()
	{
	    // StartCoroutine fails on an inactive GameObject, so there the reverse is skipped and
	    // velocidad keeps its sign.
	    if(transform.gameObject.activeSelf)
	    {
	        StartCoroutine(parate());
	        velocidad = -velocidad;
	    }
	}
	
	public virtual IEnumerator reinicia ()
	{
	    apaga = true;
	    rigidbody.isKinematic = true;
	    // An unlimited downward ray on layer mask 2048 seeds actual_distance, which gives
	    // FixedUpdate's first height comparison a baseline.
	    if(Physics.Raycast(transform.position, new Vector3(0, -1, 0), out rcHit, float.PositiveInfinity, 2048))
	    {
	        actual_distance = rcHit.distance;
	        // Crossing right with the ground normal gives a forward direction along the slope. It
	        // is zero when the two are parallel, and then LookRotation is skipped.
	        Vector3 dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
	        if(dirForward != Vector3.zero)
	        {
	            transform.rotation = Quaternion.LookRotation(dirForward, new Vector3(0, 1, 0));
	        }
	    }
	    if(primera_vez)
	    {
	        transform.LookAt(proximo.transform.position);
	        primera_vez = false;
	    }
	    else
	    {
	        activa_mosca = true;
	        StartCoroutine(apaga_mosca());
	    }
	    // The shadow is placed after 0.4 s and driving resumes 2 s later, 2.4 s after the call.
	    yield return new WaitForSeconds(0.4f);
	    Sombra();
	    yield return new WaitForSeconds(2);
	    apaga = false;
	    activo = true;
	}
	
	public virtual IEnumerator OnBecameInvisible ()
	{
	    // Only if the car is still unseen 5 s after leaving view does it hand over to physics and
	    // stop driving.
	    yield return new WaitForSeconds(5);
	    Sombra();
	    if(!renderer.isVisible)
	    {
		rigidbody.isKinematic = false;
		apaga = true;
	    }
	}
	
	public virtual void OnBecameVisible ()
	{
	    // Resumes driving at once, even while a parate or reinicia wait is still running.
	    rigidbody.isKinematic = true;
	    apaga = false;
	}
	
	public virtual void FixedUpdate ()
	{
	    float GroundDis = 0;
	    
	    if(apaga)
	    {
	        Sombra();
	        if(Time.time > nextActionTime)
	        {
	            nextActionTime = nextActionTime + period;
	        }
	    }
	    else
	    {
	        if(Time.time > nextActionTime2)
	        {
	            nextActionTime2 = nextActionTime2 + period2;
	            Sombra();
	            // Every 0.5 s, a 15-unit ray on layer mask 17408 looks ahead from 0.4 below the
	            // centre. A hit sounds the horn, flashes the lights and stops the car.
	            if(Physics.Raycast(transform.position - 0.4f * transform.up, transform.TransformDirection(Vector3.forward), 15f, 17408))
	            {
	                StartCoroutine(cambio_de_luces());
	                StartCoroutine(parate());
	            }
	        }
	        if(Time.time > nextActionTime)
	        {
	            nextActionTime = nextActionTime + period;
	            if(activa_mosca && Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), 2))
	            {
	                retrocede();
	            }
	            if(Physics.Raycast(transform.position, new Vector3(0, -1, 0), out rcHit, 10, 2048))
	            {
	                GroundDis = rcHit.distance;
	                // Re-tilts only when the measured ground distance has changed since the last
	                // step.
	                if(actual_distance != GroundDis)
	                {
	                    actual_distance = GroundDis;
	                    Vector3 dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
	                    if(dirForward != Vector3.zero)
	                    {
	                        newRot = Quaternion.LookRotation(dirForward, new Vector3(0, 1, 0));
	                        // The blend factor is velocidad times the step. With velocidad 10 and
	                        // a 0.02 s step, the car turns 20 % of the way toward the slope each
	                        // time.
	                        transform.rotation = Quaternion.Lerp(transform.rotation, newRot, velocidad * Time.deltaTime);
	                    }
	                }
	            }
	            else
	            {
	                // With no ground within 10 units below, the car is sent back to origen.
	                resetea();
	            }
	            // Sets local y so the car sits altura above the hit. For example, y 5 with ground
	            // 1.3 away and altura 0.9 gives 3.7 + 0.9 = 4.6.
	            float nuevaAltura = transform.localPosition.y - GroundDis + altura;
	            Vector3 posicion = transform.localPosition;
	            posicion.y = nuevaAltura;
	            transform.localPosition = posicion;
	            Vector3 distancia = proximo.transform.position - transform.position;
	            // A sqrMagnitude under 50 means closer than about 7.07 units. The next waypoint is
	            // the adonde found under a random entry of proximo.target.
	            if(distancia.sqrMagnitude < 50)
	            {
	                int indice = UnityEngine.Random.Range(0, proximo.target.Length);
	                Transform siguiente = proximo.target[indice];
	                proximo = (adonde)siguiente.gameObject.GetComponentInChildren(typeof(adonde));
	            }
	        }
	        Vector3 haciaProximo = proximo.transform.position - transform.position;
	        newRot = Quaternion.LookRotation(haciaProximo);
	        // Eases only the yaw, 2 % of the angle to the waypoint per fixed step, and keeps the
	        // pitch and roll set from the slope.
	        float giro = Mathf.LerpAngle(transform.eulerAngles.y, newRot.eulerAngles.y, 0.02f);
	        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, giro, transform.eulerAngles.z);
	        rigidbody.MovePosition(rigidbody.position + velocidad * transform.forward * Time.deltaTime);
	        // Each fixed step turns every wheel by four times velocidad degrees, which is 40 at
	        // the default speed.
	        rueda1.Rotate(velocidad * 4, 0, 0);
	        rueda2.Rotate(velocidad * 4, 0, 0);
	        rueda3.Rotate(velocidad * 4, 0, 0);
	        rueda4.Rotate(velocidad * 4, 0, 0);
	    }
	}
	
	/// <summary>
	/// Casts an unlimited downward ray. On a hit, the shadow gets the ground's pitch and roll with
	/// the car's yaw and sits 0.01 above the hit point; on a miss it stays where it was.
	/// </summary>
	public virtual void Sombra ()
	{
	    if(Physics.Raycast(transform.position, new Vector3(0, -1, 0), out rcHit, float.PositiveInfinity, 2048))
	    {
	        dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
	        if(dirForward != Vector3.zero)
	        {
	            newRot = Quaternion.LookRotation(dirForward, rcHit.normal);
	            Vector3 angulos = new Vector3(newRot.eulerAngles.x, transform.eulerAngles.y, newRot.eulerAngles.z);
	            
	            Quaternion rotacion = sombra.rotation;
	            rotacion.eulerAngles = angulos;
	            sombra.rotation = rotacion;
	            sombra.transform.position = rcHit.point + new Vector3(0, 0.01f, 0);
	        }
	        else
	        {
	            // With no usable slope direction, the shadow is moved to a fixed distant point.
	            sombra.transform.position = new Vector3(5550, -5550.15f, -5550);
	        }
	    }
	}
	
	/// <summary>
	/// Sounds the horn and flashes lights 2 and 3 twice for 0.1 s each. Afterwards they stay on
	/// only at night.
	/// </summary>
	public virtual IEnumerator cambio_de_luces ()
	{
	    if(home.sound_fx)
	    {
	        AudioSource.PlayClipAtPoint(bocina, transform.position);
	    }
	    luces[2].active = true;
	    luces[3].active = true;
	    yield return new WaitForSeconds(0.1f);
	    luces[2].active = false;
	    luces[3].active = false;
	    yield return new WaitForSeconds(0.1f);
	    luces[2].active = true;
	    luces[3].active = true;
	    yield return new WaitForSeconds(0.1f);
	    luces[2].active = false;
	    luces[3].active = false;
	    if(home.denoche)
	    {
		luces[2].active = true;
		luces[3].active = true;
	    }
	}
	
	/// <summary>
	/// Gives physics control for one short wait, then makes the rigidbody kinematic again and
	/// re-places the shadow.
	/// </summary>
	public virtual IEnumerator sacude ()
	{
	    rigidbody.isKinematic = false;
	    yield return new WaitForSeconds(0.001f);
	    rigidbody.isKinematic = true;
	    Sombra();
	}
	
	/// <summary>
	/// Marks the car stopped with lights 0 and 1 on and physics on. It then waits 3 to 6 s
	/// (Random.value runs from 0 to 1) before restarting through reinicia.
	/// </summary>
	public virtual IEnumerator parate ()
	{
	    luces[0].active = true;
	    luces[1].active = true;
	    activo = false;
	    rigidbody.isKinematic = false;
	    apaga = true;
	    yield return new WaitForSeconds(UnityEngine.Random.value * 3 + 3);
	    Sombra();
	    if(transform.gameObject.activeSelf)
	    {
	        StartCoroutine(reinicia());
	    }
	    // After a reverse, retrocede runs again 0.4 s later, which starts another parate and flips
	    // the sign back; velocidad is then forced to 10, so -10 ends as 10.
	    if(velocidad < 0)
	    {
	        yield return new WaitForSeconds(0.4f);
	        retrocede();
	        velocidad = 10;
	    }
	    // By day lights 0 and 1 go off again; at night they stay on.
	    if(!home.denoche)
	    {
		luces[0].active = false;
		luces[1].active = false;
	    }
	}
	
	/// <summary>
	/// Pauses driving for 0 to 3 s without turning on physics or the lights.
	/// </summary>
	public virtual IEnumerator parate2 ()
	{
	    print("parate 2");
	    apaga = true;
	    yield return new WaitForSeconds(UnityEngine.Random.value * 3);
	    apaga = false;
	    Sombra();
	}
	
	public virtual void OnCollisionEnter ( Collision collision )
	{
	    encontacto = true;
	    // Each new contact plays the crash and horn clips when sound is on.
	    if(home.sound_fx)
	    {
	        AudioSource.PlayClipAtPoint(expSound, transform.position);
	        AudioSource.PlayClipAtPoint(bocina, transform.position);
	    }
	    // activo is false from parate until reinicia lets the car drive again, so a stopped car
	    // does not start parate again.
	    if(activo)
	    {
	        StartCoroutine(parate());
	    }
	}
	
	public virtual void OnCollisionStay ( Collision collision )
	{
	    encontacto = true;
	}
	
	public virtual void OnCollisionExit ( Collision collision )
	{
	    encontacto = false;
	    Sombra();
	}
	
	public virtual void Main ()
	{
	}
}
