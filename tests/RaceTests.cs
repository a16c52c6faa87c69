/*
 * Race tests built on RaceTest, which sets a game type and player name, builds the level through
 * Escena.Construye and keeps the principal it returns. Its helpers read the scene: the player car
 * by name, the pause menu's items, and principal's private traffic list through reflection. Hasta
 * steps 0.02 s frames until a condition holds, with the player driving if asked, and Pulsa clicks
 * a screen button. Each derived class covers one game type or the day and night lighting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A level scene as example/ builds it, with principal starting the race.</summary>
public abstract class RaceTest : EngineTest
{
	/// <summary>
	/// Construye sets this field; it stays null until a test or constructor calls Construye.
	/// </summary>
	protected principal main;

	protected void Construye(int tipo)
	{
		home.tipo_juego = tipo;
		// The name TEST is what appears in the finish lists and in the network announcements.
		home.stringToEdit = "TEST";
		main = Escena.Construye();
	}

	/// <summary>
	/// The car is looked up by name on each call, so after a restart this returns the new car; it
	/// is null before the race creates one.
	/// </summary>
	protected static GameObject Carro => GameObject.Find("PlayerCar");
	protected fx_boton Item(int i) => main.menu1.GetComponent<fx_menu>().botones[i].GetComponent<fx_boton>();
	/// <summary>
	/// The first item's background is taken to mean that the whole menu is open.
	/// </summary>
	protected bool MenuAbierto => Item(0).fondo.activeSelf;
	/// <summary>The traffic cars principal spawned.</summary>
	protected System.Collections.ArrayList Trafico => (System.Collections.ArrayList)typeof(principal).GetField("fakes_coches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main);

	/// <summary>Presses the pause button and waits until the race's menu is fully shown.</summary>
	protected void AbreMenu()
	{
		Pulsa(main.bpausa.gameObject);
		// The third item's second element is what the wait uses to tell that the menu has finished
		// appearing.
		Assert.True(Hasta(() => Item(2).texto2.activeSelf, 1, false));
	}

	/// <summary>Frames until the condition holds, the player driving or standing still; false when it never did.</summary>
	protected static bool Hasta(Func<bool> condicion, float segundos, bool conduce = true)
	{
		// Each pass covers 0.02 s, so segundos of 10 is 500 frames. The condition is checked after
		// each step, never before the first.
		for (double t = 0; t < segundos; t += 0.02)
		{
			// Driving input is applied before every step, not once at the start.
			if (conduce) Jugador.Conduce();
			Host.Step();
			if (condicion()) return true;
		}
		return false;
	}

	/// <summary>A press and release over a screen button, as a mouse would.</summary>
	protected static void Pulsa(GameObject boton)
	{
		Vector3 p = boton.transform.position;
		// Button positions are viewport fractions, so multiplying by the screen size gives pixels;
		// for example, 0.5 on a 1024-wide screen is 512.
		var punto = new Vector3(p.x * Screen.width, p.y * Screen.height, 0);
		Host.Mouse("OnMouseDown", punto);
		// The step between down and up lets the button see the two events in separate frames.
		Host.Step();
		Host.Mouse("OnMouseUp", punto);
		Host.Step();
	}
}

public class CountdownTests : RaceTest
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts on a freshly built level of
	/// this type.
	/// </summary>
	public CountdownTests() => Construye(1);

	[Fact]
	public void The_countdown_goes_3_2_1_go_and_the_checkpoints_lead_to_the_finish()
	{
		var textos = new List<string>();
		Assert.True(Hasta(() =>
		{
			string t = main.el321.activeSelf ? main.el321.guiText.text : "";
			// A text is recorded only when it differs from the last one recorded, which turns the
			// readings of every frame into the sequence 3, 2, 1, go.
			if (t != "" && (textos.Count == 0 || textos[textos.Count - 1] != t)) textos.Add(t);
			return main.comienza;
		}, 10, false));
		Assert.Equal(new[] { "3", "2", "1", "go" }, textos);

		Assert.True(Hasta(() => main.hud_left.text.EndsWith("1/6"), 10));
		float distancia = (main.puntos[1].position - Carro.transform.position).magnitude;
		// The time granted for the next checkpoint is 5 s plus 0.04 s per unit of distance; for
		// example, 200 units away grants 13 s.
		int concedido = (int)(5 + distancia * 0.04f);
		Host.Step();
		// Characters 3 and 4 of the right HUD hold the seconds; one second of slack covers the
		// frame that passed in between.
		int segundos = int.Parse(main.hud_right.text.Substring(3, 2));
		Assert.InRange(segundos, concedido - 1, concedido);

		Assert.True(Hasta(() => MenuAbierto, 60));
		Assert.StartsWith("good job!\nLevel 1 cleared in ", main.informacion.guiText.text);
		// The message ends with the time saved in PlayerPrefs under level1_0.
		Assert.EndsWith(PlayerPrefs.GetString("level1_0"), main.informacion.guiText.text);
		Assert.Equal("Next", main.tboton_esp.text);
		Assert.Equal("next", main.boton_esp.GetComponent<botones>().funcion);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void Standing_still_runs_out_of_time_and_offers_the_main_menu()
	{
		// Standing still for up to 20 s lets the time run out.
		Assert.True(Hasta(() => MenuAbierto, 20, false));
		Assert.Equal("time's up", main.informacion.guiText.text);
		Assert.Equal("Main Menu", main.tboton_esp.text);
		// Nothing is saved after a loss.
		Assert.Equal("", PlayerPrefs.GetString("level1_0"));
		Pulsa(main.boton_esp);
		Assert.Equal("loading2", Application.loadedLevelName);
	}

	[Fact]
	public void Pause_stops_time_and_shows_the_menu_and_a_second_press_resumes()
	{
		Assert.True(Hasta(() => main.comienza, 10));
		Hasta(() => false, 1);
		Pulsa(main.bpausa.gameObject);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Carro.GetComponent<PlayerCar_Script>().pausa);
		float t = Time.time;
		Hasta(() => false, 1);
		// Frames keep stepping, but with timeScale 0 Time.time does not advance.
		Assert.Equal(t, Time.time);
		Assert.Equal("Paused", main.informacion.guiText.text);
		Assert.True(MenuAbierto);
		Pulsa(main.bpausa.gameObject);
		Assert.Equal(1, Time.timeScale);
		// timeScale returns to 1 at once, while the menu hides over the following frames.
		Assert.True(Hasta(() => !MenuAbierto, 2));
		Assert.False(Carro.GetComponent<PlayerCar_Script>().pausa);
	}

	[Fact]
	public void Restart_rebuilds_the_run_without_stacking_checkpoints()
	{
		// The car passes a checkpoint first, so the restart has progress to undo.
		Assert.True(Hasta(() => main.hud_left.text.EndsWith("1/6"), 15));
		var antes = Carro;
		AbreMenu();
		Pulsa(Item(1).texto2);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Assert.NotSame(antes, Carro);
		// Six checkpoints and a count of 0/6 show that the old set and its counter were replaced,
		// not added to.
		Assert.Equal(6, GameObject.Find("chekpoints").transform.childCount);
		Assert.Equal(0, main.currentCheq);
		Assert.EndsWith("0/6", main.hud_left.text);
	}

	[Fact]
	public void Next_level_moves_on_and_wraps_to_the_first()
	{
		Assert.True(Hasta(() => main.comienza, 10, false));
		// Starting from 1, the next press lands on 0, which is the wrap back to the first level.
		home.current_level = 1;
		AbreMenu();
		// As gameover sets the button after a win.
		main.boton_esp.GetComponent<botones>().funcion = "next";
		Pulsa(main.boton_esp);
		Assert.Equal(0, home.current_level);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Assert.Same(main.niveles[0], main.nivel);
	}
}

public class BeTheFirstTests : RaceTest
{
	public BeTheFirstTests() => Construye(2);

	[Fact]
	public void Three_robots_race_from_slots_1_to_3_and_the_finish_lists_the_finishers()
	{
		// One step lets the robots take their places before their slots are checked.
		Host.Step();
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal("Robot", main.robotcar[i].tag);
			// Robots fill slots 1 to 3, which leaves slot 0 free.
			Vector3 d = main.robotcar[i].transform.position - main.sartpos[i + 1];
			Assert.True(d.x * d.x + d.z * d.z < 0.01f);
		}
		Assert.True(Hasta(() => MenuAbierto, 60));
		string texto = main.informacion.guiText.text;
		// The expected message depends on whether a time was stored under level2_0: a stored time
		// goes with the winner's message.
		if (PlayerPrefs.GetString("level2_0") != "") Assert.StartsWith("You are the Winner\nLevel 1 cleared in ", texto);
		else Assert.Matches("^You finished in (2nd|3rd|4th) place\nTime: ", texto);
		// clasificacion is private, so reflection reads it; each line holds a place, a name and a
		// time in mm:ss and tenths.
		var clasificacion = (string)typeof(principal).GetField("clasificacion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main);
		Assert.Matches(@"^1\. \S+  \d\d:\d\d:\d\n", clasificacion);
		Assert.Contains(". TEST  ", clasificacion);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void The_place_counts_rivals_past_the_checkpoint_or_nearer_to_it()
	{
		Assert.True(Hasta(() => main.comienza, 10, false));
		var rivales = new PlayerCar_Script[3];
		for (int i = 0; i < 3; i++)
		{
			rivales[i] = main.robotcar[i].GetComponent<PlayerCar_Script>();
			// With comienza cleared on each robot, the test alone sets the robots' positions and
			// progress.
			rivales[i].comienza = false;
			// Every rival is placed 20 units behind the player in z, so none counts as ahead and
			// the player is 1st.
			main.robotcar[i].transform.position = Carro.transform.position - new Vector3(0, 0, 20);
		}
		Host.Run(0.1f);
		Assert.StartsWith("1st", main.hud_left.text);
		main.robotcar[0].transform.position = main.puntos[0].position;
		// Robot 0 now sits on the checkpoint, nearer to it than the player, and robot 1 is already
		// past it: two rivals ahead make 3rd.
		rivales[1].currentWaypoint = 1;
		Host.Run(0.1f);
		Assert.StartsWith("3rd", main.hud_left.text);
		// A rival that has finished also counts as ahead, which gives 4th.
		rivales[2].llegue = true;
		Host.Run(0.1f);
		Assert.StartsWith("4th", main.hud_left.text);
	}
}

public class PracticeTests : RaceTest
{
	[Fact]
	public void Practice_has_no_robots_shows_only_the_speed_and_hides_the_arrow()
	{
		Construye(0);
		// Five seconds of driving bring the speed readout above zero.
		Hasta(() => false, 5);
		Assert.All(main.robotcar, r => Assert.Null(r));
		Assert.False(main.hud_right.gameObject.activeSelf);
		Assert.False(main.hud_left.gameObject.activeSelf);
		Assert.True(main.velo.gameObject.activeSelf);
		Assert.False(GameObject.Find("flecha_sostenedor").renderer.enabled);
		// A whole number with no leading zero means the car is moving.
		Assert.Matches("^[1-9][0-9]* kmh$", main.velo.text);
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(true, " MPH", 2.0505f)]
	[InlineData(false, " kmh", 3.3f)]
	public void The_speed_is_shown_in_MPH_or_kmh_by_the_menu_setting(bool unidades, string sufijo, float factor)
	{
		home.unidades = unidades;
		Construye(0);
		Hasta(() => false, 4);
		Host.SetAxis("Vertical", 0);
		Host.Run(0.2f);
		Assert.EndsWith(sufijo, main.velo.text);
		float mostrado = float.Parse(main.velo.text.Replace(sufijo, ""));
		// The readout must be within 2 of velo_player times the factor, because the two values can
		// come from different frames.
		Assert.InRange(mostrado, Carro.GetComponent<PlayerCar_Script>().velo_player * factor - 2, Carro.GetComponent<PlayerCar_Script>().velo_player * factor + 2);
	}
}

public class CityLightsTests : RaceTest
{
	static IEnumerable<fx_postes> Postes()
	{
		foreach (Transform t in GameObject.Find("postes").transform) yield return t.GetComponent<fx_postes>();
	}

	[Fact]
	public void At_night_each_lamp_lights_the_ground_and_bulbs_show_only_near_the_camera()
	{
		home.denoche = true;
		Construye(1);
		Hasta(() => main.comienza, 10, false);
		var camara = GameObject.Find("Camara").transform.position;
		foreach (var p in Postes())
		{
			var luz = p.target_fx.Find("luz_postes_abajo(Clone)");
			Assert.NotNull(luz);
			// Each lamp's cloned ground light sits at height 0.05.
			Assert.Equal(0.05f, luz.position.y, 3);
			// 512 is a squared distance, so bulbs show within √512, about 22.6 units, of the
			// camera.
			bool cerca = (p.transform.position - camara).sqrMagnitude <= 512;
			Assert.Equal(cerca, p.target_bulbo.gameObject.activeSelf);
		}
		Assert.True(main.bulbo.activeSelf);
	}

	[Fact]
	public void By_day_the_lamps_are_off_and_far_objects_are_switched_off()
	{
		Construye(1);
		Hasta(() => main.comienza, 10, false);
		Assert.False(main.bulbo.activeSelf);
		var camara = GameObject.Find("Camara").transform.position;
		foreach (var p in Postes())
		{
			Assert.False(p.target_fx.gameObject.activeSelf);
			// 22500 is 150 squared, so poles, decorations and traffic more than 150 units from the
			// camera are switched off.
			Assert.Equal((p.transform.position - camara).sqrMagnitude <= 22500, p.gameObject.activeSelf);
		}
		foreach (Transform d in GameObject.Find("decoracion").transform)
			Assert.Equal((d.position - camara).sqrMagnitude <= 22500, d.gameObject.activeSelf);
		var trafico = Trafico;
		// NotEmpty ensures that the traffic loop below actually checks something.
		Assert.NotEmpty(trafico);
		foreach (GameObject q in trafico)
			Assert.Equal((q.transform.position - camara).sqrMagnitude <= 22500, q.activeSelf);
	}
}
