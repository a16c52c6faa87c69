/*
 * A numbered checkpoint trigger. Start saves the tint, waits half a second, looks up zzMain, the
 * car's body_1 and flecha_sostenedor, and shows itself only if num falls in a window set by
 * principal's currentCheq. OnTriggerEnter handles two entrants: a Robot whose currentWaypoint
 * equals num, which gets lastpunto and the FX_Red flash, and the jugador when currentCheq equals
 * num, which advances currentCheq, calls siguiente, sets punto and lastpunto, and starts FX_Blue.
 * FX_Blue ends by calling fin_fx, which enables the next checkpoints' renderers, then hides this
 * checkpoint and body_1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class chekpoint : MonoBehaviour
{
    private GameObject hand;

    public int num;
    public float alfa;

    public Transform carro;
    public Color col;

    public GameObject flecha_sostenedor;

    public chekpoint()
    {
        alfa = 0.6f;
    }

    public virtual IEnumerator Start()
    {
        // Saved before any flash so FX_Red and FX_Blue can put the original tint back after each
        // blink.
        col = renderer.material.GetColor("_TintColor");
        // Until this wait ends, hand is still null, which is why the player branch of
        // OnTriggerEnter tests hand before using it.
        yield return new WaitForSeconds(0.5f);
        hand = GameObject.Find("zzMain");
        carro = GameObject.Find("PlayerCar").transform.FindChild("body_1");
        flecha_sostenedor = GameObject.Find("flecha_sostenedor");
        // Only checkpoints numbered below currentCheq plus 3 start visible; with currentCheq 4,
        // nums 0 to 6 are shown.
        if (num < ((principal) hand.GetComponent(typeof(principal))).currentCheq + 3) {
            transform.active = true;
            transform.renderer.enabled = true;
        }
    }

    public virtual IEnumerator FX_Red()
    {
        var i = 0;
        // Six blink cycles of two 0.02 s waits each, so the flash lasts at least about a quarter
        // second.
        while (i < 6) {
            yield return new WaitForSeconds(0.02f);
            renderer.material.SetColor("_TintColor", new Color(1, 0.2549f, 0.1875f, 0.5f));
            yield return new WaitForSeconds(0.02f);
            renderer.material.SetColor("_TintColor", col);
            i++;
        }
    }

    public virtual IEnumerator FX_Blue()
    {
        var i = 0;
        while (i < 10) {
            yield return new WaitForSeconds(0.02f);
            renderer.material.SetColor("_TintColor", new Color(0.1875f, 0.2549f, 1, 0.5f));
            yield return new WaitForSeconds(0.02f);
            renderer.material.SetColor("_TintColor", col);
            i++;
        }
        // OnTriggerEnter enables the body_1 renderer as this flash starts, so it stays visible
        // only while the ten blinks run, roughly 0.4 s.
        fin_fx();
        transform.renderer.enabled = false;
        carro.renderer.enabled = false;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // A robot counts only at the checkpoint matching its currentWaypoint, and its lastpunto
        // becomes a point 2 units above this checkpoint.
        if (other.transform.root.tag == "Robot" && ((PlayerCar_Script) other.transform.root.GetComponent(typeof(PlayerCar_Script))).currentWaypoint == num) {
            ((PlayerCar_Script) other.transform.root.GetComponent(typeof(PlayerCar_Script))).lastpunto = transform.position + new Vector3(0, 2f, 0);
            ((PlayerCar_Script) other.transform.root.GetComponent(typeof(PlayerCar_Script))).cruzarobot();
            StartCoroutine_Auto(FX_Red());
        }
        // The player counts only at the checkpoint equal to currentCheq, so checkpoints register
        // strictly in num order.
        if (other.transform.root.tag == "jugador" && hand && ((principal) hand.GetComponent(typeof(principal))).currentCheq == num) {
            if (home.sound_fx) audio.Play();
            ((principal) hand.GetComponent(typeof(principal))).currentCheq = ((principal) hand.GetComponent(typeof(principal))).currentCheq + 1;
            ((principal) hand.GetComponent(typeof(principal))).siguiente();
            transform.GetChild(0).active = false;
            ((PlayerCar_Script) other.transform.root.GetComponent(typeof(PlayerCar_Script))).punto = ((flecha) flecha_sostenedor.GetComponent(typeof(flecha))).tr.position;
            ((PlayerCar_Script) other.transform.root.GetComponent(typeof(PlayerCar_Script))).lastpunto = transform.position + new Vector3(0, 2f, 0);
            StartCoroutine_Auto(FX_Blue());
            carro.renderer.enabled = true;
        }
    }

    public virtual void fin_fx()
    {
        foreach (Transform hijo in transform.root) {
            // currentCheq was already incremented in OnTriggerEnter, so after checkpoint 4 it is 5
            // and only nums 6 and 7 are enabled here; this loop never disables a renderer, and it
            // reads a chekpoint component from every direct child of the root.
            if (((chekpoint) hijo.GetComponent(typeof(chekpoint))).num < ((principal) hand.GetComponent(typeof(principal))).currentCheq + 3 && ((chekpoint) hijo.GetComponent(typeof(chekpoint))).num > ((principal) hand.GetComponent(typeof(principal))).currentCheq) {
                hijo.transform.renderer.enabled = true;
            }
        }
    }

    public virtual void Main() {}
}
