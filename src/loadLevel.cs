/*
 * Sets texture quality from the processor count and graphics memory, waits briefly, then loads the
 * level named by qnivel or a day or night scene.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class loadLevel : MonoBehaviour
{
	public string qnivel;

	public loadLevel()
	{
	}

	public virtual IEnumerator Start()
	{
		// A limit of 0 keeps full-size textures, 1 halves them and 2 quarters them; only one core
		// together with under 256 MB of graphics memory gets 2.
		if (SystemInfo.processorCount == 1)
		{
			if (SystemInfo.graphicsMemorySize < 256)
			{
				QualitySettings.masterTextureLimit = 2;
			}
			else
			{
				QualitySettings.masterTextureLimit = 1;
			}
		}
		else if (SystemInfo.graphicsMemorySize < 256)
		{
			QualitySettings.masterTextureLimit = 1;
		}
		else
		{
			QualitySettings.masterTextureLimit = 0;
		}
		yield return new WaitForSeconds(0.1f);
		// mundo is not a scene name here; it picks c1noche9 or c1dia1 from home.denoche.
		if (this.qnivel == "mundo")
		{
			if (home.denoche)
			{
				Application.LoadLevel("c1noche9");
			}
			else
			{
				Application.LoadLevel("c1dia1");
			}
		}
		else
		{
			Application.LoadLevel(this.qnivel);
		}
	}

	public virtual void Main()
	{
	}
}
