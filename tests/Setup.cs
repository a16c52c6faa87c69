using System;
using UnityEngine;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene with the menu's settings at their defaults.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		Host.Reset();
		// A fixed seed keeps the start slots and traffic choices the same from run to run.
		UnityEngine.Random.seed = 7;
		home.tipo_juego = 0;
		home.current_level = 0;
		home.current_carro = 0;
		home.numjugadores = 1;
		home.denoche = home.musica = home.sound_fx = home.unidades = home.sombras = home.force_sombras = false;
		home.current_color = Color.white;
		home.stringToEdit = "";
	}

	public void Dispose() => Host.Reset();
}
