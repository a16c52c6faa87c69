/*
 * On-screen button that, when released, sends the message named by funcion to objeto. It passes
 * parametro2, or the integer parametro when parametro2 is empty. A press brightens the GUITexture
 * and scales it by 1.2, and ejecuta restores the look, plays click and blocks further releases for
 * 0.5 s. On devices with an accelerometer, only the touch loop in Update drives the button;
 * elsewhere the mouse callbacks do.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class botones : MonoBehaviour
{
	public GUITexture fireButton;
	public GameObject objeto;
	public int parametro;
	public String parametro2;
	public String funcion;
	private Vector3 orig_scale;
	private float orig_alpha;
	private bool ejecuta_block;
	private bool fx_over_block;
	private bool movil;
	public AudioClip click;
	
	public virtual void Start ()
	{
	    if(SystemInfo.supportsAccelerometer)
	    {
	        movil = true;
	    }
	    ejecuta_block = false;
	    fx_over_block = false;
	    orig_scale = fireButton.transform.localScale;
	    // The restored alpha is always 0.5, whatever alpha the texture started with.
	    orig_alpha = 0.5f;
	}
	
	public virtual IEnumerator ejecuta ()
	{
	    if(!ejecuta_block)
	    {
	        ejecuta_block = true;
	        if(click && home.sound_fx)
	        {
	            AudioSource.PlayClipAtPoint(click, transform.position);
	        }
	        fireButton.color = new Vector4(0.5f, 0.5f, 0.5f, orig_alpha);
	        fireButton.transform.localScale = orig_scale;
	        // A null parametro2 is not equal to string.Empty, so it also takes the string branch.
	        if(parametro2 == string.Empty)
	        {
	            objeto.SendMessage(funcion, parametro, SendMessageOptions.DontRequireReceiver);
	        }
	        else
	        {
	            objeto.SendMessage(funcion, parametro2, SendMessageOptions.DontRequireReceiver);
	        }
	        yield return new WaitForSeconds(0.5f);
	        ejecuta_block = false;
	    }
	    else
	    {
	        // A release during the 0.5 s block fires nothing but clears the block, so the next
	        // release fires at once.
	        ejecuta_block = false;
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
	    if(!ejecuta_block)
	    {
	        fireButton.color = new Vector4(0.6f, 0.6f, 0.6f, 0.5f);
	        fireButton.transform.localScale = orig_scale * 1.2f;
	    }
	    else
	    {
	        // A press while blocked also just clears the block, without the press effect.
	        ejecuta_block = false;
	    }
	}
	
	public virtual void Update ()
	{
	    Touch[] toques = Input.touches;
	    for(int i = 0; i < toques.Length; i++)
	    {
	        // Each touch is tested on its own. If two fingers end on the button in one frame, two
	        // ejecuta runs start, and the second only clears the block.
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
