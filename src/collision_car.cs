/*
 * Turns hits on colliders whose names contain "esque" into damage stored in can_coli, dents
 * through deformacion_jose, impact sounds and sparks. OnCollisionEnter adds damage that grows with
 * the squared relative speed, while OnCollisionStay adds a tiny fixed amount each time the
 * touching collider changes; both start apaga_chispas, which cuts EngineTorque by the damage and
 * turns on sparks above 20 and fire above 40. Past 40 it starts secuencia_explosion, which burns
 * the car, blasts nearby rigidbodies, and after a pause restores material, wheels, mesh and
 * torque. The secuencia_activada flag lets only one sequence run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class collision_car : MonoBehaviour
{
    public GameObject chispas;

    public AudioClip expSound;
    public AudioClip expSound2;
    public AudioClip expSound3;
    public AudioClip expSound4;
    public AudioClip expSound5;

    public int cuenta;

    public ParticleEmitter SlipPrefab;

    public ParticleEmitter fuego;
    public ParticleEmitter exp1;
    public ParticleEmitter exp2;
    public GameObject elbody;

    /// <summary>
    /// Accumulated damage; it only grows from collisions and is reset to zero only inside
    /// secuencia_explosion.
    /// </summary>
    public float can_coli;

    public Material mat_quemado;

    /// <summary>
    /// Set for the whole explosion sequence so repeated calls from apaga_chispas return at once
    /// instead of stacking.
    /// </summary>
    private bool secuencia_activada;
    /// <summary>
    /// Engine torque at rest, used as the base that damage is subtracted from and restored at the
    /// end of the explosion; it holds 0 until Start's one second wait ends.
    /// </summary>
    private float ori_torque;

    /// <summary>
    /// Name of the last "esque" collider counted by OnCollisionStay; OnCollisionExit clears it so
    /// the same collider can count again.
    /// </summary>
    private string com_esque;

    public collision_car()
    {
        com_esque = string.Empty;
    }

    public virtual IEnumerator Start()
    {
        // The shared spark object is found by name and then moved to each impact point.
        chispas = GameObject.Find("spark");
        yield return new WaitForSeconds(1);
        SlipPrefab.emit = false;
        fuego.emit = false;
        ori_torque = ((PlayerCar_Script) GetComponent(typeof(PlayerCar_Script))).EngineTorque;
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnDestroy()
    {
        // Reading renderer.material gives the renderer its own material instance, so that instance
        // is destroyed together with this component.
        DestroyImmediate(elbody.renderer.material);
    }

    /// <summary>
    /// Each call first sets EngineTorque to ori_torque minus can_coli, so the engine weakens as
    /// damage builds.
    /// </summary>
    public virtual IEnumerator apaga_chispas(float waitTime)
    {
        ((PlayerCar_Script) GetComponent(typeof(PlayerCar_Script))).EngineTorque = ori_torque - can_coli;
        if (can_coli > 20) { //% de choque para echar chispas
            SlipPrefab.emit = true;
            // Spark emission follows damage with a cap: can_coli 30 gives cmax 15 and emission 7
            // to 15 after integer division, while can_coli 60 gives 30, clamped to 20, so emission
            // is 10 to 20.
            var cmax = (int) (can_coli / 2);
            if (cmax > 20) cmax = 20;
            SlipPrefab.minEmission = cmax / 2;
            SlipPrefab.maxEmission = cmax;
        }
        // Above 40 the torque is forced to 100, overriding the subtraction above.
        if (can_coli > 40) { //% de choque para llamaradas
            ((PlayerCar_Script) GetComponent(typeof(PlayerCar_Script))).EngineTorque = 100; //apago el motor y dejo que el carro se deslize
            fuego.emit = true;
            // Started on every heavy call; the secuencia_activada guard makes the extra starts do
            // nothing.
            StartCoroutine_Auto(secuencia_explosion());
            fuego.minEmission = 1;
            fuego.maxEmission = 1;
        }
        yield return new WaitForSeconds(waitTime);
        // Once waitTime has passed, the spark object is moved back to a fixed world position.
        chispas.transform.position = new Vector3(-128.68f, -23.91366f, -422.6865f);
    }

    public virtual IEnumerator secuencia_explosion()
    {
        if (!secuencia_activada) {
            secuencia_activada = true;
            if (home.sound_fx) elbody.audio.Play();
            fuego.emit = true;
            var n = 2;
            // Fire grows one step every 0.8 s from 2 to 19, 18 steps, about 14.4 s before the
            // explosion.
            while (n < 20) {
                yield return new WaitForSeconds(0.8f);
                fuego.minEmission = n;
                fuego.maxEmission = n;
                n++;
            }
            SlipPrefab.emit = false;
            fuego.emit = false;
            // Kept so the normal material can be restored after the burnt one has been shown for
            // five seconds.
            var oldMaterial = elbody.renderer.material;
            elbody.renderer.material = mat_quemado; //material para el carro muy quemado
            // With the wheel collider object inactive, the car rests on its body while burnt; it
            // is reactivated after the wait.
            transform.Find("WheelColliders").active = false;
            var radius = 30f;
            var power = 900000f;
            var explosionPos = transform.localPosition;
            if (home.sound_fx) AudioSource.PlayClipAtPoint(expSound5, explosionPos);
            elbody.audio.Stop(); //paro sonido del motor
            ((PlayerCar_Script) GetComponent(typeof(PlayerCar_Script))).EngineTorque = 0; //apago el motor
            audio.Stop(); //paro sonido chasis
            // The car's own rigidbody is pushed by the same force used on everything in range.
            rigidbody.AddExplosionForce(power, explosionPos, radius); //empujo carro
            exp1.emit = true;
            exp2.emit = true;
            var colliders = Physics.OverlapSphere(explosionPos, radius);
            //todo lo que esté en el radio de la explosion lo empujo 
            for (var index = 0; index < colliders.Length; index++) {
                // Null entries in the overlap result are skipped.
                if (!colliders[index]) {
                    continue;
                }
                if (colliders[index].rigidbody) {
                    // Kinematic bodies ignore forces, so each one is made dynamic before being
                    // pushed.
                    colliders[index].rigidbody.isKinematic = false;
                    colliders[index].rigidbody.AddExplosionForce(power, explosionPos, radius);
                }
                //empujo los postes junto a los clones de los postes
                if (colliders[index].tag == "post_col") {
                    // Post colliders sit two levels below the object that carries the rigidbody,
                    // so the force goes to that grandparent.
                    colliders[index].transform.parent.parent.rigidbody.isKinematic = false;
                    colliders[index].transform.parent.parent.rigidbody.AddExplosionForce(power, explosionPos, radius);
                }
            }
            // Cleared at once so hits during the following wait start from zero; it is cleared
            // again at the end because those hits still add to it.
            can_coli = 0;
            // Both explosion emitters burst for only 0.1 s.
            yield return new WaitForSeconds(0.1f);
            exp1.emit = false;
            exp2.emit = false;
            yield return new WaitForSeconds(5); //espero 5 seg
            elbody.renderer.material = oldMaterial; //vuelvo a poner el buen material
            transform.Find("WheelColliders").active = true;
            ((deformacion_jose) elbody.GetComponent(typeof(deformacion_jose))).resetea(); //uso la resetea del script del deformacion_jose vertex
            //centro de gravedad
            var vector = rigidbody.centerOfMass;
            // After the reset, the center of mass height is set to -1.5 in the rigidbody's local
            // space.
            vector.y = -1.5f;
            rigidbody.centerOfMass = vector;
            can_coli = 0;
            // Cleared last, so a new sequence can only begin after the full run of roughly 19.5 s.
            secuencia_activada = false;
            ((PlayerCar_Script) GetComponent(typeof(PlayerCar_Script))).EngineTorque = ori_torque; //vuelvo a encender el motor
            if (home.sound_fx) audio.Play(); //vuelvo a activar el motor
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        ContactPoint[] contactos = collision.contacts;
        for (var index = 0; index < contactos.Length; index++)
            if (contactos[index].thisCollider.name.Contains("esque")) {
                // Damage uses squared relative speed: a 20 unit per second hit gives 400 and adds
                // 0.36 to can_coli, while 50 gives 2500 and adds 2.25, so reaching 20 takes many
                // hard hits.
                var dangerDamage = collision.relativeVelocity.sqrMagnitude;
                can_coli += 0.0009f * dangerDamage;
                var impact = contactos[index].point;
                // Sparks and sounds need a squared speed above 10, about 3.16 units per second,
                // but the dent call after this block still runs for every hit.
                if (dangerDamage > 10) {
                    chispas.transform.position = impact;
                    StartCoroutine_Auto(apaga_chispas(0.5f));
                    if (home.sound_fx) {
                        // Sound bands by speed: up to 20 plays expSound, up to 35 expSound2, up to
                        // about 44.7 expSound3, and faster hits play expSound4.
                        if (dangerDamage <= 400) AudioSource.PlayClipAtPoint(expSound, transform.position);
                        if (dangerDamage > 400 && dangerDamage <= 1225) AudioSource.PlayClipAtPoint(expSound2, transform.position);
                        if (dangerDamage > 1225 && dangerDamage <= 2000) AudioSource.PlayClipAtPoint(expSound3, transform.position);
                        if (dangerDamage > 2000) AudioSource.PlayClipAtPoint(expSound4, transform.position);
                    }
                }
                ((deformacion_jose) elbody.GetComponent(typeof(deformacion_jose))).NearestVertexTo(impact, 0.05f); //llamo a modificar valores vertex más cerca donde hay impacto
                // One hit counts once, however many contact points it reports.
                break;
            }
    }

    public virtual void OnCollisionExit(Collision collision)
    {
        com_esque = string.Empty;
    }

    public virtual void OnCollisionStay(Collision collision)
    {
        ContactPoint[] contactos = collision.contacts;
        for (var index = 0; index < contactos.Length; index++)
            if (contactos[index].thisCollider.name.Contains("esque")) {
                // Continued contact on the same collider counts only once, until OnCollisionExit
                // or contact on a different "esque" collider changes com_esque.
                if (com_esque != contactos[index].thisCollider.name) {
                    com_esque = contactos[index].thisCollider.name;
                    var danger = collision.relativeVelocity.sqrMagnitude;
                    if (danger > 10) {
                        if (home.sound_fx) AudioSource.PlayClipAtPoint(expSound2, contactos[index].point);
                        chispas.transform.position = contactos[index].point;
                        // Scraping adds a fixed 0.00009 whatever the speed, with a lighter dent
                        // and a shorter 0.2 s spark than a hit.
                        can_coli += 0.00009f;
                        ((deformacion_jose) elbody.GetComponent(typeof(deformacion_jose))).NearestVertexTo(contactos[index].point, 0.01f);
                        StartCoroutine_Auto(apaga_chispas(0.2f));
                    }
                }
            }
    }

    public virtual void Main() {}
}
