/*
 * Tests what happens to the city as the player's car meets it: crash damage and its effects on the
 * car, then the scene objects and zones the car's eyes trigger, then the follow camera and the
 * checkpoint arrow. Each class builds a race with Construye from RaceTest, waits for main.comienza
 * and runs some game time. It then moves the car by hand, or sends it into the obstaculo10 wall,
 * and asserts on the scene. CrashTests builds its race in its constructor, so every crash test
 * starts from a fresh car 1.5 s into a kind 0 race.
 */
using System;
using UnityEngine;
using Xunit;

public class CrashTests : RaceTest
{
	collision_car choque;
	GameObject muro;

	public CrashTests()
	{
		Construye(0);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Host.Run(1.5f);
		choque = Carro.GetComponent<collision_car>();
		muro = GameObject.Find("obstaculo10");
	}

	/// <summary>Sends the car at 20 units a second so that a corner meets the wall in the next step: the front-left one,
	/// or turned round, the back-right one (or the back-left one one lado over).</summary>
	void Embiste(float giro = 0, float lado = 0.9f)
	{
		Carro.transform.rotation = Quaternion.Euler(0, giro, 0);
		// The car starts 2.9 units short of the wall's z (half a unit plus 2.4), offset by lado in
		// x. At 20 units a second it reaches the wall within a step or two. Hasta then waits at
		// most 0.1 s for the damage to grow by more than 0.1.
		Carro.transform.position = new Vector3(muro.transform.position.x + lado, Carro.transform.position.y, muro.transform.position.z - 0.5f - 2.4f);
		Carro.rigidbody.velocity = new Vector3(0, 0, 20);
		float antes = choque.can_coli;
		Assert.True(Hasta(() => choque.can_coli > antes + 0.1f, 0.1f, false));
	}

	[Fact]
	public void A_corner_hit_adds_damage_by_speed_sparks_dents_breaks_near_lights_and_costs_torque()
	{
		var deforma = choque.elbody.GetComponent<deformacion_jose>();
		var original = choque.elbody.GetComponent<MeshFilter>().sharedMesh.vertices;
		Embiste();
		float golpe = choque.can_coli;
		// At 20 units a second the damage is 0.0009 times 20 squared, which is 400, giving 0.36.
		Assert.Equal(0.0009f * 400, golpe, 2);
		Vector3 impacto = choque.chispas.transform.position;
		Assert.InRange((impacto - Carro.transform.Find("esquina_esque_fl").position).magnitude, 0, 0.3f);
		// The engine loses as much torque as the damage added: 600 minus 0.36 is 599.64.
		Assert.Equal(600 - golpe, Carro.GetComponent<PlayerCar_Script>().EngineTorque, 3);
		// Light 0, at the hit corner, has been moved above y 2000, while light 1 has not.
		Assert.True(deforma.luces_freno[0].localPosition.y > 2000);
		Assert.True(deforma.luces_freno[1].localPosition.y < 2000);
		var ahora = choque.elbody.GetComponent<MeshFilter>().mesh.vertices;
		Vector3 cerca = choque.elbody.transform.InverseTransformPoint(impacto);
		int abollados = 0;
		for (int i = 0; i < ahora.Length; i++)
		{
			// A vertex must have moved exactly when it lay within about 0.22 units (the square
			// root of 0.05) of the impact, measured in the body's own space.
			Assert.Equal((original[i] - cerca).sqrMagnitude < 0.05f, ahora[i] != original[i]);
			abollados += ahora[i] != original[i] ? 1 : 0;
		}
		Assert.True(abollados > 0);

		Host.Run(0.04f);
		Carro.rigidbody.velocity = Vector3.zero;
		Host.Run(0.2f);
		// Once the car is stopped, the damage must have grown by only a further 0.00009.
		Assert.Equal(golpe + 0.00009f, choque.can_coli, 6);
		Host.Run(0.5f);
		Assert.True(new Vector3(-128.68f, -23.91366f, -422.6865f) == choque.chispas.transform.position);

		// One hit that reports several contact points on a corner adds its damage once.
		float antes = choque.can_coli;
		var esquina = Carro.transform.Find("esquina_esque_fr").GetComponent<BoxCollider>();
		var punto = new ContactPoint { point = esquina.transform.position, thisCollider = esquina };
		// A hand-made OnCollisionEnter with three copies of one corner contact at a relative speed
		// of 20 must add 0.36 only once.
		choque.OnCollisionEnter(new Collision { relativeVelocity = new Vector3(0, 0, -20), contacts = new[] { punto, punto, punto } });
		Assert.Equal(antes + 0.0009f * 400, choque.can_coli, 3);
	}

	[Fact]
	public void Past_40_the_car_burns_explodes_pushes_what_is_near_and_is_restored_5_s_later()
	{
		var pintura = choque.elbody.renderer.material;
		var original = choque.elbody.GetComponent<MeshFilter>().mesh.vertices;
		// Damage just above 40 means the next hits set the car burning.
		choque.can_coli = 41;
		// Turned round, the car hits with its back corners, first the back-right and then, 0.9
		// units over, the back-left. That breaks rear light 6.
		Embiste(180);
		Host.Run(0.3f);
		Embiste(180, -0.9f);
		Host.Run(0.3f);
		Assert.True(choque.elbody.GetComponent<deformacion_jose>().luces_freno[6].localPosition.y > 5000);
		Carro.rigidbody.velocity = Vector3.zero;
		Assert.True(choque.fuego.emit && choque.SlipPrefab.emit);
		// Burning, the car emits fire and slip smoke and has its torque cut to 100.
		Assert.Equal(100, Carro.GetComponent<PlayerCar_Script>().EngineTorque);
		var hidrante = GameObject.Find("hidrante");
		hidrante.transform.position = Carro.transform.position + new Vector3(6, 0, 0);
		var poste = GameObject.Find("postes").transform.GetChild(0);
		poste.GetComponent<BoxCollider>().enabled = false;
		// The hydrant lies 6 units to one side and a post 8 to the other, so both are near enough
		// to be pushed. The post's own box is disabled before it is moved there.
		poste.position = Carro.transform.position + new Vector3(-8, -0.7f, 0);

		// By 14.5 s the car is burnt: the burnt material is on, the wheel colliders are hidden,
		// the torque is 0, and both nearby objects have become non-kinematic.
		Host.Run(14.5f);
		Assert.Same(choque.mat_quemado, choque.elbody.renderer.sharedMaterial);
		Assert.False(Carro.transform.Find("WheelColliders").gameObject.activeSelf);
		Assert.Equal(0, Carro.GetComponent<PlayerCar_Script>().EngineTorque);
		Assert.False(hidrante.rigidbody.isKinematic);
		Assert.False(poste.rigidbody.isKinematic);

		// About 5 s later everything is back: the paint, the wheels, 600 torque, zero damage, the
		// undented mesh, the lights below 2000, and no errors logged.
		Host.Run(5.2f);
		Assert.Same(pintura, choque.elbody.renderer.sharedMaterial);
		Assert.True(Carro.transform.Find("WheelColliders").gameObject.activeSelf);
		Assert.Equal(600, Carro.GetComponent<PlayerCar_Script>().EngineTorque);
		Assert.Equal(0, choque.can_coli);
		Assert.Equal(original, choque.elbody.GetComponent<MeshFilter>().mesh.vertices);
		Assert.All(choque.elbody.GetComponent<deformacion_jose>().luces_freno, luz => Assert.True(luz.localPosition.y < 2000));
		Assert.Empty(Host.errors);
	}
}

public class EyesTests : RaceTest
{
	/// <summary>Puts the player's car so that its eyes trigger, 3 units ahead, is at the point.</summary>
	static void MiraA(Vector3 punto)
	{
		Carro.transform.rotation = Quaternion.identity;
		Carro.rigidbody.velocity = Vector3.zero;
		Carro.transform.position = new Vector3(punto.x, Carro.transform.position.y, punto.z - 3);
		Host.Step();
	}

	/// <summary>
	/// Builds the race of the given kind, waits for main.comienza and runs 1.5 s more.
	/// </summary>
	void Listo(int tipo)
	{
		Construye(tipo);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Host.Run(1.5f);
	}

	[Fact]
	public void A_hydrant_sprays_for_5_s_once_per_break_and_a_met_traffic_car_stops()
	{
		Listo(0);
		var hidrante = GameObject.Find("hidrante");
		var fuente = hidrante.GetComponent<fx_postes>().fuente.particleSystem;
		MiraA(hidrante.transform.position);
		// Meeting the hydrant starts the spray, which stops after 5 s. Leaving and meeting it
		// again does not restart it.
		Assert.True(fuente.isPlaying);
		Host.Run(5.1f);
		Assert.False(fuente.isPlaying);
		MiraA(new Vector3(-50, 0, 0));
		MiraA(hidrante.transform.position);
		Assert.False(fuente.isPlaying);

		var trafico = Trafico;
		ai_simple coche = null;
		foreach (GameObject q in trafico) if (q.activeSelf) coche = q.GetComponent<ai_simple>();
		Assert.False(coche.apaga);
		coche.transform.rotation = Quaternion.identity;
		// With the traffic car facing +z, the eyes point 1.5 units behind its centre. Meeting it
		// there stops it and turns light 0 on.
		MiraA(coche.transform.position - new Vector3(0, 0, 1.5f));
		Assert.True(coche.apaga);
		Assert.True(coche.luces[0].gameObject.activeSelf);
	}

	[Fact]
	public void A_met_post_is_knocked_loose_with_its_lamp_off_and_a_restart_stands_it_back()
	{
		// The race is set at night before it is built, so the post lamps start lit.
		home.denoche = true;
		Listo(0);
		var ojos = Carro.GetComponentInChildren(typeof(ojos_car)) as ojos_car;
		var postes = GameObject.Find("postes").transform;
		// One post met through its own collider, one through the collider two levels below it.
		var propio = postes.GetChild(0).GetComponent<fx_postes>();
		var abajo = postes.GetChild(2).GetComponent<fx_postes>();
		abajo.GetComponent<BoxCollider>().enabled = false;
		foreach (var p in new[] { propio, abajo })
		{
			// Each met post gets the eyes' mat_postes, becomes non-kinematic, and has its effect
			// hidden and its bulb turned to 0.
			MiraA(p.transform.position + new Vector3(0, 0, 0.3f));
			Assert.Same(ojos.mat_postes, p.renderer.sharedMaterial);
			Assert.False(p.rigidbody.isKinematic);
			Assert.False(p.target_fx.gameObject.activeSelf);
			Assert.Equal(0, p.target_bulbo.light.intensity);
		}
		Vector3 donde = abajo.transform.position;
		// The post is knocked aside and tipped 80 degrees so that the restart from menu item 1 has
		// something to undo.
		abajo.transform.position += new Vector3(3, 0, 1);
		abajo.transform.eulerAngles = new Vector3(0, 0, 80);
		MiraA(new Vector3(-50, 0, 0));
		AbreMenu();
		Pulsa(Item(1).texto2);
		Host.Run(0.5f);
		// The restart puts the post back at its place, upright and kinematic, with main's material
		// and its bulb at 4.
		Assert.True(donde == abajo.transform.position);
		Assert.Equal(0, abajo.transform.eulerAngles.z, 3);
		Assert.True(abajo.rigidbody.isKinematic);
		Assert.Same(main.mat_postes, abajo.renderer.sharedMaterial);
		Assert.Equal(4, abajo.target_bulbo.light.intensity);
	}

	[Fact]
	public void Water_drops_the_car_and_the_robots_and_they_come_back()
	{
		Listo(2);
		var camara = GameObject.Find("Camara").GetComponent<CamSmoothFollow>();
		var robot = main.robotcar[0].GetComponent<PlayerCar_Script>();
		var choque = Carro.GetComponent<collision_car>();
		Vector3 salida = Carro.GetComponent<PlayerCar_Script>().lastpunto, salidaRobot = robot.lastpunto;
		// Switches to camera view 1, so that the water's switch to view 0 and back can be seen.
		Pulsa(main.bcamera);
		Assert.Equal(1, camara.num_camara);
		// Slip smoke is switched on by hand, so its being off later shows that the water clears
		// it.
		choque.SlipPrefab.emit = true;
		var agua = GameObject.Find("agua").transform.position;
		MiraA(agua);
		robot.transform.position = agua + new Vector3(5, 0, -3);
		Host.Step();
		// In the water the camera drops to view 0, hides flecha2 and loses its target.
		Assert.Equal(0, camara.num_camara);
		Assert.False(camara.flecha2.renderer.enabled);
		Assert.Null(camara.target);
		Host.Run(0.8f);
		Assert.False(choque.SlipPrefab.emit || choque.fuego.emit);
		Assert.True(Hasta(() => camara.target, 2, false));
		Assert.True(camara.flecha2.renderer.enabled);
		// Within about 3 s the car is back within 2.6 units of its lastpunto, with the target, the
		// arrow and view 1 restored. The robot is back near its own lastpunto within 2 s more.
		Assert.InRange((Carro.transform.position - salida).magnitude, 0, 2.6f);
		Assert.Equal(1, camara.num_camara);
		Assert.True(Hasta(() => (robot.transform.position - salidaRobot).magnitude < 2.6f, 2, false));
	}

	[Fact]
	public void Tunnels_light_their_lamps_and_leaving_one_deep_down_resets_the_car()
	{
		Listo(0);
		var luces = GameObject.Find("Luces_tunel_map");
		var tunel = GameObject.Find("tunel");
		MiraA(tunel.transform.position);
		MiraA(new Vector3(-50, 0, 0));
		// Entering and leaving the tunnel at its own place leaves its lamps off. Entering again
		// turns them on.
		Assert.False(luces.activeSelf);
		MiraA(tunel.transform.position);
		Assert.True(luces.activeSelf);
		MiraA(new Vector3(-50, 0, 0));
		// Moved deep to y -40, the tunnel is entered and then left at the same depth. That turns
		// the lamps off and resets the car near 0, 2.1, 0.
		tunel.transform.position = new Vector3(-80, -40, 160);
		Carro.transform.position = new Vector3(-80, -40, 157);
		Host.Step();
		Carro.transform.position = new Vector3(-50, -40, 0);
		Host.Step();
		Assert.False(luces.activeSelf);
		Assert.InRange((Carro.transform.position - new Vector3(0, 2.1f, 0)).magnitude, 0, 0.2f);
	}

	[Fact]
	public void The_water_patch_retags_the_car_collider_while_inside()
	{
		Listo(0);
		var col = Carro.transform.Find("col_carro");
		// The car is set 3 units past the patch, so that its eyes, 3 units ahead, meet the patch
		// itself.
		MiraA(GameObject.Find("parche_agua").transform.position + new Vector3(0, 0, 3));
		Assert.Equal("col_carro2", col.tag);
		MiraA(new Vector3(-50, 0, 0));
		Assert.Equal("col_carro", col.tag);
	}
}

public class CameraArrowTests : RaceTest
{
	[Fact]
	public void The_camera_follows_the_car_and_its_button_switches_views_and_the_arrow_anchor()
	{
		Construye(1);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Host.Run(1);
		var camara = GameObject.Find("Camara");
		var flecha = GameObject.Find("flecha_sostenedor").GetComponent<flecha>();
		// The camera sits within half a unit of the car's pos_camara point, and the arrow follows
		// the car itself.
		Assert.InRange((camara.transform.position - Carro.transform.Find("pos_camara").position).magnitude, 0, 0.5f);
		Assert.Same(Carro, flecha.carro);
		Pulsa(main.bcamera);
		// After the camera button is pressed, the arrow follows pos_cam_flecha. After 1.5 s the
		// camera is within half a unit of a point 1.2 above the car. A second press puts the arrow
		// back on the car.
		Assert.Equal("pos_cam_flecha", flecha.carro.name);
		Host.Run(1.5f);
		Assert.InRange((camara.transform.position - (Carro.transform.position + Vector3.up * 1.2f)).magnitude, 0, 0.5f);
		Host.Run(0.5f);
		Pulsa(main.bcamera);
		Assert.Same(Carro, flecha.carro);
	}

	[Fact]
	public void The_arrow_rides_above_the_car_turns_the_minimap_points_at_the_next_checkpoint_and_turns_red_behind()
	{
		Construye(1);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Host.Run(0.1f);
		var flecha = GameObject.Find("flecha_sostenedor");
		var minimapa = GameObject.Find("minimapCamera");
		Carro.transform.eulerAngles = new Vector3(0, 20, 0);
		Host.Step();
		// The arrow sits exactly 4 units above the car, and the minimap camera takes the car's
		// yaw.
		Assert.True(Carro.transform.position + new Vector3(0, 4, 0) == flecha.transform.position);
		Assert.Equal(Carro.transform.eulerAngles.y, minimapa.transform.eulerAngles.y, 3);
		Vector3 hacia = (main.puntos[0].position - flecha.transform.position).normalized;
		// A dot product above 0.999 means the arrow points at checkpoint 0 within about 2.6
		// degrees.
		Assert.True(Vector3.Dot(flecha.transform.forward, hacia) > 0.999f);
		Assert.Equal(Color.green, flecha.renderer.material.GetColor("_Color"));
		// Turned round so that the checkpoint lies behind, the arrow turns from green to red.
		Carro.transform.eulerAngles = new Vector3(0, 180, 0);
		Host.Step();
		Assert.Equal(Color.red, flecha.renderer.material.GetColor("_Color"));
	}
}
