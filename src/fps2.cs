/*
 * Counts frames and, once more than updateInterval seconds of real time have passed, turns the
 * count into frames per second. The label is rewritten every frame with a fixed first line and the
 * last value.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class fps2 : MonoBehaviour
{
    public float updateInterval;

    private double lastInterval;

    private int frames;

    private float fps;

    public GameObject main;

    public fps2()
    {
        updateInterval = 0.5f;
    }

    public virtual void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    public virtual void Update()
    {
        frames++;
        var timeNow = Time.realtimeSinceStartup;
        if (!(timeNow <= lastInterval + updateInterval)) {
            // 30 frames over 0.5 s gives 60; the count and the interval start then restart.
            fps = (float) (frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
        guiText.text = "Check 2/23" + "\n" + fps.ToString("f2");
    }

    public virtual void Main() {}
}
