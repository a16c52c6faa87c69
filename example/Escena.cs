// The host's part, not the game: builds in code, with the stand-in's Unity API, what a level scene
// file held: every object, name, tag, layer and field the scripts look up. Art is a blank
// placeholder (empty clips and textures, a mesh of a few vertices).
using UnityEngine;

public static class Escena
{
	/// <summary>
	/// Layer number given to the ground object "suelo" below.
	/// </summary>
	public const int Suelo = 11;
	/// <summary>
	/// A half turn about the vertical axis, so a checkpoint given this rotation has its forward
	/// pointing toward negative z, back toward the start at z near 0.
	/// </summary>
	static readonly Quaternion haciaAtras = Quaternion.Euler(0, 180, 0);

	/// <summary>
	/// The parent is set before localPosition, so x, y, z are relative to padre. Without a parent
	/// they are world coordinates.
	/// </summary>
	static GameObject Objeto(string nombre, Transform padre = null, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject(nombre);
		if (padre) g.transform.parent = padre;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// Size is the full extent on each axis, centred on the object. A trigger box reports overlaps
	/// and does not block.
	/// </summary>
	static BoxCollider Caja(GameObject g, float ancho, float alto, float largo, bool trigger = false)
	{
		var c = g.AddComponent<BoxCollider>();
		c.size = new Vector3(ancho, alto, largo);
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>
	/// With no material given, each call makes a new Material. Passing one, as with matPostes,
	/// makes every such renderer share that single object.
	/// </summary>
	static Renderer Pinta(GameObject g, Material m = null)
	{
		var r = g.AddComponent<Renderer>();
		r.sharedMaterial = m ?? new Material();
		return r;
	}

	static GUIText Texto(string nombre)
	{
		return Objeto(nombre).AddComponent<GUIText>();
	}

	/// <summary>
	/// Position x, y and the x, y scale act as fractions of the screen. For example, bcar at 0.9,
	/// 0.2 with scale 0.08 covers x 0.86 to 0.94 and y 0.16 to 0.24.
	/// </summary>
	static GUITexture Imagen(string nombre, float x, float y, float z, float ancho, float alto, Transform padre = null)
	{
		var g = Objeto(nombre, padre, x, y, z);
		g.transform.localScale = new Vector3(ancho, alto, 1);
		return g.AddComponent<GUITexture>();
	}

	/// <summary>
	/// Puts a botones component on the image's own object and stores the image, the object and the
	/// function name in it. For bcar, objeto is null.
	/// </summary>
	static botones Boton(GUITexture imagen, GameObject objeto, string funcion)
	{
		var b = imagen.gameObject.AddComponent<botones>();
		b.fireButton = imagen;
		b.objeto = objeto;
		b.funcion = funcion;
		return b;
	}

	/// <summary>
	/// The fx_321 component and the GUIText it points to sit on the same object.
	/// </summary>
	static fx_321 Aviso(string nombre)
	{
		var t = Texto(nombre);
		var fx = t.gameObject.AddComponent<fx_321>();
		fx.texto = t.gameObject;
		return fx;
	}

	/// <summary>
	/// The background is a full-screen image at height y. The clickable image is 0.2 by 0.08 at the
	/// same height and also serves as fx_boton's texto2. It goes back through the out parameter so
	/// Construye can give it to principal.
	/// </summary>
	static GameObject ItemMenu(string nombre, float y, GameObject main, string funcion, out botones boton)
	{
		var item = Objeto("m_" + nombre);
		var fx = item.AddComponent<fx_boton>();
		fx.fondo = Imagen("fondo_" + nombre, 0.5f, y, 0, 1, 1, item.transform).gameObject;
		fx.texto = Objeto("texto_" + nombre, item.transform).AddComponent<GUIText>().gameObject;
		boton = Boton(Imagen("boton_" + nombre, 0.5f, y, 3, 0.2f, 0.08f, item.transform), main, funcion);
		fx.texto2 = boton.gameObject;
		return item;
	}

	/// <summary>
	/// Sets _TintColor to mid grey at half alpha, whatever the name.
	/// </summary>
	static Material Material(string nombre)
	{
		var m = new Material { name = nombre };
		m.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
		return m;
	}

	/// <summary>Builds the level scene and returns zzMain's principal, whose Start begins the race.</summary>
	public static principal Construye()
	{
		// The ground is 1 high and centred at y -0.5, so its top is at y 0. It spans x -200 to 200
		// and z -200 to 800.
		var suelo = Objeto("suelo", null, 0, -0.5f, 300);
		suelo.layer = Suelo;
		Caja(suelo, 400, 1, 1000);

		// The levels: checkpoints every 60 units up the road; each faces back toward the start grid.
		var niveles = new GameObject[2];
		// Level n is shifted 40n in x. Checkpoint i sits at z 40 + 60i, so z 40, 100, …, 340 for
		// the six of them.
		for (int n = 0; n < 2; n++)
		{
			niveles[n] = Objeto("nivel" + (n + 1));
			var puntos = new Transform[6];
			for (int i = 0; i < puntos.Length; i++)
			{
				puntos[i] = Objeto("punto" + i, niveles[n].transform, n * 40, 1, 40 + 60 * i).transform;
				puntos[i].rotation = haciaAtras;
			}
			// The array keeps creation order, which is the race order of the checkpoints.
			niveles[n].AddComponent<Level_constructor>().puntos = puntos;
		}

		var flecha = Objeto("flecha_sostenedor");
		Pinta(flecha);
		// The arrow starts aimed at the first checkpoint of the first level.
		flecha.AddComponent<flecha>().tr = niveles[0].GetComponent<Level_constructor>().puntos[0];

		var camara = Objeto("Camara", null, 0, 5, -20);
		camara.AddComponent<Camera>();
		// CamSmoothFollow.cam() reads flecha2 to call the arrow's foo or foo2 when the view
		// switches.
		camara.AddComponent<CamSmoothFollow>().flecha2 = flecha;
		var minimapa = Objeto("minimapCamera", null, 0, 100, 0).AddComponent<Camera>();
		// Empty objects that carry only their names.
		Objeto("Luces_tunel_map");
		var chekpoints = Objeto("chekpoints");
		Objeto("spark");
		// Beside the city: water, the water patch, a tunnel, a hydrant and obstacles on layers 10 and 14.
		var agua = Objeto("agua", null, -80, 0.5f, 100);
		agua.tag = "agua";
		agua.layer = 4;
		// A 20 by 20 trigger with the "agua" tag, on layer 4.
		Caja(agua, 20, 2, 20, true);
		Caja(Objeto("parche_agua", null, -80, 1, 130), 10, 4, 10, true).gameObject.AddComponent<parche_agua>();
		var tunel = Objeto("tunel", null, -80, 1, 160);
		tunel.tag = "tunel";
		Caja(tunel, 10, 6, 20, true);
		var hidrante = Objeto("hidrante", null, -80, 0.5f, 60);
		Caja(hidrante, 0.5f, 1, 0.5f);
		// Kinematic, so physics does not move the hydrant when a car hits it.
		hidrante.AddComponent<Rigidbody>().isKinematic = true;
		hidrante.AddComponent<fx_postes>().fuente = Objeto("fuente", hidrante.transform).AddComponent<ParticleSystem>().transform;
		foreach (int capa in new[] { 10, 14 })
		{
			// The layer 10 obstacle stands at x -80 and the layer 14 one at x -100, both at z 200.
			var obstaculo = Objeto("obstaculo" + capa, null, capa == 10 ? -80 : -100, 1, 200);
			obstaculo.layer = capa;
			Caja(obstaculo, 1, 2, 1);
		}
		var bulbo = Objeto("bulbo", Objeto("_bulbos").transform);

		// Traffic: a loop up one lane beside the road and down the other, each waypoint naming the next.
		var tr0 = Objeto("tr0");
		// Waypoints 0–9 run up x 25 at z 0, 60, …, 540. Waypoints 10–19 run down x 35, from z 540
		// for i = 10 to z 0 for i = 19.
		var vias = new adonde[20];
		for (int i = 0; i < 20; i++)
			vias[i] = Objeto("" + i, tr0.transform, i < 10 ? 25 : 35, 1, i < 10 ? 60 * i : 60 * (19 - i)).AddComponent<adonde>();
		// Each waypoint's single target is the next one. The modulo makes 19 point back to 0,
		// closing the loop.
		for (int i = 0; i < 20; i++) vias[i].target = new[] { vias[(i + 1) % 20].transform };

		var tr = Objeto("tr");
		// Twenty children, w0 to w19, every 30 units along z on the centre line.
		for (int i = 0; i < 20; i++) Objeto("w" + i, tr.transform, 0, 0.5f, 30 * i);

		// This one material is shared by every pole and also handed to principal as mat_postes.
		var matPostes = Material("postes");
		var postes = Objeto("postes");
		postes.tag = "Padre_postes";
		for (int i = 0; i < 12; i++)
		{
			// Poles alternate between x -10 and x 10, every 50 units, from z 0 to z 550.
			var poste = Objeto("poste" + i, postes.transform, i % 2 == 0 ? -10 : 10, 0, 50 * i);
			poste.tag = "POSTES";
			Pinta(poste, matPostes);
			poste.AddComponent<Rigidbody>().isKinematic = true;
			// The centre is raised 3 so the 6-high box spans y 0 to 6, from the ground up.
			Caja(poste, 0.4f, 6, 0.4f).center = new Vector3(0, 3, 0);
			// The tagged "post_col" box sits on a grandchild, under "base", 1 unit up.
			var col = Objeto("col", Objeto("base", poste.transform).transform, 0, 1, 0);
			col.tag = "post_col";
			Caja(col, 0.6f, 2, 0.6f);
			var fx = poste.AddComponent<fx_postes>();
			fx.target_fx = Objeto("fx", poste.transform, 0, 6, 0).transform;
			fx.target_bulbo = Objeto("bulbo", poste.transform, 0, 6, 0).transform;
			fx.target_bulbo.gameObject.AddComponent<Light>().intensity = 4;
		}

		var decoracion = Objeto("decoracion");
		for (int i = 0; i < 6; i++)
		{
			// Debris alternates between x -12 and x 12 at z 30, 130, …, 530. Its rigidbodies are
			// not kinematic, so cars can push the pieces.
			var d = Objeto("basura" + i, decoracion.transform, i % 2 == 0 ? -12 : 12, 0.5f, 30 + 100 * i);
			Pinta(d);
			Caja(d, 1, 1, 1);
			d.AddComponent<Rigidbody>().drag = 1;
			// This fx_postes gets neither target_fx nor target_bulbo.
			d.AddComponent<fx_postes>();
		}

		// The HUD and the race's menu are made before zzMain, so their Start runs before principal's.
		var velo = Texto("velo");
		var hudRight = Texto("hud_right");
		var hudLeft = Texto("hud_left");
		var el321 = Aviso("el321");
		var informacion = Aviso("informacion");
		var negro = Imagen("negro", 0.5f, 0.5f, -1, 1, 1);

		var main = Objeto("zzMain");
		main.AddComponent<AudioSource>();
		main.AddComponent<GUIText>();
		main.AddComponent<NetworkView>();

		var menu = Objeto("menu1");
		// Items sit at heights 0.4, 0.3 and 0.2. The restart button is not kept because principal
		// needs no reference to it.
		var esp = ItemMenu("esp", 0.4f, main, "mainmenu", out var botonEsp);
		var reinicia = ItemMenu("reinicia", 0.3f, main, "restart", out _);
		var comparte = ItemMenu("tweet", 0.2f, main, "tweet", out var botonTweet);
		menu.AddComponent<fx_menu>().botones = new[] { esp, reinicia, comparte };
		var bcar = Boton(Imagen("bcar", 0.9f, 0.2f, 2, 0.08f, 0.08f), null, "resetea_player");
		var bcamara = Boton(Imagen("bcamara", 0.9f, 0.35f, 2, 0.08f, 0.08f), camara, "cam");
		var bpausa = Boton(Imagen("bpausa", 0.95f, 0.92f, 2, 0.06f, 0.06f), main, "pausa");

		// Every field below is set before the first Host.Step, which is where principal's Start
		// runs.
		var p = main.AddComponent<principal>();
		p.canciones = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		p.start = new AudioClip();
		p.pulsa = new AudioClip();
		p.victoria = new AudioClip();
		p.el321 = el321.gameObject;
		p.informacion = informacion.gameObject;
		p.negro = negro.gameObject;
		p.menu1 = menu;
		p.minimapcamera = minimapa;
		p.hud_right = hudRight;
		p.hud_left = hudLeft;
		p.velo = velo;
		// In order: primero, chek, ultimo.
		p.materiales = new[] { Material("primero"), Material("chek"), Material("ultimo") };
		p.mat_postes = matPostes;
		p.bulbo = bulbo;
		// These four come back from Host.Prefab, so they stay out of the scene as assets. There is
		// one racing car and one traffic car.
		p.luz_postes_abajo = LuzSuelo();
		p.chek_prefab = Chekpoint();
		p.carros = new[] { Carro() };
		p.prefab = new[] { Trafico() };
		p.camara = camara.transform;
		p.niveles = niveles;
		p.nivel = niveles[0];
		// The same checkpoint array the first level's Level_constructor holds.
		p.puntos = niveles[0].GetComponent<Level_constructor>().puntos;
		p.prac_inicio = new[] { Objeto("prac_inicio", null, 0, 1, 0).transform };
		// Four empty slots each, left for principal to fill.
		p.robotcar = new GameObject[4];
		p.sartpos = new Vector3[4];
		p.pos_hor = new int[4];
		p.bcar = bcar.gameObject;
		p.bcamera = bcamara.gameObject;
		p.tboton_esp = esp.GetComponent<fx_boton>().texto.guiText;
		p.boton_esp = botonEsp.gameObject;
		// Unlike bcar and bcamera, which are GameObjects, this is the GUITexture itself.
		p.bpausa = bpausa.fireButton;
		p.pausatexture = new Texture();
		p.playtexture = new Texture();
		p.twitter = botonTweet.gameObject;
		return p;
	}

	static GameObject LuzSuelo()
	{
		var luz = Objeto("luz_postes_abajo");
		luz.AddComponent<Light>();
		return Host.Prefab(luz);
	}

	static GameObject Chekpoint()
	{
		var c = Objeto("chekpoint");
		var m = Material("chek");
		Pinta(c, m);
		// A trigger 16 wide and 1 deep: a gate across the road. Its "chek" material is a separate
		// object from the one in p.materiales.
		Caja(c, 16, 8, 1, true);
		c.AddComponent<AudioSource>();
		c.AddComponent<chekpoint>();
		Objeto("marca", c.transform, 0, 3, 0);
		return Host.Prefab(c);
	}

	static Mesh Malla()
	{
		var m = new Mesh();
		// The corners of a 1.8 by 4 rectangle at height 0, plus one point 0.5 up at the centre. No
		// triangles are given.
		m.vertices = new[] { new Vector3(-0.9f, 0, 2), new Vector3(0.9f, 0, 2), new Vector3(-0.9f, 0, -2), new Vector3(0.9f, 0, -2), new Vector3(0, 0.5f, 0) };
		return m;
	}

	/// <summary>The player's (and robots') car.</summary>
	static GameObject Carro()
	{
		var c = Objeto("carro");
		c.tag = "jugador";
		c.AddComponent<Rigidbody>().mass = 150;
		Caja(c, 1.8f, 1, 4);
		c.AddComponent<NetworkView>();
		c.AddComponent<AudioSource>();

		var body = Objeto("body", c.transform);
		Pinta(body, new Material { name = "pintura" });
		body.AddComponent<MeshFilter>().sharedMesh = Malla();
		body.AddComponent<AudioSource>();
		var rotas = new Transform[9];
		// Even i goes on the left (x -0.8) and odd on the right. Indices 0–3 are at the front (z
		// 2) and 4–8 at the rear, so four lights front and five rear.
		for (int i = 0; i < 9; i++) rotas[i] = Objeto("luz_rota" + i, body.transform, i % 2 == 0 ? -0.8f : 0.8f, 0, i < 4 ? 2 : -2).transform;
		body.AddComponent<deformacion_jose>().luces_freno = rotas;
		Pinta(Objeto("body_1", c.transform));
		Objeto("pos_camara", c.transform, 0, 3, -8);
		Objeto("pos_cam_flecha", c.transform, 0, 1, 2);

		var ruedas = Objeto("WheelColliders", c.transform);
		var w = new WheelCollider[4];
		string[] nombres = { "FL", "FR", "BL", "BR" };
		for (int i = 0; i < 4; i++)
		{
			w[i] = Objeto(nombres[i], ruedas.transform, i % 2 == 0 ? -0.8f : 0.8f, -0.1f, i < 2 ? 1.3f : -1.3f).AddComponent<WheelCollider>();
			w[i].radius = 0.4f;
			w[i].suspensionDistance = 0.2f;
		}
		// collision_car counts hits on colliders with "esque" in their name.
		foreach (var e in new[] { "esquina_esque_fl", "esquina_esque_fr", "esquina_esque_bl", "esquina_esque_br" })
		{
			// A name ending in "l" goes left and one containing "_f" goes front. For example,
			// "esquina_esque_br" ends up at x 0.9, z -2.
			var esquina = Objeto(e, c.transform, e.EndsWith("l") ? -0.9f : 0.9f, 0, e.Contains("_f") ? 2 : -2);
			Caja(esquina, 0.4f, 0.4f, 0.4f);
		}
		var colCarro = Objeto("col_carro", c.transform);
		colCarro.tag = "col_carro";
		// A trigger slightly inside the 1.8 × 1 × 4 body box.
		Caja(colCarro, 1.6f, 0.8f, 3.6f, true);
		// A 2 × 1 × 2 trigger 3 units ahead of the car's centre.
		var ojos = Objeto("ojos_car", Objeto("ojos", c.transform).transform, 0, 0, 3);
		Caja(ojos, 2, 1, 2, true);
		ojos.AddComponent<ojos_car>().mat_postes = new Material { name = "poste_roto" };

		var luces = new GameObject[7];
		// Indices 0–3 go at the rear (z -2) and 4–6 at the front. Each light is painted as it is
		// stored.
		for (int i = 0; i < 7; i++) Pinta(luces[i] = Objeto("luz" + i, c.transform, 0, 0, i < 4 ? -2 : 2));
		var placa = Objeto("placa", c.transform, 0, 0, -2).AddComponent<TextMesh>();
		var avatar = Objeto("avatar", c.transform, 0, 0.6f, 0);
		Pinta(avatar);
		var sombra = Objeto("sombra", c.transform, 0, -0.5f, 0);
		Pinta(sombra);

		var s = c.AddComponent<PlayerCar_Script>();
		s.FrontLeftWheel = w[0];
		s.FrontRightWheel = w[1];
		s.backLeft = w[2];
		s.backRight = w[3];
		// Six gear ratios, from 4.31 for first gear down to 0.93.
		s.GearRatio = new[] { 4.31f, 2.71f, 1.88f, 1.41f, 1.13f, 0.93f };
		s.luces_freno = luces;
		s.placa = placa;
		s.avatar = avatar.transform;
		s.mat_avatar = new Material { name = "avatar_robot" };
		s.sombra = sombra.transform;
		s.motor = new AudioClip();
		s.expSound = new AudioClip();

		var k = c.AddComponent<collision_car>();
		k.SlipPrefab = Objeto("humo", c.transform).AddComponent<ParticleEmitter>();
		k.fuego = Objeto("fuego", c.transform).AddComponent<ParticleEmitter>();
		k.exp1 = Objeto("exp1", c.transform).AddComponent<ParticleEmitter>();
		k.exp2 = Objeto("exp2", c.transform).AddComponent<ParticleEmitter>();
		// Only the two explosion emitters start off. Smoke and fire keep the emitter's default.
		k.exp1.emit = k.exp2.emit = false;
		k.elbody = body;
		k.mat_quemado = new Material { name = "quemado" };
		// A single clip object fills all five sound fields.
		k.expSound = k.expSound2 = k.expSound3 = k.expSound4 = k.expSound5 = new AudioClip();
		return Host.Prefab(c);
	}

	/// <summary>A traffic car.</summary>
	static GameObject Trafico()
	{
		var c = Objeto("trafico");
		c.tag = "car_fake";
		c.AddComponent<Rigidbody>().mass = 1000;
		Caja(c, 1.8f, 1.2f, 4);
		c.AddComponent<AudioSource>();
		Pinta(c);
		var ai = c.AddComponent<ai_simple>();
		var ruedas = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// Same wheel layout as the player car's colliders, in the order FL, FR, BL, BR, which
			// the next four lines depend on.
			ruedas[i] = Objeto("rueda" + i, c.transform, i % 2 == 0 ? -0.8f : 0.8f, -0.5f, i < 2 ? 1.3f : -1.3f).transform;
			Pinta(ruedas[i].gameObject);
		}
		ai.rueda1 = ruedas[0];
		ai.rueda2 = ruedas[1];
		ai.rueda3 = ruedas[2];
		ai.rueda4 = ruedas[3];
		ai.sombra = Objeto("sombra", c.transform, 0, -0.9f, 0).transform;
		Pinta(ai.sombra.gameObject);
		ai.luces = new Transform[5];
		// Indices 0–1 go at the rear and 2–4 at the front.
		for (int i = 0; i < 5; i++) ai.luces[i] = Objeto("luz" + i, c.transform, 0, 0, i < 2 ? -2 : 2).transform;
		ai.expSound = new AudioClip();
		ai.bocina = new AudioClip();
		return Host.Prefab(c);
	}
}
