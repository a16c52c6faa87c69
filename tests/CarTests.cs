/*
 * Runs whole races built by RaceTest and checks the car scripts only through what the scene shows.
 * Each test builds a race of one kind with Construye and runs game time with Host.Step, Host.Run
 * or Hasta. It feeds input through Host (axes, keys, tilt or touches) or moves cars and obstacles
 * by hand, then asserts on wheel torques and steering, gears, lights, buttons and positions. The
 * player's car, the robot cars and the ai_simple traffic cars are tested in separate classes.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests : RaceTest
{
	/// <summary>
	/// Builds the race, waits up to 10 s of game time for main.comienza and runs half a second
	/// more. The car it returns is already under the player's control.
	/// </summary>
	PlayerCar_Script Listo(int tipo)
	{
		Construye(tipo);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Host.Run(0.5f);
		return Carro.GetComponent<PlayerCar_Script>();
	}

	/// <summary>
	/// A brake or reverse light counts as on when its renderer is enabled.
	/// </summary>
	static bool Encendida(GameObject luz) => luz.renderer.enabled;

	[Fact]
	public void The_keyboard_steers_drives_brakes_reverses_and_lets_go()
	{
		var s = Listo(0);
		Host.SetAxis("Horizontal", 1);
		Host.SetAxis("Vertical", 1);
		Host.Run(2);
		Assert.Equal(10, s.FrontLeftWheel.steerAngle);
		// Motor torque is the engine torque divided by the current gear's ratio. For example, 600
		// with a ratio of 2 gives 300 on each front wheel.
		Assert.Equal(s.EngineTorque / s.GearRatio[s.CurrentGear], s.FrontRightWheel.motorTorque, 3);
		Assert.True(Carro.rigidbody.velocity.magnitude > 3);
		// Full right steering for 2 s must have turned the car between 1 and 180 degrees about y.
		Assert.InRange(Carro.transform.eulerAngles.y, 1, 180);

		Host.KeyDown("space");
		Host.Step();
		// Space puts 600 of brake torque on the back wheels and lights luces_freno 0 and 1, and
		// letting go clears both.
		Assert.Equal(600, s.backLeft.brakeTorque);
		Assert.True(Encendida(s.luces_freno[0]) && Encendida(s.luces_freno[1]));
		Host.KeyUp("space");
		Host.Step();
		Assert.Equal(0, s.backLeft.brakeTorque);
		Assert.False(Encendida(s.luces_freno[0]));

		Host.SetAxis("Horizontal", 0);
		Host.SetAxis("Vertical", -1);
		Host.Step();
		// Reversing while still rolling forward first brakes with 600. Only once the front wheel
		// turns backwards does the brake drop to 0 and luces_freno 2 and 3 light.
		Assert.Equal(600, s.backLeft.brakeTorque);
		Assert.True(Hasta(() => s.FrontLeftWheel.rpm < 0, 10, false));
		Assert.Equal(0, s.backLeft.brakeTorque);
		Assert.True(Encendida(s.luces_freno[2]) && Encendida(s.luces_freno[3]));

		Host.SetAxis("Vertical", 0);
		Host.KeyUp("down");
		Host.Step();
		Assert.Equal(0, s.FrontLeftWheel.motorTorque);
		Assert.False(Encendida(s.luces_freno[2]) || Encendida(s.luces_freno[0]));
	}

	[Fact]
	public void On_a_device_the_tilt_steers_and_held_touches_drive_or_brake()
	{
		Host.SetDevice(true, 2, 512);
		var s = Listo(0);
		// A sideways tilt of 0.5 steers 10 degrees, and a held touch on the right side of the
		// screen (x 900) drives.
		Host.SetAcceleration(new Vector3(0.5f, 0, 0));
		Host.SetTouches(new Touch { position = new Vector2(900, 300), phase = TouchPhase.Stationary });
		Host.Run(2.5f);
		Assert.Equal(10, s.FrontLeftWheel.steerAngle, 3);
		Assert.True(s.FrontLeftWheel.motorTorque > 0);
		Assert.True(Carro.rigidbody.velocity.magnitude > 10);
		Host.SetTouches(new Touch { position = new Vector2(900, 300), phase = TouchPhase.Ended });
		Host.Step();
		Assert.Equal(0, s.FrontLeftWheel.motorTorque);
		// A held touch on the left (x 100) brakes the back wheels with 600. Two steps later the
		// same tilt steers 20 degrees.
		Host.SetTouches(new Touch { position = new Vector2(100, 300), phase = TouchPhase.Stationary });
		Host.Step();
		Assert.Equal(600, s.backRight.brakeTorque);
		Host.Step();
		Assert.Equal(20, s.FrontLeftWheel.steerAngle, 3);
		Host.SetTouches(new Touch { position = new Vector2(100, 300), phase = TouchPhase.Ended });
		Host.Step();
		Assert.Equal(0, s.backRight.brakeTorque);
	}

	[Fact]
	public void Gears_shift_up_and_down_and_the_engine_pitch_follows_the_rpm()
	{
		var s = Listo(0);
		float pitch = s.audio.pitch;
		int cambios = 0, maxima = 0;
		// Each time the engine pitch changes, it must equal 0.2 plus a three-thousandth of the
		// engine rpm, capped at 2. Engine rpm is the mean front wheel rpm times the current gear
		// ratio: 1500 rpm gives 0.7, and 6000 rpm gives 2.2, which is capped to 2. The loop ends
		// once second gear (index 1) is reached and records the highest gear seen.
		Assert.True(Hasta(() =>
		{
			if (s.audio.pitch != pitch)
			{
				pitch = s.audio.pitch;
				float rpm = (s.FrontLeftWheel.rpm + s.FrontRightWheel.rpm) * 0.5f * s.GearRatio[s.CurrentGear];
				Assert.Equal(Math.Min(0.2f + Math.Abs(rpm) / 3000, 2), pitch, 3);
				cambios++;
			}
			maxima = Math.Max(maxima, s.CurrentGear);
			return s.CurrentGear >= 1;
		}, 20));
		Assert.True(cambios > 5);
		Host.SetAxis("Vertical", 0);
		Host.KeyDown("space");
		// With the throttle off and space held, the gearbox must fall back below the highest gear
		// reached.
		Assert.True(Hasta(() => s.CurrentGear < maxima, 20, false));
	}

	[Fact]
	public void A_stuck_car_shows_the_reset_button_which_puts_it_on_the_nearest_waypoint()
	{
		var s = Listo(0);
		// Tilted and left in place, the car counts as stuck. The reset button must not show before
		// 6 s of game time.
		Carro.transform.position = new Vector3(3, 1, 57);
		Carro.transform.eulerAngles = new Vector3(10, 30, 5);
		Assert.True(Hasta(() => main.bcar.activeSelf, 10, false));
		Assert.True(Time.time > 6);
		Pulsa(main.bcar);
		Assert.False(main.bcar.activeSelf);
		// The reset sets the car near 0, 2.1, 60 and levels it, with x and z rotation back to
		// zero.
		Assert.InRange((Carro.transform.position - new Vector3(0, 2.1f, 60)).magnitude, 0, 0.2f);
		Assert.Equal(0, Carro.transform.eulerAngles.x, 3);
		Assert.Equal(0, Carro.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void In_a_race_the_reset_goes_back_to_the_last_checkpoint_facing_the_next()
	{
		var s = Listo(1);
		Assert.True(Hasta(() => main.hud_left.text.EndsWith("1/6"), 10));
		Host.SetAxis("Vertical", 0);
		Carro.transform.position = new Vector3(60, 1, 150);
		Carro.rigidbody.velocity = Vector3.zero;
		Assert.True(Hasta(() => main.bcar.activeSelf, 5, false));
		Pulsa(main.bcar);
		// Only the horizontal distance to checkpoint 0 is checked, within 2.5 units. A dot product
		// above 0.95 means the car faces checkpoint 1 within about 18 degrees.
		Vector3 d = Carro.transform.position - main.puntos[0].position;
		Assert.InRange(new Vector3(d.x, 0, d.z).magnitude, 0, 2.5f);
		Vector3 hacia = (main.puntos[1].position - Carro.transform.position).normalized;
		Assert.True(Vector3.Dot(Carro.transform.forward, hacia) > 0.95f);
	}
}

public class RobotTests : RaceTest
{
	/// <summary>
	/// Builds race kind 2, waits for main.comienza and returns the script of the first robot car.
	/// </summary>
	PlayerCar_Script Robot()
	{
		Construye(2);
		Assert.True(Hasta(() => main.comienza, 10, false));
		return main.robotcar[0].GetComponent<PlayerCar_Script>();
	}

	[Fact]
	public void Robots_drive_their_lane_and_count_only_their_own_next_checkpoint()
	{
		var r = Robot();
		Host.Run(3);
		// After 3 s the robot must be 10 units past its start in z or have counted a checkpoint.
		Assert.True(r.transform.position.z > main.sartpos[1].z + 10 || r.currentWaypoint > 0);
		int antes = r.currentWaypoint;
		// Teleporting onto checkpoint 4 must not count, but teleporting onto its own next
		// checkpoint counts exactly one.
		r.transform.position = main.puntos[4].position;
		Host.Run(0.1f);
		Assert.Equal(antes, r.currentWaypoint);
		r.transform.position = main.puntos[antes].position;
		Host.Run(0.1f);
		Assert.Equal(antes + 1, r.currentWaypoint);
	}

	[Fact]
	public void A_robot_at_speed_brakes_before_a_sharp_turn()
	{
		Construye(2);
		Host.Step();
		// The checkpoint after the first one turns sharply right, as the robots read it at their Start.
		main.puntos[1].position += new Vector3(60, 0, -50);
		Assert.True(Hasta(() => main.comienza, 10, false));
		var r = main.robotcar[0].GetComponent<PlayerCar_Script>();
		Assert.Equal(0, r.backLeft.brakeTorque);
		// Sets the robot at 25 units a second along its heading, so that the sharp turn ahead
		// calls for 800 of brake torque within 0.3 s.
		r.rigidbody.velocity = r.transform.forward * 25;
		Assert.True(Hasta(() => r.backLeft.brakeTorque == 800, 0.3f, false));
		Assert.True(r.luces_freno[0].renderer.enabled);
	}

	[Fact]
	public void A_feeler_meeting_layer_10_or_14_swerves()
	{
		var r = Robot();
		Host.Run(0.5f);
		var obstaculo = GameObject.Find("obstaculo14");
		// Setting obstaculo14 15 units straight ahead must turn the front wheels to 12.5 degrees,
		// one way or the other, within a second.
		obstaculo.transform.position = r.transform.position + r.transform.forward * 15;
		Assert.True(Hasta(() => Math.Abs(r.FrontLeftWheel.steerAngle) == 12.5f, 1, false));
	}

	[Fact]
	public void A_stuck_robot_backs_up_for_a_second_then_respawns_at_its_last_checkpoint()
	{
		var r = Robot();
		// Away from the other cars, so that no rear-end hit gives it back its torque.
		r.transform.position = new Vector3(-40, 1, 60);
		// With no engine torque the robot cannot move, so it is taken as stuck and lights reverse
		// light 2 with no forward torque.
		r.EngineTorque = 0;
		r.lastpunto = new Vector3(-30, 1, 100);
		Assert.True(Hasta(() => r.luces_freno[2].renderer.enabled, 3, false));
		Assert.True(r.FrontLeftWheel.motorTorque <= 0);
		bool apagadas = false;
		Assert.True(Hasta(() =>
		{
			apagadas |= !r.luces_freno[2].renderer.enabled;
			Vector3 d = r.transform.position - r.lastpunto;
			// The reverse light must go out at some point, and the robot must end within about 2.1
			// units (the square root of 4.5) of lastpunto horizontally.
			return apagadas && d.x * d.x + d.z * d.z < 4.5f;
		}, 3, false));
	}
}

public class TrafficTests : RaceTest
{
	/// <summary>
	/// Builds race kind 1, expects 4 traffic cars and returns the first one within 150 units of the
	/// camera, or null if there is none.
	/// </summary>
	ai_simple Visible()
	{
		Construye(1);
		Host.Step();
		var trafico = Trafico;
		Assert.Equal(4, trafico.Count);
		foreach (GameObject q in trafico) if ((q.transform.position - main.camara.position).magnitude < 150) return q.GetComponent<ai_simple>();
		return null;
	}

	[Fact]
	public void Traffic_parks_then_drives_over_the_ground_from_waypoint_to_waypoint_a_collision_stops_it_and_a_hidden_car_drives_once_seen()
	{
		var a = Visible();
		Vector3 inicio = a.transform.position;
		var primero = a.proximo;
		Host.Run(2.2f);
		// For its first 2.2 s the traffic car stays parked within half a unit, with light 0 off.
		Assert.True((a.transform.position - inicio).magnitude < 0.5f);
		Assert.False(a.luces[0].gameObject.activeSelf);
		Assert.True(Hasta(() => a.proximo != primero, 15, false));
		// Once it has driven on, it rides at height 0.9 over the ground, and its new target is one
		// of the previous waypoint's targets.
		Assert.Equal(0.9f, a.transform.position.y, 1);
		Assert.Contains(a.proximo.transform, primero.target);
		Assert.False(a.apaga);
		Carro.transform.rotation = a.transform.rotation;
		// Setting the player's car 3.5 units ahead, facing the same way, stops the traffic car.
		Carro.transform.position = a.transform.position + a.transform.forward * 3.5f;
		Host.Step();
		Assert.True(a.apaga);

		// The hidden car is the first inactive one. Setting the player's car 20 units behind it
		// activates it within a second; 3 s away hides it again; coming back lets it drive on to
		// its next waypoint.
		var oculto = Trafico.Cast<GameObject>().First(q => !q.activeSelf).GetComponent<ai_simple>();
		var siguiente = oculto.proximo;
		Vector3 lejos = Carro.transform.position, cerca = oculto.transform.position - oculto.transform.forward * 20;
		Carro.transform.position = cerca;
		Host.Run(1);
		Assert.True(oculto.gameObject.activeSelf && oculto.apaga);
		Carro.transform.position = lejos;
		Host.Run(3);
		Assert.False(oculto.gameObject.activeSelf);
		Carro.transform.position = cerca;
		Assert.True(Hasta(() => oculto.proximo != siguiente, 15, false));
	}

	[Fact]
	public void An_obstacle_ahead_stops_it_and_no_ground_sends_it_back()
	{
		var a = Visible();
		Vector3 inicio = a.transform.position;
		Host.Run(3);
		Assert.False(a.apaga);
		// Setting obstaculo10 8 units ahead stops the car within a second and turns light 0 on.
		// Setting it away lets the car start again.
		GameObject.Find("obstaculo10").transform.position = a.transform.position + a.transform.forward * 8;
		Assert.True(Hasta(() => a.apaga, 1, false));
		Assert.True(a.luces[0].gameObject.activeSelf);
		GameObject.Find("obstaculo10").transform.position = new Vector3(-80, 1, 200);
		Assert.True(Hasta(() => !a.apaga, 10, false));

		// Lifted 20 units off the ground, the car must be back within half a unit of its start,
		// summing x and z, within a second.
		a.transform.position += new Vector3(0, 20, 0);
		Assert.True(Hasta(() => Math.Abs(a.transform.position.x - inicio.x) + Math.Abs(a.transform.position.z - inicio.z) < 0.5f, 1, false));
	}
}
