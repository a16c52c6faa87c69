/*
 * Tests small components one at a time on bare GameObjects: the colour picker, the floater
 * scripts, the frame counter, the host button, the follow camera and the pushed car. A separate
 * class checks the share button on a finished level. Boton places a screen button at the centre,
 * scaled to fractions of the screen. Empuje measures the lift a body gains in one physics step,
 * and the floater checks compare that lift against worked formulas.
 */
using UnityEngine;
using Xunit;

public class OthersTests : EngineTest
{
	/// <summary>
	/// This is the pixel centre of the 1024 × 768 screen, where Boton's buttons sit.
	/// </summary>
	static readonly Vector3 centro = new Vector3(512, 384, 0);

	static GUITexture Boton(string nombre, float ancho, float alto)
	{
		var g = new GameObject(nombre);
		// The viewport position (0.5, 0.5) puts the button's middle at the screen centre; the
		// scale gives its width and height as fractions of the screen.
		g.transform.position = new Vector3(0.5f, 0.5f, 1);
		g.transform.localScale = new Vector3(ancho, alto, 1);
		return g.AddComponent<GUITexture>();
	}

	[Fact]
	public void The_colour_picker_paints_white_minus_the_palette_pixel_under_a_touch_or_the_mouse()
	{
		var paleta = Boton("paleta", 0.2f, 0.5f);
		var picker = paleta.gameObject.AddComponent<colorP>();
		picker.fireButton = paleta;
		picker.textura = new Texture2D(64, 256);
		picker.textura.SetPixel(16, 128, new Color(0.2f, 0.4f, 0.6f, 1));
		picker.textura.SetPixel(48, 64, new Color(0.5f, 0.5f, 0.5f, 0));
		var cosa = new GameObject("cosa");
		cosa.AddComponent<Renderer>();
		picker.cosa = cosa.transform;
		Host.Step();
		// x: the palette starts at 0.4 × 1024 and is 204.8 wide, so a quarter in is pixel 16; y likewise 128.
		Host.SetTouches(new Touch { position = new Vector2(409.6f + 51.2f, 192 + 192), phase = TouchPhase.Began });
		Host.Step();
		// The result is white minus the pixel, channel by channel and alpha included: (1, 1, 1, 1)
		// − (0.2, 0.4, 0.6, 1) = (0.8, 0.6, 0.4, 0).
		Assert.Equal(new Color(0.8f, 0.6f, 0.4f, 0), cosa.renderer.material.color);
		// With the touches cleared, the mouse drag is the only input for the next step.
		Host.SetTouches();
		// x = 409.6 + 153.6 is three quarters across the palette, pixel 48. y = 288 is 96 of the
		// palette's 384 pixels, a quarter up, pixel 64. That pixel's alpha of 0 turns into 1.
		Host.Mouse("OnMouseDrag", new Vector3(409.6f + 153.6f, 192 + 96, 0));
		Host.Step();
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), cosa.renderer.material.color);
	}

	static Rigidbody Cuerpo(float y, float masa = 10)
	{
		var g = new GameObject("cuerpo");
		g.transform.position = new Vector3(0, y, 0);
		var r = g.AddComponent<Rigidbody>();
		r.mass = masa;
		return r;
	}

	/// <summary>The upward change of speed in one physics step beyond what gravity gives.</summary>
	static float Empuje(Rigidbody r, float y, float subida = 0)
	{
		r.transform.position = new Vector3(0, y, 0);
		r.velocity = new Vector3(0, subida, 0);
		Host.Step();
		// Dividing the change in speed by the 0.02 s step gives an acceleration, and adding 9.81
		// cancels gravity, which leaves the lift alone.
		return (r.velocity.y - subida) / 0.02f + 9.81f;
	}

	[Fact]
	public void Floaters_lift_below_the_water_line_by_their_rule_and_upward_speed_damps_the_lift()
	{
		var multi = Cuerpo(-0.5f);
		var puntos = multi.gameObject.AddComponent<floater_multipoint>();
		puntos.bPoints = new Transform[] { null, new GameObject("p").transform };
		puntos.bPoints[1].parent = multi.transform;
		puntos.bPoints[1].localPosition = Vector3.zero;
		var alto = Cuerpo(1.5f);
		alto.gameObject.AddComponent<floater_multipoint>().bPoints = new Transform[1];
		var agua = new GameObject("agua");
		// Layer 4 is Unity's built-in Water layer.
		agua.layer = 4;
		agua.transform.position = new Vector3(0, 1.5f, 0);
		// The default unit box, centred at 1.5, has its top face at 2.
		agua.AddComponent<BoxCollider>();
		var rayo = Cuerpo(1.5f);
		rayo.gameObject.AddComponent<floater_raycast>().bPoints = new Transform[1];
		var centro = Cuerpo(0);
		var js = centro.gameObject.AddComponent<jsfloater_166>();
		js.buoyancyCentreOffset = new Vector3(0, -1, 0);
		js.floatHeight = 2;
		js.bounceDamp = 0.05f;
		Host.Step();

		// Two points each with half of 0.05 × mass × 1.5; the mass cancels out of the speed.
		Assert.Equal(9.81f * 0.075f, Empuje(multi, -0.5f), 3);
		Assert.Equal(0, Empuje(alto, 1.5f), 3);
		// The ray finds the water's top at 2, half a unit above the point: (1 + 0.5) × g / mass.
		Assert.Equal(9.81f * 1.5f / 10, Empuje(rayo, 1.5f), 3);
		// The buoyancy centre 1 below, floatHeight 2: 1 - (-1 / 2) = 1.5.
		Assert.Equal(9.81f * 1.5f / 10, Empuje(centro, 0), 3);
		// An upward speed of 1 takes 0.05 from the lift of each of the two points before the
		// result is divided by the mass of 10.
		Assert.Equal(9.81f * (0.075f * 10 - 2 * 0.05f) / 10, Empuje(multi, -0.5f, 1), 3);
		// The single-point floaters lose only one 0.05 at the same speed.
		Assert.Equal(9.81f * (1.5f - 0.05f) / 10, Empuje(rayo, 1.5f, 1), 3);
		Assert.Equal(9.81f * (1.5f - 0.05f) / 10, Empuje(centro, 0, 1), 3);
	}

	[Fact]
	public void The_frame_counter_shows_the_frames_of_each_half_second_of_real_time_even_when_paused()
	{
		var contador = new GameObject("fps");
		contador.AddComponent<GUIText>();
		contador.AddComponent<fps2>();
		Host.Run(1.2f, 0.025f);
		string texto = contador.guiText.text;
		Assert.StartsWith("Check 2/23\n", texto);
		// The text after the 11-character header is parsed as a number; frames of 25 ms give 40
		// per second.
		Assert.InRange(float.Parse(texto.Substring(11)), 38, 42);
		Time.timeScale = 0;
		Host.Run(1, 0.025f);
		// The counter measures real time, so when paused at the same 25 ms frame rate it produces
		// exactly the same text.
		Assert.Equal(texto, contador.guiText.text);
	}

	[Fact]
	public void The_host_button_sends_the_current_text_of_its_parametro()
	{
		var boton = Boton("host", 0.1f, 0.1f);
		var host = boton.gameObject.AddComponent<botones_host>();
		host.fireButton = boton;
		var receptor = new GameObject("receptor").AddComponent<Receptor>();
		host.objeto = receptor.gameObject;
		host.funcion = "recibe";
		host.parametro = new GameObject("ip").AddComponent<GUIText>();
		host.parametro.text = "sala 1";
		Host.Step();
		// Changing the text between presses proves that the button reads parametro at each press,
		// not once at the start.
		foreach (var texto in new[] { "sala 1", "sala 2" })
		{
			host.parametro.text = texto;
			Host.Mouse("OnMouseDown", centro);
			Host.Step();
			Host.Mouse("OnMouseUp", centro);
			Host.Step();
			Assert.Equal(texto, receptor.recibido);
		}
	}

	[Fact]
	public void The_fixed_camera_keeps_its_start_offset_from_the_target_and_looks_at_it()
	{
		var objetivo = new GameObject("objetivo").transform;
		var camara = new GameObject("camara").AddComponent<cam_car>();
		camara.target = objetivo;
		Host.Step();
		camara.height = 50;
		objetivo.position = new Vector3(3, 0, -4);
		Host.Run(0.04f);
		// (3, 5, 6) is the target at (3, 0, -4) plus (0, 5, 10); setting height to 50 after the
		// first step leaves that offset unchanged.
		Assert.True(new Vector3(3, 5, 6) == camara.transform.position);
		Assert.True(Vector3.Dot(camara.transform.forward, (objetivo.position - camara.transform.position).normalized) > 0.999f);
	}

	[Fact]
	public void The_pushed_car_is_pushed_along_its_own_z_each_physics_step()
	{
		var coche = Cuerpo(0, 2);
		// Turned 90° about y, the car's own z points along world x.
		coche.transform.eulerAngles = new Vector3(0, 90, 0);
		coche.gameObject.AddComponent<fakeCar>();
		Host.Run(0.1f);
		// Each of the five 0.02 s steps in 0.1 s adds a push of 10 on a mass of 2, that is 10 / 2
		// × 0.02, for a total of 0.5.
		Assert.Equal(5 * 10 / 2f * 0.02f, coche.velocity.x, 4);
		Assert.Equal(0, coche.velocity.z, 4);
	}

	class Receptor : MonoBehaviour
	{
		public object recibido;
		/// <summary>
		/// The button's call reaches this method through the name in funcion, and the value is kept
		/// for the assertion.
		/// </summary>
		void recibe(object valor) => recibido = valor;
	}
}

public class ShareTests : RaceTest
{
	[Fact]
	public void The_share_button_opens_the_share_page_with_the_result()
	{
		Construye(1);
		Assert.True(Hasta(() => MenuAbierto, 60));
		// The share item appears only once the finish menu is fully shown.
		Assert.True(Hasta(() => Item(2).texto2.activeSelf, 1, false));
		Pulsa(Item(2).texto2);
		Assert.StartsWith("https://twitter.com/intent/tweet?text=", Host.openedURL);
		// EscapeURL matches the encoding used in the opened link; level 1 here is current_level 0
		// in the first game type.
		Assert.Contains(WWW.EscapeURL("Finished level 1 (Countdown) on #"), Host.openedURL);
	}
}
