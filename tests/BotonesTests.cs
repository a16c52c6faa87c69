/*
 * Tests the botones screen button against a small menu built once per test. Pressing it recolours
 * and enlarges its texture; releasing it restores both and sends funcion, with parametro2 or else
 * parametro, to objeto. Each test advances the Host engine with Host.Step, feeds mouse messages or
 * touches at centro, and reads the texture, the menu item's text or a receiver.
 */
using UnityEngine;
using Xunit;

public class BotonesTests : EngineTest
{
	readonly GameObject menu, texto;
	readonly botones boton;
	static readonly Vector3 centro = new Vector3(512, 384, 0);

	public BotonesTests()
	{
		// A menu with one fx_boton, as principal's menu1 holds them.
		menu = new GameObject("menu1");
		var item = new GameObject("item");
		texto = new GameObject("texto");
		texto.AddComponent<GUIText>();
		var fondo = new GameObject("fondo");
		fondo.AddComponent<GUITexture>();
		var fx = item.AddComponent<fx_boton>();
		fx.texto = texto;
		fx.fondo = fondo;
		menu.AddComponent<fx_menu>().botones = new[] { item };

		var b = new GameObject("boton");
		b.transform.position = new Vector3(0.5f, 0.5f, 1);
		b.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		boton = b.AddComponent<botones>();
		boton.fireButton = b.AddComponent<GUITexture>();
		boton.objeto = menu;
		boton.funcion = "enciende";
	}

	[Fact]
	public void Press_lights_the_button_and_release_sends_funcion_to_objeto()
	{
		Host.Step();
		// One step in, the item's text is off, so finding it on later can only come from the
		// release.
		Assert.False(texto.activeSelf);
		Host.Mouse("OnMouseDown", centro);
		Host.Step();
		// While the button is pressed, the texture is 0.6 grey and grows by a fifth: the scale 0.1
		// becomes 0.12, and the depth 1 becomes 1.2.
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 0.5f), boton.fireButton.color);
		Assert.True(new Vector3(0.12f, 0.12f, 1.2f) == boton.fireButton.transform.localScale);
		Host.Mouse("OnMouseUp", centro);
		Host.Step();
		Assert.True(texto.activeSelf);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), boton.fireButton.color);
		Assert.True(new Vector3(0.1f, 0.1f, 1) == boton.fireButton.transform.localScale);
	}

	[Fact]
	public void Parametro2_is_sent_when_set_and_parametro_otherwise()
	{
		var receptor = menu.AddComponent<Receptor>();
		boton.funcion = "recibe";
		boton.parametro = 7;
		Host.Step();
		Host.Mouse("OnMouseUp", centro);
		Host.Step();
		Assert.Equal(7, receptor.recibido);
		Host.Run(0.6f);
		boton.parametro2 = "next";
		Host.Mouse("OnMouseUp", centro);
		Host.Step();
		Assert.Equal("next", receptor.recibido);
	}

	[Fact]
	public void On_a_device_with_an_accelerometer_mouse_is_ignored_and_a_touch_that_ends_fires()
	{
		Host.SetDevice(true, 2, 512);
		Host.Step();
		// On such a device the mouse release is ignored, and the text stays off until a touch ends
		// on the button.
		Host.Mouse("OnMouseUp", centro);
		Host.Step();
		Assert.False(texto.activeSelf);
		Host.SetTouches(new Touch { position = centro, phase = TouchPhase.Ended });
		Host.Step();
		Assert.True(texto.activeSelf);
	}

	/// <summary>
	/// Lives on menu1 so that the button's recibe reaches it as a message, and keeps the last value
	/// for the asserts.
	/// </summary>
	class Receptor : MonoBehaviour
	{
		public object recibido;
		void recibe(object valor) => recibido = valor;
	}
}
