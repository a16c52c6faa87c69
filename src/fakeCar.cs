/*
 * Pushes its rigidbody along its own local z axis with a constant force of 10 every physics step;
 * its other methods are empty.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class fakeCar : MonoBehaviour
{
    public fakeCar()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
        rigidbody.AddRelativeForce(0, 0, 10);
    }

    public virtual void Main() {}
}
