using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Has no behaviour beyond its constructor and an empty Main.
/// </summary>
[Serializable]
public class cullo : MonoBehaviour
{
    public cullo()
    {
    }

    public virtual void Main() {}
}
