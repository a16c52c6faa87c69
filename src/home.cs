using System;
using UnityEngine;

/// <summary>
/// The main menu's settings, read by every script of a level. The menu scene that sets them is
/// not part of this code.
/// </summary>
[Serializable]
public class home : MonoBehaviour
{
	// 0 practice, 1 countdown, 2 be the first, 3 multiplayer.
	public static int tipo_juego;
	public static int current_level;
	public static int current_carro;
	public static int numjugadores = 1;
	public static bool denoche;
	public static bool musica;
	public static bool sound_fx;
	// true shows the speed in MPH, false in kmh.
	public static bool unidades;
	public static bool sombras;
	public static bool force_sombras;
	public static Color current_color = Color.white;
	// The licence plate text.
	public static String stringToEdit = "";

	public virtual void Main()
	{
	}
}
