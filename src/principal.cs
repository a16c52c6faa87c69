/*
 * Runs one race scene, from setup through countdown, race and result, for the game modes chosen by
 * home.tipo_juego: 0 with only a speed readout, 1 "Countdown", 2 "Be the First" against three
 * robot cars, and 3 over the network. Start finds the scene containers, lays ground lights under
 * lamp posts and calls inicia, which builds checkpoints with busca2, places the cars and ambient
 * objects, and then starts the arranco countdown or the network handshake. While racing,
 * FixedUpdate culls far objects and refreshes the HUD through actualiza_HUD and miposicion.
 * siguiente and gameover end a run, and restart or reinicia_multi reset the shared flags
 * (comienza, llegue, currentCheq, delay_culling) before calling inicia again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class principal : MonoBehaviour {
	
	
	/// <summary>
	/// inicia picks a clip with Random.Range(0,4), so this array needs at least four entries when
	/// music is on.
	/// </summary>
	public AudioClip[] canciones;
	public GameObject luz_noche;
	public GameObject luz_dia;
	public Material[] mat_dia; 
	/// <summary>
	/// Whole seconds allowed for the current checkpoint in mode 1; siguiente recomputes it from
	/// tiempos and the distance.
	/// </summary>
	int timecheck=10;
	public GameObject el321;
	public Camera minimapcamera;
	/// <summary>
	/// Set true when the run ends; FixedUpdate then stops refreshing the HUD.
	/// </summary>
	public bool llegue = false;
	public GUIText hud_right,hud_left,velo;
	public Material[] materiales;
	public GameObject luz_postes_fx;
	public GameObject luz_postes_abajo;
	public GameObject bulbo;
	/// <summary>
	/// Ambient objects spawned along the waypoints by inicia; each needs an ai_simple component.
	/// </summary>
	public GameObject[] prefab;
	/// <summary>
	/// Car prefabs: home.current_carro picks the player's car and robots pick at random; each needs
	/// PlayerCar_Script and a child named "body".
	/// </summary>
	public GameObject[] carros;
	public GameObject chek_prefab;
	/// <summary>
	/// Index into puntos of the checkpoint the player is heading for; reset to 0 by both restart
	/// paths.
	/// </summary>
	public int currentCheq = 0;
	public bool comienza=false,hayHumo=true;
	public Transform camara;
	public bool DeDia = true;
	public AudioClip start,pulsa,victoria;
	/// <summary>
	/// Beep threshold for mode 1. When the remaining time drops below it, it falls by one and a
	/// beep plays; with 2.9 s left and a value of 3, one beep plays and it becomes 2.
	/// </summary>
	int bol_sonido=3;
	System.Array edificios;

	GameObject edificiosContainer;
	int[] lightindices;
	
	System.Array carrera;

	GameObject waypointContainer;
	public GameObject nivel;

	public GameObject[] niveles;

	public string level="";
	public Transform[] puntos;
	
	GameObject PostesContainer;
	System.Array postes,deco;
	
	
	GameObject BulbosContainer;
	System.Array bulbos;
	ArrayList fakes_coches;
	ArrayList los_cheks;

	bool para=false;
	int indice=0;
	int cuantos=0;
	
	GameObject hand;
	GameObject chekpoints;
	object children;
	
	/// <summary>
	/// Waits on realtimeSinceStartup instead of WaitForSeconds, so the wait still ends while
	/// Time.timeScale is 0. It yields once per frame and stores its start in lastInterval.
	/// </summary>
	public IEnumerator waitasec(float q){
		
		lastInterval = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < lastInterval + q)
			yield return null;
	}

	public void Awake(){
	}

	public void Start(){
		
		// modalidad is only read when gameover builds the share message.
		if (home.tipo_juego==1) modalidad = "Countdown";
		if (home.tipo_juego==2) modalidad = "Be the First";
		
		minimapcamera.active = false;
		velo.active = false;
		hud_right.active = false;
		hud_left.active = false;
		bcar.active = false;
		bcamera.active = false;
		
		float ancho = Screen.width;
		float alto = Screen.height;
		Rect rect_mapa = minimapcamera.rect;
		// At 4:3 the aspect is 1.3333 and x stays 0.8. At 16:9 (1.7778) x becomes about 0.844,
		// which moves the minimap right on wider screens.
		rect_mapa.x = 0.8f + (ancho/alto - 1.3333f)/10;
		minimapcamera.rect = rect_mapa;
		
		fakes_coches = new ArrayList();
		los_cheks = new ArrayList();
		
		Application.targetFrameRate = 60;
		
		// These lookups need objects with exactly these names in the scene, or later member access
		// fails.
		hand = GameObject.Find("flecha_sostenedor");
		hand.active = true;
		luces_tunel = GameObject.Find("Luces_tunel_map");
		chekpoints = GameObject.Find("chekpoints");
		waypointContainer = GameObject.Find("tr0");
		PostesContainer = GameObject.Find("postes");
		BulbosContainer = GameObject.Find("_bulbos");
		
		// GetComponentsInChildren includes the container's own Transform. That is why the deco
		// loops skip the object named "decoracion".
		pfake = waypointContainer.GetComponentsInChildren(typeof(Transform));
		postes = PostesContainer.GetComponentsInChildren(typeof(Transform));
		deco = GameObject.Find("decoracion").GetComponentsInChildren(typeof(Transform));
		
		// For each post tagged POSTES, each effect anchor is moved under the post and gets a
		// ground light. The light is cast down onto layer 11 and laid 0.05 above the hit point,
		// facing along the surface. If the ray misses, the light stays at the anchor, unparented.
		foreach (Transform tr in postes) {
			if (tr.tag=="POSTES"){
				if (tr.GetComponent<fx_postes>().target_fx) {
					tr.GetComponent<fx_postes>().target_fx.parent = tr;
					Transform luz = ((GameObject) Instantiate(luz_postes_abajo, tr.GetComponent<fx_postes>().target_fx.position, Quaternion.identity)).transform;
					if (Physics.Raycast(luz.position, new Vector3(0, -1, 0), out rcHit, Mathf.Infinity, 1 << 11)){
						// The cross product of this object's right axis and the ground normal
						// gives a forward vector along the surface. It is zero when the two are
						// parallel, and then the rotation is skipped.
						dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
						if (dirForward != Vector3.zero) luz.transform.rotation = Quaternion.LookRotation(dirForward, rcHit.normal);
						luz.transform.position = rcHit.point + new Vector3(0, 0.05f, 0);
						luz.parent = tr.GetComponent<fx_postes>().target_fx;
					}
				}
				if (tr.GetComponent<fx_postes>().target_fx2) {
					tr.GetComponent<fx_postes>().target_fx2.parent = tr;
					Transform luz2 = ((GameObject) Instantiate(luz_postes_abajo, tr.GetComponent<fx_postes>().target_fx2.position, Quaternion.identity)).transform;
					if (Physics.Raycast(luz2.position, new Vector3(0, -1, 0), out rcHit, Mathf.Infinity, 1 << 11)){
						dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
						if (dirForward != Vector3.zero) luz2.transform.rotation = Quaternion.LookRotation(dirForward, rcHit.normal);
						luz2.transform.position = rcHit.point + new Vector3(0, 0.05f, 0);
						luz2.parent = tr.GetComponent<fx_postes>().target_fx2;
					}
				}
			}
		}
		
		// By day the bulb and the post effects are hidden and bulbos is never filled; the
		// night-only bulb culling in FixedUpdate matches this.
		if (!home.denoche){
			bulbo.active = false;
			foreach (Transform tr in postes) {
				if (tr.tag=="POSTES"){
					if (tr.GetComponent<fx_postes>().target_fx) tr.GetComponent<fx_postes>().target_fx.active = false;
					if (tr.GetComponent<fx_postes>().target_fx2) tr.GetComponent<fx_postes>().target_fx2.active = false;
				}
			}
		} else bulbos = BulbosContainer.GetComponentsInChildren(typeof(Transform));
		
		StartCoroutine(inicia());
	}
	
	/// <summary>
	/// Rank is 1 plus the number of rivals counted as ahead. A rival is ahead if its
	/// currentWaypoint is past currentCheq or it has finished. Otherwise both are compared by
	/// squared distance to puntos[currentCheq]: player 40 away and rival 30 away counts the rival
	/// as ahead. Empty robotcar slots are skipped.
	/// </summary>
	public void miposicion(){
		if (comienza){
			mipos = 1;
			Vector3 distancia = puntos[currentCheq].position - PlayerCar.transform.position;
			for (int i=0;i<4;i++){
				if (robotcar[i]){
					PlayerCar_Script rival = robotcar[i].GetComponent<PlayerCar_Script>();
					if (currentCheq < rival.currentWaypoint || rival.llegue) mipos++;
					else {
						Vector3 distancia_rival = puntos[currentCheq].position - robotcar[i].transform.position;
						if (distancia.sqrMagnitude > distancia_rival.sqrMagnitude) mipos++;
					}
				}
			}
			// Only ranks 1 to 4 have text; any other value keeps the previous spos.
			if (mipos==1) spos = "1st";
			if (mipos==2) spos = "2nd";
			if (mipos==3) spos = "3rd";
			if (mipos==4) spos = "4th";
		} else spos = "";
	}

	/// <summary>
	/// Sets up a run; called from Start, restart and reinicia_multi, so every field it touches must
	/// tolerate a second pass.
	/// </summary>
	public IEnumerator inicia(){
		
		if (home.musica){
			audio.clip = canciones[Random.Range(0,4)];
			audio.Play();
		}
		
		ensena_clasif=false;
		clasificacion="";
		bol_sonido=3;
		
		// The fade overlay is made fully opaque while the scene is rebuilt, and a fadeout later
		// clears it.
		Color temp = negro.guiTexture.color;
		temp.a = 1;
		negro.guiTexture.color = temp;
		
		hand.active = true;
		// Parks the arrow out of view until flecha.arranca runs.
		hand.transform.localPosition = new Vector3(0,-500,0);
		
		int puestoA = Random.Range(0,4);
		int puestoB = Random.Range(0,4);

		// Lateral lane offsets along puntos[0].right: slots 0 and 2 sit 2 units left, slots 1 and
		// 3 sit 2 units right.
		pos_hor[0] = -2;
		pos_hor[1] = 2;
		pos_hor[2] = -2;
		pos_hor[3] = 2;
		
		int cont = 0;
		
		bcar.active=true;
		bcamera.active=true;
		hud_right.active = true;
		hud_left.active = true;
		velo.active=true;
		minimapcamera.active = true;
			// Mode 0 hides the timer and position HUD and starts at prac_inicio[0]. busca2 is not
			// called, so no checkpoint markers are built here.
			if (home.tipo_juego==0) {
				hud_right.active = false;
				hud_left.active = false;
				hayHumo = false;
				sartpos[0] = prac_inicio[0].position;
				pos_hor[0] =0;
				} else {
			
			level = niveles[home.current_level].name;
			// busca2 reads Level_constructor from nivel, so nivel has to be found before it runs.
			nivel = GameObject.Find(level);
				
			
			if (home.tipo_juego==1) {
				sartpos[0] = prac_inicio[0].position;
				pos_hor[0] =0;
				busca2();
				// Overrides the prac_inicio start: the car sits 30 units along puntos[0].forward
				// and 0.5 below it, in the centre lane.
				sartpos[0] = puntos[0].position+new Vector3(0,-0.5f,0)+30*puntos[0].forward;
			} else if (home.tipo_juego!=3) {
				
				busca2();
				// Two rows of two, 24 and 31 units ahead of puntos[0]; slot 1, for example, is 24
				// forward and 2 to the right.
				sartpos[0] = puntos[0].position+new Vector3(0,-0.5f,0)+24*puntos[0].forward+pos_hor[0]*puntos[0].right;
				sartpos[1] = puntos[0].position+new Vector3(0,-0.5f,0)+24*puntos[0].forward+pos_hor[1]*puntos[0].right;
				sartpos[2] = puntos[0].position+new Vector3(0,-0.5f,0)+31*puntos[0].forward+pos_hor[2]*puntos[0].right;
				sartpos[3] = puntos[0].position+new Vector3(0,-0.5f,0)+31*puntos[0].forward+pos_hor[3]*puntos[0].right;
				
				// Swaps two random start slots so the player does not always start in the same
				// place. When puestoA equals puestoB nothing changes. pos_hor is swapped in the same
				// way so each slot keeps its lateral offset for the LookAt below.
				var temp2 = sartpos[puestoA];
				sartpos[puestoA] = sartpos[puestoB];
				sartpos[puestoB] = temp2;
				
				var temp22 = pos_hor[puestoA];
				pos_hor[puestoA] = pos_hor[puestoB];
				pos_hor[puestoB] = temp22;
				

				// Robots take slots 1 to 3 after the swap, so the player keeps slot 0, wherever
				// the swap moved it. Any robot from the previous run is destroyed first.
				for (var i=0; i<3; i++){
					Destroy(robotcar[i]);
					
					robotcar[i] = (GameObject) Instantiate(carros[Random.Range(0, carros.Length)], sartpos[i+1], Quaternion.identity);
					robotcar[i].transform.tag="Robot";
					robotcar[i].GetComponent<PlayerCar_Script>().Es_Robot = true;
					robotcar[i].GetComponent<PlayerCar_Script>().nivel = nivel;
					//variacion de color
					robotcar[i].transform.Find("body").renderer.material.color = new Color(Random.value, Random.value, Random.value, 1f);
					// If the downward ray hits layer 11, the car is put 1 unit above the ground
					// and turned to face puntos[0] shifted by its own lane offset. On a miss it
					// keeps sartpos and identity rotation.
					if (Physics.Raycast(robotcar[i].transform.position,new Vector3(0, -1, 0),out rcHit, Mathf.Infinity, 1 << 11)){
     
				        dirForward = Vector3.Normalize(Vector3.Cross(robotcar[i].transform.right, rcHit.normal));
						if (dirForward != Vector3.zero) {
							robotcar[i].transform.position = rcHit.point + new Vector3(0, 1, 0);
							robotcar[i].transform.LookAt(puntos[0].transform.position+pos_hor[i+1]*puntos[0].right);
						}
						
					}
					robotcar[i].GetComponent<PlayerCar_Script>().pos_hor = pos_hor[i+1];
					
				}
				
			}
			
		}
			// In mode 3 the HUD stays hidden and no local car is made; arranca_multiplayer creates
			// the cars once every player has arrived.
			if (home.tipo_juego==3){
			bcar.active=false;
			bcamera.active=false;
			hud_right.active = false;
			hud_left.active = false;
			velo.active=false;
			minimapcamera.active = false;
			informacion.guiText.text ="waiting for the players...";
			StartCoroutine(informacion.GetComponent<fx_321>().enciende());
			
			}else {
		
			// The player's car is recreated on each run, so references to the old instance stop
			// being valid.
			Destroy(PlayerCar);
			
			PlayerCar = (GameObject) Instantiate(carros[home.current_carro], sartpos[0], Quaternion.identity);
			PlayerCar.transform.name = "PlayerCar";
			PlayerCar.GetComponent<PlayerCar_Script>().nivel = nivel;
			
			PlayerCar.transform.Find("body").renderer.material.color = home.current_color;
			
			if (Physics.Raycast(PlayerCar.transform.position,new Vector3(0, -1, 0),out rcHit, Mathf.Infinity, 1 << 11)){
     
				dirForward = Vector3.Normalize(Vector3.Cross(PlayerCar.transform.right, rcHit.normal));
				if (dirForward != Vector3.zero) {
					PlayerCar.transform.position = rcHit.point + new Vector3(0, 1, 0);
					PlayerCar.transform.LookAt(puntos[0].transform.position+pos_hor[0]*puntos[0].right);
				}
				}
			}
			
			//quitar las personas
			
			for (int i=0;i<fakes_coches.Count;i++){
				// Ambient objects from the previous run are always destroyed, but they are only
				// respawned outside mode 3.
				Destroy((Object)fakes_coches[i]);
			}
			
			if (home.tipo_juego!=3){
			fakes_coches=new ArrayList();
			
			// cont counts waypoints, the container itself included. Each time it reaches 5 (15 in
			// mode 2) one object spawns, unless the waypoint is named "90", which only resets the
			// count. Each chosen waypoint needs an adonde child with a non-empty target array,
			// whose random pick becomes the object's proximo.
			foreach (Transform tr in pfake) {
				
				
				//hace que no aparezca en todos los postes
				cont++;
				int intervalo = 5;
				if (home.tipo_juego==2) intervalo = 15;
				if (cont==intervalo){
					
					if (tr.name!="90"){
					cont=0;
						GameObject temporal = (GameObject) Instantiate(prefab[Random.Range(0, prefab.Length)],tr.position+new Vector3(0,-0.05f,0),Quaternion.identity);
						fakes_coches.Add(temporal); 
						adonde dir_target = (adonde) tr.gameObject.GetComponentInChildren(typeof(adonde));
						
						int index = Random.Range(0,dir_target.target.Length);
						
						Transform target = dir_target.target[index];
						
						temporal.GetComponent<ai_simple>().proximo = (adonde) target.gameObject.GetComponentInChildren(typeof(adonde));
						
					} else {
						cont = 0;
						
					}
					
				}
				
			}
			
			}
			
			// Lets FixedUpdate start culling; both restart paths set it back to true.
			delay_culling = false;
			
			// Undoes the pause that restart paths and pausa leave behind.
			Time.timeScale = 1;
        	AudioListener.pause = false;
		
			// Mode 0 skips the countdown and starts the player car with EsCarrera false.
			if (home.tipo_juego==0){
				
				yield return new WaitForSeconds(0.2f);
				StartCoroutine(fadeout());

				hand.transform.renderer.enabled=false;
				
				hand.GetComponent<flecha>().arranca();
				
				PlayerCar.GetComponent<PlayerCar_Script>().EsCarrera = false;
				
				llegue = false;
				comienza = true;
				
				PlayerCar.GetComponent<PlayerCar_Script>().arranca();

	
			} else {
			
			if (home.tipo_juego==3){
				
				// The slot defaults to 0 until asigna_numero arrives from the server.
				cuantos_llegaron=0;
				mi_numero=0;
				
				StartCoroutine(fadeout3());
				
				
				cuantos_llegaron=0;
				// With no further connections allowed, the peer set stays fixed once a race
				// starts.
				Network.maxConnections = 0;
				networkView.RPC("entre_mundo", RPCMode.Server);
				
				
			} else {
			
			// Modes 1 and 2 start timing here. arranco is started by name so that
			// StopCoroutine("arranco") can cancel it.
			ahora = Time.time;	
			
			timecheck = (int)tiempos[0];
			actualiza_HUD();
			
			StartCoroutine("arranco");
			}
			
			}
	}
	
	/// <summary>
	/// On the server each call raises cuantos_llegaron, and the caller gets that count as its slot
	/// number together with the level name.
	/// </summary>
	[RPC]
	public IEnumerator entre_mundo(NetworkMessageInfo info){
		
		if (Network.isServer){
			cuantos_llegaron ++;
			int llegada = cuantos_llegaron;
			
			level = niveles[home.current_level].name;
		
			
			networkView.RPC("asigna_numero", info.sender, info.networkView.viewID, cuantos_llegaron, level);
			yield return new WaitForSeconds(0.1f);
			// The server starts the race only when this arrival is the one that makes
			// home.numjugadores. RPCMode.All makes the server run arranca_multiplayer as well.
			if (llegada==home.numjugadores){
				yield return new WaitForSeconds(2);
				networkView.RPC("arranca_multiplayer", RPCMode.All);
			}
		}
		
	
	}
	
	

	/// <summary>
	/// The slot chosen here later picks sartpos[mi_numero] and lane offset in arranca_multiplayer;
	/// level names the scene object to find.
	/// </summary>
	[RPC]
	public void asigna_numero(NetworkViewID PlayerID, int i, string nivel_name){
		mi_numero = i;
		level = nivel_name;
		
	}
	
	/// <summary>
	/// Sent with AllBuffered, so peers that call in later still receive it. It finds the car by its
	/// view ID, sets its plate text and colour (alpha 1) and stores it in robotcar at its slot,
	/// which lets miposicion rank network cars.
	/// </summary>
	[RPC]
	public void actualiza(NetworkViewID PlayerID, int quiensoy, string stringToEdit, Vector3 current_color)
	{
		
		NetworkView urobot = NetworkView.Find(PlayerID);
		
		urobot.GetComponent<PlayerCar_Script>().quiensoy = quiensoy;
		urobot.GetComponent<PlayerCar_Script>().placa.text = stringToEdit;
		urobot.transform.Find("body").renderer.material.color =new Vector4( current_color.x, current_color.y, current_color.z,1);
		
		
		robotcar[quiensoy] = urobot.gameObject;
		
	}
	
	/// <summary>
	/// Runs on every peer through restart. Time stays frozen until inicia sets timeScale back to 1.
	/// </summary>
	[RPC]
	public void reinicia_multi(){
		
		StartCoroutine(fadein());
		
		AudioListener.pause = true;
		Time.timeScale = 0;
		
		informacion.guiText.text="Restarting...";
		StartCoroutine(informacion.GetComponent<fx_321>().enciende());
		
		el321.active = false;
		StopCoroutine("arranco");
		hand.GetComponent<flecha>().comienza=false;

		hand.active = false;
		
		currentCheq = 0;
		delay_culling = true;
		
		
		comienza =false;
		StartCoroutine(informacion.GetComponent<fx_321>().apaga());
		
		StartCoroutine(menu1.GetComponent<fx_menu>().apaga());

		PlayerCar.GetComponent<PlayerCar_Script>().comienza = false;


		luces_tunel.active = true;
		reinicia_postes();
		
		StartCoroutine(inicia());
		
	}
	
	/// <summary>
	/// Runs on every peer. Each one builds checkpoints and the starting grid without the random
	/// swap, then destroys its old networked car and spawns a new one: slot 0 on the server, slot
	/// mi_numero on clients.
	/// </summary>
	[RPC]
	public IEnumerator arranca_multiplayer(){
		
		
		 nivel = GameObject.Find(level);
		 int puestoA = Random.Range(0,4);
		 int puestoB = Random.Range(0,4);
		
		busca2();
		
		sartpos[0] = puntos[0].position+new Vector3(0,-0.5f,0)+24*puntos[0].forward+pos_hor[0]*puntos[0].right;
		sartpos[1] = puntos[0].position+new Vector3(0,-0.5f,0)+24*puntos[0].forward+pos_hor[1]*puntos[0].right;
		sartpos[2] = puntos[0].position+new Vector3(0,-0.5f,0)+31*puntos[0].forward+pos_hor[2]*puntos[0].right;
		sartpos[3] = puntos[0].position+new Vector3(0,-0.5f,0)+31*puntos[0].forward+pos_hor[3]*puntos[0].right;
				
	
		Network.Destroy(PlayerCar);
		
		
		
		hud_right.active = true;
		hud_left.active = true;
		velo.active=true;
		minimapcamera.active = true;
		bcar.active=true;
		bcamera.active=true;
		
		if (Network.isServer) {
				PlayerCar = Network.Instantiate(carros[home.current_carro], sartpos[0], Quaternion.identity,0) as GameObject;
				
				networkView.RPC("actualiza",RPCMode.AllBuffered,PlayerCar.networkView.viewID,0,home.stringToEdit , new Vector3(home.current_color.r,home.current_color.g,home.current_color.b));
				
				PlayerCar.transform.name = "PlayerCar";
				PlayerCar.transform.Find("body").renderer.material.color = home.current_color;
                
                				if (Physics.Raycast(PlayerCar.transform.position,new Vector3(0, -1, 0),out rcHit, Mathf.Infinity, 1 << 11)){
     
				        dirForward = Vector3.Normalize(Vector3.Cross(PlayerCar.transform.right, rcHit.normal));
						if (dirForward != Vector3.zero) {
							PlayerCar.transform.position = rcHit.point + new Vector3(0, 1, 0);
							PlayerCar.transform.LookAt(puntos[0].transform.position+pos_hor[0]*puntos[0].right);
						}
						
					}
				
			}
			if (Network.isClient) {
				print ("cliennnnteeee");
				PlayerCar = Network.Instantiate(carros[home.current_carro], sartpos[mi_numero], Quaternion.identity,0) as GameObject;
				PlayerCar.GetComponent<PlayerCar_Script>().quiensoy = mi_numero;
     			networkView.RPC("actualiza",RPCMode.AllBuffered,PlayerCar.networkView.viewID ,mi_numero,home.stringToEdit , new Vector3(home.current_color.r,home.current_color.g,home.current_color.b));
				PlayerCar.transform.name = "PlayerCar";
				PlayerCar.transform.Find("body").renderer.material.color = home.current_color;
				
				if (Physics.Raycast(PlayerCar.transform.position,new Vector3(0, -1, 0),out rcHit, Mathf.Infinity, 1 << 11)){
     
				        dirForward = Vector3.Normalize(Vector3.Cross(PlayerCar.transform.right, rcHit.normal));
						if (dirForward != Vector3.zero) {
							PlayerCar.transform.position = rcHit.point + new Vector3(0, 1, 0);
							PlayerCar.transform.LookAt(puntos[0].transform.position+pos_hor[mi_numero]*puntos[0].right);
						}
						
					}
			}
				
			// level comes from asigna_numero on clients, so each peer finds the same level object.
			PlayerCar.GetComponent<PlayerCar_Script>().nivel =GameObject.Find(level);
			
		actualiza_HUD();
		StartCoroutine("arranco");
		
		yield return new WaitForSeconds(0.5f);
		
	}
	
	/// <summary>
	/// These handlers show a status line on this object's own GUIText and clear it after 2 seconds.
	/// </summary>
	public IEnumerator OnDisconnectedFromServer(NetworkDisconnection info)
	{
		guiText.text = "This SERVER OR CLIENT has disconnected from a server";
		yield return new WaitForSeconds(2);
		guiText.text="";
	}
	
	public IEnumerator OnFailedToConnect(NetworkConnectionError error){
		
		guiText.text = "Could not connect to server: " + error;
		
		yield return new WaitForSeconds(2);
		guiText.text="";
		
	}
	
	public IEnumerator OnPlayerDisconnected(NetworkPlayer player) {
		
		// Removing the departed player's buffered RPCs and objects keeps later peers from
		// receiving them.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
		guiText.text = "Player disconnected from: " + player.ipAddress+":" + player.port;
		yield return new WaitForSeconds(2);
		guiText.text="";
	}
	
	/// <summary>
	/// Countdown: 0.2 s in the arrow starts, 1.8 s later "3" appears, then "2", "1" and "go" one
	/// second apart. At "go" the cars start and timing begins. WaitForSeconds uses scaled time, so
	/// a pause also freezes the countdown.
	/// </summary>
	public IEnumerator arranco(){
		
		StartCoroutine(fadeout());
		StartCoroutine(informacion.GetComponent<fx_321>().apaga());
		
		yield return new WaitForSeconds(0.2f);
		
		hand.GetComponent<flecha>().arranca();
		
		yield return new WaitForSeconds(1.8f);
		if (home.sound_fx) AudioSource.PlayClipAtPoint(start,transform.position);
		el321.active = true;
		
		el321.guiText.text="3";
		
		StartCoroutine(el321.GetComponent<fx_321>().enciende());
		
		yield return new WaitForSeconds(1);
		
		el321.guiText.text="2";

		StartCoroutine(el321.GetComponent<fx_321>().enciende());
		
		yield return new WaitForSeconds(1);
		
		el321.guiText.text="1";

		StartCoroutine(el321.GetComponent<fx_321>().enciende());
		
		
		yield return new WaitForSeconds(1);
		
		el321.guiText.text="go";

		StartCoroutine(el321.GetComponent<fx_321>().enciende());
		
		// Robots are only started when the mode is neither 1 nor 3; mode 0 never reaches this
		// coroutine.
		if (home.tipo_juego!=1 && home.tipo_juego!=3){
			robotcar[0].GetComponent<PlayerCar_Script>().arranca();
			robotcar[1].GetComponent<PlayerCar_Script>().arranca();
			robotcar[2].GetComponent<PlayerCar_Script>().arranca();
		}
		
		PlayerCar.GetComponent<PlayerCar_Script>().arranca();
		
		
		// ahora is reset at each checkpoint in mode 1, so ahora2 keeps the whole run's start for
		// the final time in gameover.
		ahora = Time.time;
		ahora2 = Time.time;
		timecheck = (int)tiempos[0];
		actualiza_HUD();
		
		llegue=false;
		comienza =true;
		
		
		yield return new WaitForSeconds(0.33f);
		
		StartCoroutine(el321.GetComponent<fx_321>().apaga());
		
		yield return new WaitForSeconds(1);
		el321.active = false;
	}
	
	/// <summary>
	/// The cast throws if q is not a string.
	/// </summary>
	public void fps(object q){
		posicion = (string)q;
	}
	
    /// <summary>
    /// Culling in FixedUpdate runs once per period of game time.
    /// </summary>
    float nextActionTime = 0.0f;
    float period = 0.25f;
		
	System.Array pfake;
	

	public static int total_checks;
	
	GameObject tabel;
	int displaySeconds;
	int displayMinutes;
	bool delay_culling = true;
	string tiempo;
	string posicion;

	Material[] materials;
	GameObject PlayerCar;
	string spos="";
	public GameObject[] robotcar;
	public Vector3[] sartpos;
	public int[] pos_hor;
	float elalpha;
	public GameObject negro;
	public GameObject informacion;
	public GameObject menu1;
	
	int mipos=1;
	
	RaycastHit rcHit;
	Vector3 dirForward;
	GameObject luces_tunel;
	float ahora = 0;
	float ahora2 = 0;
	double lastInterval;
	public Material mat_postes;
	public Transform[] prac_inicio;
	public float[] tiempos;
	public int cuantos_llegaron;
	public int mi_numero;
	public GameObject bcar;
	public GameObject bcamera;
	string mensaje;
	string modalidad;
	public GUIText tboton_esp;
	public GameObject boton_esp;
	public GUITexture bpausa;
	public Texture pausatexture;
	public Texture playtexture;
	public GameObject twitter;
	string clasificacion;
	bool ensena_clasif;
	
	/// <summary>
	/// Every 0.25 s, decoration, posts and ambient objects farther than 150 units from camara
	/// (22500 is 150 squared) are deactivated. At night, post bulbs beyond about 22.6 units (512
	/// squared distance) are switched off. nextActionTime grows by period instead of jumping to
	/// now, so after a stall culling runs on back-to-back steps until it catches up.
	/// </summary>
	public void FixedUpdate() {
		
		if (!delay_culling && Time.time > nextActionTime ) {
          nextActionTime += period;
			
			foreach (Transform tr in deco) {
		    	if (tr.name!="decoracion"){
		    	if (Vector3.SqrMagnitude(tr.position - camara.position) >22500) { tr.active = false;} else  tr.active = true;
				}
		   	 }
		    
		    if (home.denoche){
			foreach (Transform tr in postes) {
		    	if (tr.tag=="POSTES") {
	
			    			if (Vector3.SqrMagnitude(tr.position - camara.position) >512)
					     {
					     	if (tr.GetComponent<fx_postes>().target_bulbo) tr.GetComponent<fx_postes>().target_bulbo.active = false;
					     	
					     	if (tr.GetComponent<fx_postes>().target_bulbo2)tr.GetComponent<fx_postes>().target_bulbo2.active = false;
					     } else {
					     	if (tr.GetComponent<fx_postes>().target_bulbo) tr.GetComponent<fx_postes>().target_bulbo.active = true;
					     	if (tr.GetComponent<fx_postes>().target_bulbo2)tr.GetComponent<fx_postes>().target_bulbo2.active = true;
					     }
					   	 
					   	 if (Vector3.SqrMagnitude(tr.position - camara.position) >22500) {tr.active = false;} else tr.active = true;
					    
				}
		    }
		} else {
		    foreach (Transform tr in postes) {
		    	if (tr.tag=="POSTES")
					   	 if (Vector3.SqrMagnitude(tr.position - camara.position) >22500) {tr.active = false;} else tr.active = true;
		    }
		}
		foreach (GameObject q in fakes_coches) {
			
			if (Vector3.SqrMagnitude(q.transform.position - camara.position) >22500) {
				q.transform.active = false;
				
				} 
				else 
				{
					
					q.transform.active = true;
					
				}
		}
		
		
		}
		// The HUD is refreshed every fixed step while racing, not only on the 0.25 s culling tick.
		if (!llegue && comienza) actualiza_HUD();
	}
	
	/// <summary>
	/// Speed is velo_player times a fixed factor for the unit setting, with no decimals; a
	/// velo_player of 20 shows "66 kmh".
	/// </summary>
	public void actualiza_HUD(){
		string txt = "";
		if (home.unidades){
					txt = (PlayerCar.GetComponent<PlayerCar_Script>().velo_player*2.0505f).ToString("f0")+" MPH";
		
		} else {
				txt = (PlayerCar.GetComponent<PlayerCar_Script>().velo_player*3.3f).ToString("f0")+" kmh";
		}
		
		velo.text = txt;
		
		if (home.tipo_juego==0) return;
			
		
		float auxhora = 0.0f;
		
		if (home.tipo_juego!=1){
			miposicion();
			auxhora = Time.time -ahora;
			
			
		} else {
		
			// Remaining time: ahora 100, timecheck 7, now 104.5 gives 2.5 seconds left.
			auxhora = ahora + timecheck - Time.time;
		
			if (bol_sonido>auxhora){
				bol_sonido--;
				if (home.sound_fx) AudioSource.PlayClipAtPoint(pulsa,transform.position);
			}
		
		}
		
		// A negative remainder needs a negative auxhora, which in mode 1 comes once the checkpoint
		// time has run out; the run then ends as lost or finished via gameover.
		if (auxhora*10%9<0){
			
			hud_right.text ="00:00:0";
			llegue=true;
			StartCoroutine(PlayerCar.GetComponent<PlayerCar_Script>().termine());
			StartCoroutine(gameover());
			
		}else {
			
			float seconds = auxhora%60;
			float minutes = auxhora/60;
			displaySeconds = (int)seconds;
			displayMinutes = (int)minutes;

			// For example, 75.36 s gives minutes 1, seconds 15 and tenths 3, shown as "01:15:3".
			tiempo= string.Format("{0:00}:{1:00}:{2:0}",displayMinutes,displaySeconds,(int)(auxhora*10)%10);

			velo.text = txt;
			hud_right.text =tiempo;
			// Shows position and progress, such as "2nd    3/12".
			hud_left.text = spos+"    "+currentCheq+"/"+total_checks;
			
		}
		
	}

	/// <summary>
	/// Points the arrow at puntos[currentCheq]. In mode 1 it also restarts the clock and allows 5 s
	/// plus 0.04 s per unit of distance, truncated: 150 units away gives 11 s. Once currentCheq
	/// reaches puntos.Length, the run ends.
	/// </summary>
	public void siguiente(){
		bol_sonido=3;
		if (currentCheq<puntos.Length){
		hand.GetComponent<flecha>().tr = puntos[currentCheq];

		Vector3 distanciaaux = puntos[currentCheq].position - PlayerCar.transform.position;
		
		if (home.tipo_juego==1) ahora = Time.time;
		
		timecheck = (int)(tiempos[currentCheq] + distanciaaux.magnitude*0.04f);
		
		} else {
			
			llegue=true;
			StartCoroutine(PlayerCar.GetComponent<PlayerCar_Script>().termine());
			StartCoroutine(gameover());
			
		}
		
	}
	
	/// <summary>
	/// Raises the overlay alpha from 0 to 0.225 over ten frames. It yields per frame, so it still
	/// runs while timeScale is 0.
	/// </summary>
	public IEnumerator fadein(){
		negro.active = true;
		for (int i=0;i<10;i++) {
		
		elalpha = 0.025f*i;
		Color c = negro.guiTexture.color;
		c.a = elalpha;
		negro.guiTexture.color = c;
		
		yield return null;
		}

}

	/// <summary>
	/// Lowers the alpha from 0.5 to 0.05 over ten frames, then hides the overlay.
	/// </summary>
	public IEnumerator fadeout(){
		for (int i=0;i<10;i++) {
		
		elalpha = 0.5f-0.05f*i;
		Color c = negro.guiTexture.color;
		c.a = elalpha;
		negro.guiTexture.color = c;
		
		yield return null;
		}	
		
		negro.active = false;
		
		
	}
	/// <summary>
	/// Stops at alpha 0.3 after five frames and leaves the overlay active behind the waiting
	/// message.
	/// </summary>
	public IEnumerator fadeout3(){
		for (int i=0;i<5;i++) {
		
		elalpha = 0.5f-0.05f*i;
		Color c = negro.guiTexture.color;
		c.a = elalpha;
		negro.guiTexture.color = c;
		
		yield return null;
		}	
	}
	
	/// <summary>
	/// Used on unpause: alpha 0.25 down to 0.025, then hidden.
	/// </summary>
	public IEnumerator fadeout2(){
		for (int i=0;i<10;i++) {
		
		elalpha = 0.25f -0.025f*i;
		
		Color c = negro.guiTexture.color;
		c.a = elalpha;
		negro.guiTexture.color = c;
		
		yield return null;
		}	
		
		negro.active = false;
	}
		
		/// <summary>
		/// Puts every post back in its starting state: restart coroutine, base material, and at
		/// night bulb intensity 4 with effects shown. Each decoration descendant except the root
		/// also needs fx_postes.
		/// </summary>
		public void reinicia_postes(){
			foreach (Transform tr in postes) {
		    	if (tr.tag=="POSTES"){
		    		    StartCoroutine(tr.GetComponent<fx_postes>().restart());
		    		    tr.renderer.material = mat_postes;
		    		    if (home.denoche)
		    		    {
		    		    if (tr.GetComponent<fx_postes>().target_bulbo) {
		    		    	tr.GetComponent<fx_postes>().target_bulbo.light.intensity = 4;
		    		    	}
					    if (tr.GetComponent<fx_postes>().target_bulbo2) tr.GetComponent<fx_postes>().target_bulbo2.light.intensity = 4;   
					     if (tr.GetComponent<fx_postes>().target_fx2) tr.GetComponent<fx_postes>().target_fx2.active = true;
					      if (tr.GetComponent<fx_postes>().target_fx) tr.GetComponent<fx_postes>().target_fx.active = true;
					    }
				}
				
				
		}
		foreach (Transform tr2 in deco) {
		    	if (tr2.name!="decoracion"){
		    	StartCoroutine(tr2.GetComponent<fx_postes>().restart());
		    		    
				}
		   	 }
		}
	
	/// <summary>
	/// Rebuilds the checkpoint markers for nivel after destroying the old ones. Each gets 5 s in
	/// tiempos and a hidden marker 2.5 below its point. The first uses materiales[0], the last
	/// materiales[2] and the rest materiales[1]; with a single checkpoint the last-point rule wins.
	/// </summary>
	public void busca2()
	{
		for (int i=0;i<los_cheks.Count;i++)
		{
			Destroy((Object)los_cheks[i]);
		}
	
		puntos = nivel.GetComponent<Level_constructor>().puntos;
		tiempos = new float[puntos.Length];
		
		for (int i=0;i<puntos.Length;i++)
		{
			tiempos[i]=5;
			
			GameObject temp = (GameObject) Instantiate(chek_prefab,puntos[i].position - new Vector3(0,2.5f,0), Quaternion.identity);
			temp.GetComponent<chekpoint>().num = i;
			temp.transform.parent = chekpoints.transform;
			temp.renderer.enabled = false;
			
			temp.renderer.material = materiales[1];
			if (i==0) temp.renderer.material = materiales[0];
			if (i==puntos.Length-1) temp.renderer.material = materiales[2];
			
			los_cheks.Add(temp);
		}
		// total_checks is static, so it keeps the last built level's count across instances.
		total_checks = puntos.Length;
		
		hand.GetComponent<flecha>().tr = puntos[currentCheq];
	}
	
	/// <summary>
	/// Adds one standings line using elapsed time since ahora. The number is the count of pieces
	/// after splitting on newlines: an empty string gives 1, and after "1. a  t\n" it gives 2.
	/// </summary>
	public void lineademeta(string quien){
		
				float auxhora = Time.time -ahora;
			
		float seconds = auxhora%60;
		float minutes = auxhora/60;
		displaySeconds = (int)seconds;
		displayMinutes = (int)minutes;

		string tiempo = string.Format("{0:00}:{1:00}:{2:0}",displayMinutes,displaySeconds,(int)(auxhora*10)%10);
			
		int num = clasificacion.Split('\n').Length;
		clasificacion = clasificacion+(num)+". "+quien+"  "+tiempo+"\n";
			
		if (ensena_clasif){

			informacion.guiText.text = clasificacion;
		
			mensaje = "#MidtownCrazyRace Level "+(home.current_level+1)+" >\n"+clasificacion;
			print(mensaje);
		}
		
	}
	
	
	
	/// <summary>
	/// After one second the result is chosen. Mode 2 wins on rank 1 with the last HUD time; mode 1
	/// wins when all checkpoints were passed, timed from ahora2. A win stores the time under a key
	/// such as "level2_0" for mode 2, level 0.
	/// </summary>
	public IEnumerator gameover(){
		hand.active = false;
		yield return new WaitForSeconds(1);
		bool gane=false;
		
		if (home.tipo_juego==2){
			
			if (mipos==1){
				informacion.guiText.text = "You are the Winner\nLevel "+(home.current_level+1)+" cleared in "+tiempo; 
				gane=true;
				PlayerPrefs.SetString("level"+home.tipo_juego+"_"+home.current_level,tiempo);
			} else informacion.guiText.text = "You finished in "+spos+" place\n"+"Time: "+tiempo;
		}
		
		if (home.tipo_juego==1){
			if (currentCheq==total_checks){
				
				float mitiempo = Time.time -ahora2;
			
		
				float seconds2 = mitiempo%60;
				float minutes2 = mitiempo/60;
				displaySeconds = (int)seconds2;
				displayMinutes = (int)minutes2;

				tiempo = string.Format("{0:00}:{1:00}:{2:0}",displayMinutes,displaySeconds,(int)(mitiempo*10)%10);
			
				gane=true;
				informacion.guiText.text = "good job!\nLevel "+(home.current_level+1)+" cleared in "+tiempo;
				
				
				PlayerPrefs.SetString("level"+home.tipo_juego+"_"+home.current_level, tiempo);
			
				
			} else	informacion.guiText.text = "time's up";
			
			
		}
		
		if (gane) {
			if (home.sound_fx) AudioSource.PlayClipAtPoint(victoria,transform.position);

		
			tboton_esp.text = "Next";
			boton_esp.GetComponent<botones>().funcion ="next";
			
			mensaje = "🏁🚗 Finished level "+(home.current_level+1)+" ("+modalidad+") on #MidtownCrazyRace > "+tiempo;
		} else {
			tboton_esp.text = "Main Menu";
			boton_esp.GetComponent<botones>().funcion ="mainmenu";
			
			
		}
		
		StartCoroutine(fadein());
		StartCoroutine(informacion.GetComponent<fx_321>().enciende());
	
			// In mode 3 only the server gets the Next button and the menu. The standings are
			// shown, and the victory sound plays while at most one line has been recorded.
			if (home.tipo_juego==3){
				if (Network.isServer){
					
				tboton_esp.text = "Next";
				boton_esp.GetComponent<botones>().funcion ="next";
				}
			
				ensena_clasif=true;
				informacion.guiText.text = clasificacion;
		
				mensaje = "#MidtownCrazyRace Level "+(home.current_level+1)+" >\n"+clasificacion;
				print(mensaje);
				
				int piezas = clasificacion.Split('\n').Length;
				
				if (piezas<=2 && home.sound_fx) AudioSource.PlayClipAtPoint(victoria,transform.position);
			
			if (Network.isServer) StartCoroutine(menu1.GetComponent<fx_menu>().enciende());
		} else
		
		StartCoroutine(menu1.GetComponent<fx_menu>().enciende());
	
		
		// The HUD is hidden 0.3 s later, after the result overlay has started.
		yield return new WaitForSeconds(0.3f);
		
		velo.active = false;
		hud_right.active = false;
		hud_left.active = false;
		
	}

	public void tweet(){
		Application.OpenURL("https://twitter.com/intent/tweet?text="+WWW.EscapeURL(mensaje));
	}
	/// <summary>
	/// After the last entry of niveles, the level wraps back to 0.
	/// </summary>
	public void next(){
		
		home.current_level++;
			if (home.current_level>niveles.Length-1) home.current_level = 0; 
			
			StartCoroutine(restart());
	}
	
	/// <summary>
	/// timeScale and audio are restored first because a pause may have left them off before the new
	/// scene loads.
	/// </summary>
	public void mainmenu(){
		
		Time.timeScale = 1;
        AudioListener.pause = false;
		Application.LoadLevel("loading2");
	}

     /// <summary>
     /// In mode 3 only the reinicia_multi broadcast runs. Otherwise the countdown and robots are
     /// stopped, the shared flags reset and the posts restored, then inicia runs on a later frame.
     /// </summary>
     public IEnumerator restart(){
    
    	Color x = bpausa.color;
		x.a = 0.23f;
		bpausa.color = x;
		
     bpausa.texture = pausatexture;
     
     	
     	if (home.tipo_juego==3){
     		 networkView.RPC("reinicia_multi",RPCMode.All);
     		} else {
     		
     	Time.timeScale = 1;
           AudioListener.pause = false;
     	
     	if (home.tipo_juego==0){
     	
     		
     	} else  {
		
		el321.active = false;
		// StopCoroutine by name only stops coroutines started by name, as inicia and
		// arranca_multiplayer do with "arranco".
		StopCoroutine("arranco");
		
		if (home.tipo_juego!=1 && home.tipo_juego!=3){
			robotcar[0].GetComponent<PlayerCar_Script>().comienza = false;
			robotcar[1].GetComponent<PlayerCar_Script>().comienza = false;
			robotcar[2].GetComponent<PlayerCar_Script>().comienza = false;
		}
		
		
		}
		hand.GetComponent<flecha>().comienza=false;
		
		hand.active = false;
		
		currentCheq = 0;
		delay_culling = true;
		
		comienza =false;
		StartCoroutine(informacion.GetComponent<fx_321>().apaga());
		
		StartCoroutine(menu1.GetComponent<fx_menu>().apaga());
			
		PlayerCar.GetComponent<PlayerCar_Script>().comienza = false;

		luces_tunel.active = true;
		
		reinicia_postes();
		
		
		
		yield return new WaitForSeconds(.01f);
		
		
		StartCoroutine(inicia());
		
	}
	}
		
	/// <summary>
	/// Toggles on Time.timeScale. Pausing freezes time and audio, switches the button to the play
	/// texture and shows the menu with a Main Menu action; on clients the first menu button is
	/// hidden. Resuming reverses each step.
	/// </summary>
	public void pausa(){
		
		if (Time.timeScale==0) {
			AudioListener.pause = false;
			
			Color x = bpausa.color;
		x.a = 0.23f;
		bpausa.color = x;
		
			bpausa.texture = pausatexture;
     		
     		
     		PlayerCar.GetComponent<PlayerCar_Script>().pausa =false;	
			
			Time.timeScale = 1;
			
			StartCoroutine(fadeout2());
			StartCoroutine(informacion.GetComponent<fx_321>().apaga());
			StartCoroutine(menu1.GetComponent<fx_menu>().apaga());
			
		} else {
			AudioListener.pause = true;
			
			Color xx = bpausa.color;
		xx.a = 0.5f;
		bpausa.color = xx;
		bpausa.texture = playtexture;
			
			Time.timeScale = 0;
			
		
			tboton_esp.text = "Main Menu";
			boton_esp.GetComponent<botones>().funcion ="mainmenu";
			
			PlayerCar.GetComponent<PlayerCar_Script>().pausa =true;
			
			informacion.guiText.text="Paused";
			
			StartCoroutine(fadein());
			StartCoroutine(informacion.GetComponent<fx_321>().enciende());
			StartCoroutine(menu1.GetComponent<fx_menu>().enciende());
			if (Network.isClient) StartCoroutine(menu1.GetComponent<fx_menu>().botones[0].GetComponent<fx_boton>().apaga());
		}
				
	}
     
	
	
}
