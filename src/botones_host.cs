/*
 * Works like the plain button, but the message carries the current text of the parametro GUIText.
 * Start waits 1 s before it reads the texture's own alpha and checks for an accelerometer. During
 * that first second the mouse callbacks act on every device.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class botones_host : MonoBehaviour
{
	public GUITexture fireButton;
	public GameObject objeto;
	public GUIText parametro;
	public String funcion;
	private Vector3 orig_scale;
	private float orig_alpha;
	private bool ejecuta_block;
	private bool fx_over_block;
	private bool movil;
	public AudioClip click;
	
	public virtual IEnumerator Start ()
	{
	    ejecuta_block = false;
	    fx_over_block = false;
	    orig_scale = fireButton.transform.localScale;
	    orig_alpha = 0.5f;
	    yield return new WaitForSeconds(1);
	    orig_alpha = fireButton.color.a;
	    if(SystemInfo.supportsAccelerometer)
	    {
	        movil = true;
	    }
	}
	
	public virtual IEnumerator ejecuta ()
	{
	    // ejecuta_block is never set true in this class, so every release fires.
	    if(!ejecuta_block)
	    {
	        if(click && home.sound_fx)
	        {
	            AudioSource.PlayClipAtPoint(click, transform.position);
	        }
	        fireButton.color = new Vector4(0.5f, 0.5f, 0.5f, orig_alpha);
	        fireButton.transform.localScale = orig_scale;
	        objeto.SendMessage(funcion, parametro.text, SendMessageOptions.DontRequireReceiver);
	        yield return new WaitForSeconds(0.2f);
	    }
	}
	
	public virtual void OnMouseUp ()
	{
	    if(!movil)
	    {
	        StartCoroutine(ejecuta());
	    }
	}
	
	public virtual void OnMouseDown ()
	{
	    if(!movil)
	    {
	        fx_over();
	    }
	}
	
	public virtual void fx_over ()
	{
	    // fx_over_block is likewise never set true, so every press gets the effect, here at full
	    // alpha.
	    if(!fx_over_block)
	    {
	        fireButton.color = new Vector4(0.6f, 0.6f, 0.6f, 1f);
	        fireButton.transform.localScale = orig_scale * 1.2f;
	    }
	}
	
	public virtual void Update ()
	{
	    Touch[] toques = Input.touches;
	    for(int i = 0; i < toques.Length; i++)
	    {
	        bool tocado = fireButton.HitTest(toques[i].position);
	        if(toques[i].phase == TouchPhase.Ended)
	        {
	            if(tocado)
	            {
	                StartCoroutine(ejecuta());
	            }
	        }
	        if(toques[i].phase == TouchPhase.Began)
	        {
	            if(tocado)
	            {
	                fx_over();
	            }
	        }
	    }
	}
	
	public virtual void Main ()
	{
	}
}
