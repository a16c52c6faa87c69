/*
 * Tints the cosa object's material with the inverse of a texture pixel chosen by where the user
 * touches or clicks this object. Touches are polled in FixedUpdate and count only while they hit
 * fireButton, mouse input arrives through OnMouseDown and OnMouseDrag, and each path writes px and
 * py before calling colorea.
 */
using UnityEngine;
public class colorP : MonoBehaviour {

	public Transform 	cosa;
	public Texture2D 	textura;
	public GUITexture 	fireButton;
	private float 		ancho, alto,px,py;


	public	void Start (){
	 ancho = Screen.width;
	 alto = Screen.height;
	}
	public	virtual void colorea (){
		cosa.renderer.material.color = Color.white-textura.GetPixel((int)px,(int)py);
	}

	public	void FixedUpdate(){
		ancho = Screen.width;
		alto = Screen.height;
		if(Input.touches.Length > 0){
			foreach (Touch  touch in Input.touches) {
				bool buttonPressed = fireButton.HitTest(touch.position);
				if(touch.phase == TouchPhase.Began ||touch.phase == TouchPhase.Moved){
					if(buttonPressed){
						// Treats position and scale as fractions of the screen and maps the
						// object's screen rectangle onto 0–64 across and 0–256 up; with width
						// 1000, position.x 0.5 and scale.x 0.2 the rectangle spans 400–600, so x
						// 500 gives px 32.
						px = ((touch.position.x-(transform.position.x-transform.localScale.x/2)*ancho)*64/(ancho*transform.localScale.x));
						py = ((touch.position.y-(transform.position.y-transform.localScale.y/2)*alto)*256/(alto*transform.localScale.y));
						colorea();
					}
				}
			}
		}
	}
	public	virtual void OnMouseDrag (){
			px = (Input.mousePosition.x-(transform.position.x-transform.localScale.x/2)*ancho)*64/(ancho*transform.localScale.x);
			py = (Input.mousePosition.y-(transform.position.y-transform.localScale.y/2)*alto)*256/(alto*transform.localScale.y);
			colorea();
	}
	public	virtual void OnMouseDown (){
		px = (Input.mousePosition.x-(transform.position.x-transform.localScale.x/2)*ancho)*64/(ancho*transform.localScale.x);
		py = (Input.mousePosition.y-(transform.position.y-transform.localScale.y/2)*alto)*256/(alto*transform.localScale.y);
		colorea();
	}
}
