/*
 * Shows and hides a button made of a background texture, a text and an optional second text. When
 * es_info is false, enciende and apaga play a frame-by-frame pulse of color, alpha and background
 * scale. When es_info is true they only show or hide, and apaga2 always hides at once.
 */
using UnityEngine;
using System.Collections;
public class fx_boton : MonoBehaviour {
	public	GameObject fondo;
	public	GameObject texto;
	public	GameObject texto2;
	public	float velocidad = 0.01f;
	private	float elcolor,elcalpha;
	private	double lastInterval;
	public	bool es_info = false;
	
	public	IEnumerator  waitasec (float wait){
		lastInterval = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < lastInterval + wait)
		{
			yield return null;
		}
	}
	
	public	void Start (){
		texto.active = false;
		fondo.active = false;
		// texto2 is optional; the check skips it when unassigned.
		if(texto2)texto2.active = false;
	}
	public virtual IEnumerator  enciende (){
		texto.active = true;
		fondo.active = true;
		if(texto2)texto2.active = true;
		if (!es_info){
		Color colorFondo = fondo.guiTexture.color;
		colorFondo.a =0;
		fondo.guiTexture.color = colorFondo;
		Color colorTexto = texto.guiText.color;
		colorTexto.a =0;
		texto.guiText.color = colorTexto;
		// Eight frames with i from 2 to 9: alpha 0.1 to 0.45, brightness 0.6 to 0.95, background
		// scale 1.1 to 1.45.
		for (int i = 2; i < 10; i++) {
			elcalpha = i*0.05f;
			elcolor = elcalpha + 0.5f;
			fondo.guiTexture.color = new Vector4( elcolor, elcolor, elcolor, elcalpha);
			texto.guiText.color = new Vector4(elcolor, elcolor, elcolor, elcalpha);
			fondo.transform.localScale = new Vector3(1,1,1)  + new Vector3(elcalpha, elcalpha, elcalpha);
			yield return null;   
		}
		for (int i = 2; i < 10; i++) {
			// Brightness falls from 0.9 to 0.55 with fixed alpha, and the scale 0.5 plus
			// brightness shrinks from 1.4 to 1.05.
			elcolor = 1-i*0.05f;
			fondo.guiTexture.color = new Vector4( elcolor, elcolor,  elcolor,  0.5f);
			texto.guiText.color = new Vector4( elcolor, elcolor,  elcolor,  0.45f);
			fondo.transform.localScale = new Vector3(0.5f,0.5f,0.5f ) + new Vector3(elcolor, elcolor, elcolor);
			yield return null;  
			
		}
		}

	}

	public virtual IEnumerator  apaga (){
		if (!es_info){
		// Mirrors enciende in reverse: brightness 0.6 to 0.95 with scale 1.1 to 1.45, then alpha
		// 0.4 to 0.05 with scale 1.4 to 1.05.
		for (int i = 2; i < 10; i++) {
			elcolor = 0.5f + i*0.05f;
			fondo.guiTexture.color = new Vector4( elcolor, elcolor, elcolor, 0.5f);
			texto.guiText.color = new Vector4( elcolor, elcolor, elcolor, 0.45f);
			fondo.transform.localScale = new Vector3(0.5f,0.5f,0.5f ) + new Vector3(elcolor, elcolor, elcolor);
			yield return null;
		}
		for (int i = 2; i < 10; i++) {
			elcalpha = 0.5f - i*0.05f;
			elcolor = elcalpha + 0.5f;
			fondo.guiTexture.color = new Vector4( elcolor, elcolor, elcolor, elcalpha);
			texto.guiText.color = new Vector4(elcolor, elcolor, elcolor, elcalpha);
			fondo.transform.localScale = new Vector3(1,1,1)  + new Vector3(elcalpha, elcalpha, elcalpha);
			yield return null;   
		}
		}
		// Runs whatever es_info is, so the parts are always hidden once apaga ends.
		texto.active = false;
		fondo.active = false;
		if(texto2)texto2.active = false;
	}
	public virtual void  apaga2 (){
		texto.active = false;
		fondo.active = false;
		if(texto2)texto2.active = false;
	}
}
