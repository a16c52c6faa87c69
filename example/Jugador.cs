// The host's part, not the game: a player's keys. The player holds the up arrow and steers toward
// the direction arrow.
using System;
using UnityEngine;

public static class Jugador
{
	/// <summary>Sets this frame's axes: Vertical 1, Horizontal toward the arrow's heading.</summary>
	public static void Conduce()
	{
		var carro = GameObject.Find("PlayerCar");
		var flecha = GameObject.Find("flecha_sostenedor");
		Host.SetAxis("Vertical", 1);
		if (!carro || !flecha) return;
		Vector3 f = carro.transform.forward, a = flecha.transform.forward;
		float giro = (float)(Math.Atan2(f.z * a.x - f.x * a.z, f.x * a.x + f.z * a.z) * 180 / Math.PI);
		Host.SetAxis("Horizontal", Math.Clamp(giro / 10, -1, 1));
	}
}
