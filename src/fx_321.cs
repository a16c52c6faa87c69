/*
 * Animates a GUIText with a pulse: enciende fades and grows it, then shrinks it and leaves it
 * visible, and apaga does the same but fades it out and hides it. Start hides the text and records
 * its scale, which both animations return to. Each step waits velocidad seconds through waitasec.
 */
using UnityEngine;
using System.Collections;
public class fx_321 : MonoBehaviour {

	public GameObject 	texto;
	public float 		velocidad = 0.01f;
	private float 		elcolor,elcalpha;
	private Vector3 	ori_scale;
	private double 		lastInterval;

	public	IEnumerator  waitasec (float wait){
		// Uses real time, so the wait ignores Time.timeScale and still runs when the game is
		// paused.
		lastInterval = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < lastInterval + wait)
		{
			yield return null;
		}
	}
	public	void Start (){
		texto.active = false;
		ori_scale = texto.transform.localScale;
		Color colorTexto = texto.guiText.color;
		colorTexto.a =0;
		texto.guiText.color = colorTexto;
	}

	public	IEnumerator  enciende (){
		texto.active = true;
		Color colorTexto = texto.guiText.color;
		colorTexto.a =0;
		texto.guiText.color = colorTexto;
		// Ten steps raise alpha from 0 to 0.45 and brightness from 0.5 to 0.95, growing the scale
		// by the alpha.
		for (int i = 0; i < 10; i++) {
			elcalpha = i*0.05f;
			elcolor = elcalpha + 0.5f;
			texto.guiText.color = new Vector4(elcolor, elcolor, elcolor, elcalpha);
			texto.transform.localScale = ori_scale + new Vector3(elcalpha , elcalpha, elcalpha);
			yield return StartCoroutine(waitasec(velocidad));   
		}
		for (int i = 0; i < 10; i++) {
			elcalpha = 0.5f - i*0.05f;
			elcolor = 0.5f + elcalpha;
			// All four components, alpha included, go from 1.0 down to 0.55 while the scale
			// shrinks back toward ori_scale.
			texto.guiText.color = new Vector4( elcolor, elcolor,  elcolor,  elcolor);
			texto.transform.localScale = ori_scale + new Vector3(elcalpha , elcalpha, elcalpha);
			yield return StartCoroutine(waitasec(velocidad));   
			
		}
		texto.transform.localScale = ori_scale;
	}

	public	IEnumerator  apaga (){
		texto.active = true;
		Color colorTexto = texto.guiText.color;
		colorTexto.a =0;
		texto.guiText.color = colorTexto;
		for (int i = 0; i < 10; i++) {
			elcalpha = i*0.05f;
			elcolor = elcalpha + 0.5f;
			texto.guiText.color = new Vector4(elcolor, elcolor, elcolor, elcalpha);
			texto.transform.localScale = ori_scale + new Vector3(elcalpha , elcalpha, elcalpha);
			yield return StartCoroutine(waitasec(velocidad));   
		}
		for (int i = 0; i < 10; i++) {
			elcalpha = 0.5f - i*0.05f;
			// Unlike enciende, color and alpha both drop from 0.5 to 0.05, so the text fades out
			// before it is hidden.
			elcolor = elcalpha;
			texto.guiText.color = new Vector4( elcolor, elcolor,  elcolor,  elcolor);
			texto.transform.localScale = ori_scale + new Vector3(elcalpha , elcalpha, elcalpha);
			yield return StartCoroutine(waitasec(velocidad));   
			
		}
		texto.transform.localScale = ori_scale;
		texto.active = false;
	}
}
