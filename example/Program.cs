// The host's part, not the game: sets the menu's settings, builds the level scene and plays it.
// dotnet run --project example -- [practice|countdown|first|multi] [night]
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// The first argument other than "night" picks the mode. For example, "night practice"
		// gives practice. With no such argument, the mode is countdown.
		string modo = args.FirstOrDefault(a => a != "night") ?? "countdown";
		// The index follows home.tipo_juego's numbering, 0 to 3. An unknown word gives -1 and
		// prints the usage line.
		int tipo = Array.IndexOf(new[] { "practice", "countdown", "first", "multi" }, modo);
		if (tipo < 0)
		{
			Console.WriteLine("usage: dotnet run --project example -- [practice|countdown|first|multi] [night]");
			return;
		}
		// Reset comes first because it clears PlayerPrefs, the network and the scene. The home
		// statics set after it are not touched by Reset.
		Host.Reset();
		home.tipo_juego = tipo;
		home.current_level = 0;
		home.current_carro = 0;
		home.current_color = new Color(0.8f, 0.1f, 0.1f, 1);
		home.stringToEdit = "RACER 1";
		home.unidades = false;
		home.sound_fx = home.musica = true;
		home.denoche = args.Contains("night");
		// multi: the menu made this process the server, on the loopback stand-in, for one player.
		home.numjugadores = 1;
		if (tipo == 3) Network.InitializeServer(1, 25000, false);
		Console.WriteLine("mode " + modo + (home.denoche ? ", night" : ", day"));

		var main = Escena.Construye();
		// The first menu item's full-screen background. The run stops once this object becomes
		// active.
		var menu = main.menu1.GetComponent<fx_menu>().botones[0].GetComponent<fx_boton>().fondo;
		// Game-time limit: 20 seconds for practice, 120 for the other modes.
		float limite = tipo == 0 ? 20 : 120;
		int segundo = 0;
		string aviso = "", info = "";
		// This first frame runs Awake and Start for the whole built scene before any input is fed.
		Host.Step();
		while (Time.time < limite && !menu.activeSelf)
		{
			Jugador.Conduce();
			Host.Step();
			if (main.el321.activeSelf && main.el321.guiText.text != aviso) Console.WriteLine("  el321: " + (aviso = main.el321.guiText.text));
			if (main.informacion.activeSelf && main.informacion.guiText.text != info) Console.WriteLine("  informacion: " + (info = main.informacion.guiText.text).Replace("\n", " | "));
			// Prints once per whole second. For example, at Time.time 3.02 it prints 3, and the
			// next line waits until 4.
			if (Time.time >= segundo + 1)
			{
				segundo = (int)Time.time;
				Console.WriteLine($"{segundo,4}s  {main.velo.text,-9} {main.hud_right.text,-9} {main.hud_left.text}");
			}
		}
		Console.WriteLine("result: " + main.informacion.guiText.text.Replace("\n", " | "));
		// The key is built from mode and level, for example "level1_0" for countdown on level 0.
		Console.WriteLine("last win's time saved: " + PlayerPrefs.GetString("level" + tipo + "_" + home.current_level, "(none)"));
	}
}
