/*
 * Staggers an on or off effect across the botones objects. enciende and apaga start each button's
 * fx_boton coroutine in array order, 0.05 seconds of real time apart. apaga2 calls every button's
 * apaga2 in the same frame, with no delay.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class fx_menu : MonoBehaviour
{
    public GameObject[] botones;

    public float velocidad;

    public int num;

    private float elcolor;

    private float elcalpha;

    private double lastInterval;

    public fx_menu()
    {
        velocidad = 0.01f;
    }

    public virtual IEnumerator waitasec(float q)
    {
        lastInterval = Time.realtimeSinceStartup;
        // realtimeSinceStartup ignores Time.timeScale, so the stagger still advances when game
        // time is slowed or paused.
        while (Time.realtimeSinceStartup < lastInterval + q)
        {
            yield return null;
        }
    }

    public virtual void nada()
    {
    }

    public virtual IEnumerator enciende()
    {
        for (int i = 0; i < botones.Length; i++)
        {
            // The button's coroutine is not awaited, so effects overlap; with five buttons the
            // last starts about 0.2 s after the first.
            StartCoroutine_Auto(((fx_boton)botones[i].GetComponent(typeof(fx_boton))).enciende());
            yield return StartCoroutine_Auto(waitasec(0.05f));
        }
    }

    public virtual IEnumerator apaga()
    {
        for (int i = 0; i < botones.Length; i++)
        {
            StartCoroutine_Auto(((fx_boton)botones[i].GetComponent(typeof(fx_boton))).apaga());
            yield return StartCoroutine_Auto(waitasec(0.05f));
        }
    }

    public virtual void apaga2()
    {
        for (int i = 0; i < botones.Length; i++)
        {
            ((fx_boton)botones[i].GetComponent(typeof(fx_boton))).apaga2();
        }
    }

    public virtual void Main()
    {
    }
}
