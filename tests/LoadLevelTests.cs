/*
 * Checks that a loadLevel component sets the texture limit from the device's cores and video
 * memory once it has been stepped. It then loads, after about 0.1 s, a level chosen by its qnivel
 * and by home.denoche.
 */
using UnityEngine;
using Xunit;

public class LoadLevelTests : EngineTest
{
	static loadLevel Loader(string nivel)
	{
		var l = new GameObject("loader").AddComponent<loadLevel>();
		l.qnivel = nivel;
		return l;
	}

	[Theory]
	[InlineData(1, 128, 2)]
	[InlineData(1, 512, 1)]
	[InlineData(4, 128, 1)]
	[InlineData(4, 512, 0)]
	public void Texture_limit_follows_the_cores_and_video_memory(int cores, int memory, int limit)
	{
		Host.SetDevice(false, cores, memory);
		// The limit is preset to 9, a value no case expects, so each case passes only if the
		// component wrote its own value.
		QualitySettings.masterTextureLimit = 9;
		Loader("c2");
		Host.Step();
		Assert.Equal(limit, QualitySettings.masterTextureLimit);
	}

	[Theory]
	[InlineData("mundo", true, "c1noche9")]
	[InlineData("mundo", false, "c1dia1")]
	[InlineData("menu", true, "menu")]
	public void Loads_the_level_after_a_tenth_of_a_second(string nivel, bool noche, string cargado)
	{
		home.denoche = noche;
		Loader(nivel);
		Host.Step();
		// The first 0.06 s falls short of the 0.1 s delay, so nothing is loaded yet; the second
		// 0.06 s passes it.
		Host.Run(0.06f);
		Assert.Equal("", Application.loadedLevelName);
		Host.Run(0.06f);
		Assert.Equal(cargado, Application.loadedLevelName);
		Assert.Empty(Host.errors);
	}
}
