/*
 * Tracks a target, PlayerCar or pos_cam_flecha, and drives the minimap camera from it. Nothing
 * moves until arranca sets comienza; after that Update sets this object 4 units above the target
 * and copies that position and the target's yaw onto the minimap camera. FixedUpdate colors the
 * material by the angle between this object and the target, then aims this object at tr, whose
 * position chekpoint also reads as the next point.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class flecha : MonoBehaviour
{
    public GameObject carro;

    public bool comienza;

    private GameObject minimapCamara;

    public Transform tr;

    private bool cam1;

    public flecha()
    {
        cam1 = true;
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Finds the followed object again for the current camera: PlayerCar, or pos_cam_flecha after foo.
    /// </summary>
    public virtual void arranca()
    {
        // cam1 starts true, so the first arranca follows PlayerCar; after foo has run, arranca
        // finds pos_cam_flecha instead.
        if (cam1) foo2();
        else foo();
        minimapCamara = GameObject.Find("minimapCamera");
        // comienza is set only after minimapCamara is looked up, which is why Update and
        // FixedUpdate do nothing before arranca runs.
        comienza = true;
    }

    public virtual void foo()
    {
        cam1 = false;
        carro = GameObject.Find("pos_cam_flecha");
    }

    public virtual void foo2()
    {
        cam1 = true;
        carro = GameObject.Find("PlayerCar");
    }

    public virtual void Update()
    {
        if (comienza && carro) {
            transform.position = carro.transform.position;
            // A target at height 2 puts this object and the minimap camera at height 6.
            var altura = transform.position.y + 4;
            var posicion = transform.position;
            posicion.y = altura;
            transform.position = posicion;
            minimapCamara.transform.position = transform.position;
            var giro = carro.transform.eulerAngles.y;
            var angulos = minimapCamara.transform.eulerAngles;
            angulos.y = giro;
            minimapCamara.transform.eulerAngles = angulos;
        }
    }

    public virtual void FixedUpdate()
    {
        if (comienza) if (carro) {
            // The angle is measured against the rotation left by the previous LookAt toward tr, so
            // red above 135 degrees means tr lies roughly opposite the target's facing.
            var angulo = Quaternion.Angle(transform.rotation, carro.transform.rotation);
            if (angulo > 135) renderer.material.SetColor("_Color", Color.red);
            else renderer.material.SetColor("_Color", Color.green);
            transform.LookAt(tr);
        }
    }

    public virtual void Main() {}
}
