/*
 * Drives the multiplayer game type through Host's network calls. The test plays the server or a
 * client, hands in RPCs as though peers had sent them, and reads back the RPCs the scene sent
 * through Host.sentRPCs. The server case follows peers joining, getting their numbers, a single
 * start for everyone and the finish list. The other cases cover a client's own slot and menu, a
 * restart sent to all peers, and the messages shown on a disconnect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Mode 3 on the loopback stand-in: the test delivers the other peers' calls as the network would.</summary>
public class MultiTests : RaceTest
{
	/// <summary>
	/// This is the view ID of principal's own network view, and every RPC the tests hand in is
	/// addressed to it.
	/// </summary>
	NetworkViewID Vista => main.networkView.viewID;

	/// <summary>
	/// The lookup takes the last matching call, so a call sent more than once is judged by its
	/// latest send; it throws when no call of that name was sent.
	/// </summary>
	static RPCCall Enviada(string nombre) => Host.sentRPCs.Last(c => c.name == nombre);

	[Fact]
	public void The_server_waits_for_the_players_numbers_them_and_starts_everyone_once_then_lists_the_finishers()
	{
		Network.InitializeServer(4, 25000, false);
		home.numjugadores = 3;
		// Three players are expected: the server itself and the two peers that announce themselves
		// below. Until both have arrived, no player car exists, even after 2.5 s.
		Construye(3);
		Host.Step();
		Assert.Equal("waiting for the players...", main.informacion.guiText.text);
		Assert.False(main.hud_right.gameObject.activeSelf || main.velo.gameObject.activeSelf);
		Host.Run(2.5f);
		Assert.Null(Carro);

		Host.ReceiveRPC(Vista, "entre_mundo", Host.Peer(1), RPCMode.Server);
		var numero = Enviada("asigna_numero");
		Assert.Equal(Host.Peer(1), numero.target);
		// The first peer to arrive gets slot number 2, sent together with the view and a level
		// name.
		Assert.Equal(new object[] { Vista, 2, "nivel1" }, numero.args);
		// The last two players arrive within 0.1 s of each other: the race starts once.
		Host.Run(0.05f);
		Host.ReceiveRPC(Vista, "entre_mundo", Host.Peer(2), RPCMode.Server);
		Host.Run(2.2f);
		Assert.Single(Host.sentRPCs, c => c.name == "arranca_multiplayer");
		Assert.Equal(RPCMode.All, Enviada("arranca_multiplayer").mode);
		Assert.Equal(6, GameObject.Find("chekpoints").transform.childCount);
		// Only x and z are compared, so a car that settles vertically onto its slot still passes;
		// 0.01 is a 0.1-unit radius squared.
		Vector3 d = Carro.transform.position - main.sartpos[0];
		Assert.True(d.x * d.x + d.z * d.z < 0.01f);
		Assert.Same(Carro, main.robotcar[0]);
		var mio = Enviada("actualiza");
		Assert.Equal(RPCMode.AllBuffered, mio.mode);
		// The server's car announces its view ID, slot 0, the entered name and the colour; the
		// default white becomes (1, 1, 1). The call is buffered so peers that join later also
		// receive it.
		Assert.Equal(new object[] { Carro.networkView.viewID, 0, "TEST", new Vector3(1, 1, 1) }, mio.args);

		var suyo = (GameObject)Host.InstantiateFor(Host.Peer(1), main.carros[0], main.sartpos[2], Quaternion.identity);
		// This stands in for peer 1's own announcement of its car: slot 2, plate OTRO and a
		// colour.
		Host.ReceiveRPC(Vista, "actualiza", Host.Peer(1), RPCMode.AllBuffered, suyo.networkView.viewID, 2, "OTRO", new Vector3(0, 0, 1));
		Host.Step();
		Assert.Same(suyo, main.robotcar[2]);
		Assert.Equal("OTRO", suyo.GetComponent<PlayerCar_Script>().placa.text);
		Assert.Equal("LosOtros", suyo.name);
		Assert.Equal("Robot", suyo.tag);

		// With conduce false the local player stays still, so only the remote car is moved, and
		// only by the test.
		Assert.True(Hasta(() => main.el321.activeSelf && main.el321.guiText.text == "go", 6, false));
		var cheks = GameObject.Find("chekpoints").transform;
		// The remote car is placed on each of the first three checkpoints in turn, with 0.1 s to
		// register each one, which brings its currentWaypoint to 3.
		for (int i = 0; i < 3; i++)
		{
			suyo.transform.position = cheks.GetChild(i).position;
			Host.Run(0.1f);
		}
		Assert.Equal(3, suyo.GetComponent<PlayerCar_Script>().currentWaypoint);
		Assert.True(Hasta(() => MenuAbierto, 60));
		// The anchored pattern allows exactly one line, so only the driven local car has finished.
		// Times show two-digit minutes, two-digit seconds and one tenths digit.
		Assert.Matches(@"^1\. TEST  \d\d:\d\d:\d\n$", main.informacion.guiText.text);
		Assert.Equal("Next", main.tboton_esp.text);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void A_client_takes_its_number_and_level_starts_in_its_own_slot_and_cannot_choose_from_the_menu()
	{
		Host.JoinAsClient(2);
		Construye(3);
		Host.Step();
		// A client announces itself to the server alone.
		Assert.Equal(RPCMode.Server, Enviada("entre_mundo").mode);
		// This call comes from peer 0, the server; number 2 and nivel2 put this client in slot 2
		// on niveles[1].
		Host.ReceiveRPC(Vista, "asigna_numero", Host.Peer(0), RPCMode.Server, Vista, 2, "nivel2");
		Assert.Equal(2, main.mi_numero);
		Host.ReceiveRPC(Vista, "arranca_multiplayer", Host.Peer(0), RPCMode.All);
		Assert.Same(main.niveles[1], main.nivel);
		Vector3 d = Carro.transform.position - main.sartpos[2];
		Assert.True(d.x * d.x + d.z * d.z < 0.01f);
		// The car must face the first waypoint, shifted sideways along that waypoint's right axis
		// by its slot's pos_hor offset.
		Vector3 hacia = (main.puntos[0].position + main.pos_hor[2] * main.puntos[0].right - Carro.transform.position).normalized;
		Assert.True(Vector3.Dot(Carro.transform.forward, hacia) > 0.99f);
		Assert.Equal(2, Carro.GetComponent<PlayerCar_Script>().quiensoy);
		// The client's announcement carries its own number 2, not the server's 0.
		Assert.Equal(2, Enviada("actualiza").args[1]);

		var servidor = (GameObject)Host.InstantiateFor(Host.Peer(0), main.carros[0], main.sartpos[0], Quaternion.identity);
		Host.Step();
		Assert.Equal("LosOtros", servidor.name);
		Assert.Equal("Robot", servidor.tag);

		Host.Run(4);
		// On a client, the pause menu hides the first item and shows the second, so the client
		// cannot pick a level.
		Pulsa(main.bpausa.gameObject);
		Host.Run(1);
		Assert.False(Item(0).fondo.activeSelf);
		Assert.True(Item(1).fondo.activeSelf);
	}

	[Fact]
	public void Restart_goes_to_every_peer_and_rebuilds_the_run()
	{
		Network.InitializeServer(4, 25000, false);
		Construye(3);
		Assert.True(Hasta(() => main.comienza, 10, false));
		var antes = Carro;
		AbreMenu();
		Pulsa(Item(1).texto2);
		// The restart goes to every peer; comienza drops at once, and the race then starts again
		// with a new car.
		Assert.Equal(RPCMode.All, Enviada("reinicia_multi").mode);
		Assert.False(main.comienza);
		Assert.True(Hasta(() => main.comienza, 10, false));
		Assert.NotSame(antes, Carro);
		// Unity's bool conversion of a destroyed object is false, so this proves the old car was
		// destroyed.
		Assert.False(antes);
		// Six checkpoints after the restart show that the old set was replaced, not added to.
		Assert.Equal(6, GameObject.Find("chekpoints").transform.childCount);
	}

	[Fact]
	public void Lost_peers_are_told_on_screen_for_2_s_and_a_gone_player_leaves_no_calls_or_objects()
	{
		Network.InitializeServer(4, 25000, false);
		Construye(3);
		Host.Step();
		var suyo = (GameObject)Host.InstantiateFor(Host.Peer(1), main.carros[0], main.sartpos[1], Quaternion.identity);
		// Peer 1 is the sender of this buffered call, so there is a buffered entry for the
		// disconnect handler to remove.
		Host.ReceiveRPC(Vista, "actualiza", Host.Peer(1), RPCMode.AllBuffered, suyo.networkView.viewID, 1, "OTRO", Vector3.zero);
		Host.Broadcast("OnPlayerDisconnected", Host.Peer(1));
		Assert.Equal("Player disconnected from: 127.0.0.1:25001", main.guiText.text);
		Assert.False(suyo);
		Assert.DoesNotContain(Host.bufferedRPCs, c => c.sender == Host.Peer(1));
		// The message clears after 2 s; 2.1 s leaves a margin for frame steps.
		Host.Run(2.1f);
		Assert.Equal("", main.guiText.text);

		Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
		Assert.Equal("This SERVER OR CLIENT has disconnected from a server", main.guiText.text);
		// The later message replaces the earlier one, and a single 2.1 s wait then clears it.
		Host.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		Assert.Equal("Could not connect to server: ConnectionFailed", main.guiText.text);
		Host.Run(2.1f);
		Assert.Equal("", main.guiText.text);
	}
}
