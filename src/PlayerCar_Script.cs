/*
 * Drives one race car in Unity, either from local input (tilt and touch when an accelerometer
 * exists, axes and keys otherwise) or as an AI that steers toward race points, and in multiplayer
 * marks cars this peer does not own as robots. Start sets up physics, gear reciprocals, camera and
 * plate, and holds the rear wheels with light brake torque until arranca releases them and sets
 * comienza. Update projects the shadow every frame and, for the local car once started, samples
 * speed and engine RPM, sets audio pitch, and applies either player input or the AI's inputSteer
 * and inputTorque to the front wheels. FixedUpdate shifts gears and detects a stuck robot, first
 * backing it up and then calling resetea. cruzarobot moves punto and punto2 along the level's
 * point list and calls termine at the last checkpoint, which reports the finish to principal.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
[Serializable]
public class PlayerCar_Script : MonoBehaviour
{
	/// <summary>
	/// Found by name in Start for the player car; Update shows it while the car has barely moved,
	/// and resetea_player hides it.
	/// </summary>
	public GameObject bcar;

	public TextMesh placa;

	public WheelCollider FrontLeftWheel;

	public WheelCollider FrontRightWheel;

	public WheelCollider backRight;

	public WheelCollider backLeft;

	public float[] GearRatio;

	/// <summary>
	/// Per-gear torque multiplier holding 1/ratio in six slots, so with ratio 4 and EngineTorque
	/// 600 each front wheel gets 150.
	/// </summary>
	private float[] Re_GearRatio;

	public int CurrentGear;

	public float EngineTorque = 600;

	public float MaxEngineRPM = 3000;

	/// <summary>
	/// Lets Update turn EngineRPM into a pitch offset by multiplying; with MaxEngineRPM 3000, an
	/// RPM of 1500 adds 0.5.
	/// </summary>
	private float recip_maxEngine;

	public float MinEngineRPM = 1000;

	public AudioClip motor;

	public AudioClip expSound;

	public GameObject micamara;

	public int quiensoy;

	public bool multiplayer;

	/// <summary>
	/// Derived in Update from front wheel rpm and the gear ratio, decays by 1% per sample while
	/// either front wheel is airborne, and drives ShiftGears.
	/// </summary>
	private float EngineRPM;

	private float zAngle;

	/// <summary>
	/// Tilt steering multiplier: Freno sets 2, QuitaFreno sets 1, and FixedUpdate resets it to 1
	/// below 10 units/s.
	/// </summary>
	private float frenando = 1;

	private bool estoyAcelerando;

	/// <summary>
	/// Half the screen width; touches right of it accelerate, touches left of it brake or reverse.
	/// </summary>
	private int ancho;

	private int alto;

	public GameObject waypointContainer;

	public GameObject nivel;

	public Transform[] puntos;

	public bool comienza;

	public bool llegue;

	public GameObject bofy_fx;

	public GameObject[] luces_freno;

	private float apoyo_audio;

	private bool movil;

	public Transform sombra;

	private RaycastHit rcHit;

	public int pos_hor;

	public bool Es_Robot;

	private double lastInterval;

	private int proximo;

	private int proximo2;

	/// <summary>
	/// Set after a stall triggers a back-up; a second stall while set calls resetea, and
	/// NavigateTowardsWaypoint clears it once squared speed exceeds 256.
	/// </summary>
	private bool bol_reset;

	/// <summary>
	/// True while gira or gira2 holds a fixed steer value; navigation and the stall check skip
	/// while it is set.
	/// </summary>
	private bool bol_girando;

	public bool EsCarrera = true;

	private bool para;

	private UnityScript.Lang.Array waypoints;

	private int indice;

	/// <summary>
	/// Advanced by period instead of being set to Time.time, so after a long frame the sampling and
	/// AI steps run every frame until they catch up.
	/// </summary>
	private float nextActionTime = 0;

	private float period = 0.1f;

	public bool soyyo;

	public int currentWaypoint;

	/// <summary>
	/// True during the back-up phase after a stall; blocked clears it, and NavigateTowardsWaypoint
	/// and frena do nothing while it is set.
	/// </summary>
	private bool retrocede;

	private UnityScript.Lang.Array padonde;

	private UnityScript.Lang.Array carrera;

	/// <summary>
	/// Current target: a level point shifted by pos_hor along that point's right vector; punto2 is
	/// the next one, used to brake ahead of turns.
	/// </summary>
	public Vector3 punto;

	private Vector3 punto2;

	public Vector3 lastpunto;

	private Vector3 lastpos;

	private adonde lpadonde;

	private adonde lpadonde2;

	private float inputSteer;

	private float inputTorque;

	private int layerMask;

	private float GroundDis;

	private Vector3 dirForward;

	private Quaternion newRot;

	public bool DeDia;

	/// <summary>
	/// Squared speed, so thresholds compare squares: 100 is 10 units/s, 256 is 16 and 400 is 20.
	/// </summary>
	private float velocidad_cuadrado;

	public float velo;

	public float velo_player;

	public bool pausa;

	public Transform avatar;

	public Material mat_avatar;

	public virtual IEnumerator Start()
	{
		// Computed here, once MaxEngineRPM holds the value set in the Inspector.
		recip_maxEngine = 1 / MaxEngineRPM;
		// Game type 3 forces multiplayer, which turns cars this peer does not own into robots
		// below.
		if (home.tipo_juego == 3) {
			multiplayer=true;
		}
		audio.pitch = 0.2f;
		movil = SystemInfo.supportsAccelerometer;
		lastpos = transform.position;
		// Lowering the centre of mass to y -1.5 and then setting z to -0.15 makes the car resist
		// rolling; each line rebuilds the vector because centerOfMass is a struct property.
		rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, -1.5f, rigidbody.centerOfMass.z);
		rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, rigidbody.centerOfMass.y, -0.15f);
		Re_GearRatio = new float[6];
		// Every ratio must be nonzero; a ratio of 0 yields an infinite multiplier.
		for (int i=0; i < GearRatio.Length; i++) {
			Re_GearRatio[i] = 1 / GearRatio[i];
		}
		ancho = Screen.width/2;
		alto = Screen.height/2;
		// Cars not owned in multiplayer keep soyyo false, so Update only moves their shadow and
		// they take no input or AI steering.
		if (networkView.isMine || !multiplayer) {
			soyyo = true;
		} else {
			transform.name = "LosOtros";
			transform.tag = "Robot";
			Es_Robot = true;
		}
		// Local robots also pass here and get race points, but only the player car gets the
		// camera, the bcar link and the typed plate text.
		if (soyyo) {
			if (EsCarrera) {
				busca2();
			}
			if (!Es_Robot) {
				if (home.sombras || home.force_sombras) {
					transform.Find("body").renderer.receiveShadows=true;
				}
				placa.text = home.stringToEdit;
				micamara = GameObject.Find("Camara");
				((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).target = transform;
				((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).target_pos = transform.Find("pos_camara");
				bcar = GameObject.Find("bcar");
				((botones) bcar.GetComponent(typeof(botones))).objeto = gameObject;
				bcar.active = false;
				((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).arranca();
			} else {
				placa.text = "borrar";
				placa.active = false;
				avatar_robot();
				transform.Find("pos_cam_flecha").name = "nada";
			}
			waypointContainer = GameObject.Find("tr");
		} else {
			avatar_robot();
			transform.Find("pos_cam_flecha").name = "nada";
		}
		// Volume starts at 0 and is raised to 1 after the 0.1 s wait below.
		if (home.sound_fx) {
			audio.volume=0;
			audio.clip = motor;
			audio.Play();
		}
		apaga_luces();
		// Light rear braking holds the car on the grid until arranca clears it.
		backLeft.brakeTorque = 50;
		backRight.brakeTorque = 50;
		yield return new WaitForSeconds(0.1f);

		audio.volume = 1;
	}
	public virtual void avatar_robot()
	{
		avatar.renderer.material = mat_avatar;
	}
	/// <summary>
	/// Releases the grid brake and, for the local car, starts the stall clock and sets comienza,
	/// which Update and FixedUpdate require before driving.
	/// </summary>
	public virtual void arranca()
	{
		backLeft.brakeTorque = 0;
		backRight.brakeTorque = 0;
		luces_freno[0].renderer.enabled=false;
		luces_freno[1].renderer.enabled=false;
		if (soyyo) {
			lastInterval = Time.time;
			comienza = true;
		}
	}
	public virtual void Sombra()
	{
		// Casts straight down against layer 11 only; with no hit the shadow keeps its last pose.
		if (Physics.Raycast(transform.position, new Vector3(0, -1, 0) , out rcHit, Mathf.Infinity, 1 << 11)) {
			// Crossing the car's right vector with the surface normal gives a forward lying in the
			// surface, so the shadow tilts with the slope while keeping the car's yaw.
			dirForward = Vector3.Normalize(Vector3.Cross(transform.right, rcHit.normal));
			if (dirForward != Vector3.zero) {
				newRot = Quaternion.LookRotation(dirForward, rcHit.normal);
				Quaternion d = sombra.rotation;
				Vector3 r = new Vector3(newRot.eulerAngles.x, transform.eulerAngles.y, newRot.eulerAngles.z);
				d.eulerAngles = r;
				sombra.rotation = d;
				sombra.transform.position = rcHit.point + new Vector3(0,0.05f,0);
			} else {
				// A zero forward means the car's right is parallel to the normal, and the shadow
				// is parked far away.
				sombra.transform.position = new Vector3(5550,-5550.15f,-5550);
			}
		}
	}
	public virtual void apaga_luces()
	{
		luces_freno[2].renderer.enabled=false;
		luces_freno[3].renderer.enabled=false;
		// By day lights 4 to 6 are off; at night robots light 4 and the player lights 5 and 6.
		if (!home.denoche) {
			luces_freno[4].renderer.enabled=false;
			luces_freno[5].renderer.enabled=false;
			luces_freno[6].renderer.enabled=false;
		} else if (Es_Robot) {
			luces_freno[4].renderer.enabled=true;
			luces_freno[5].renderer.enabled=false;
			luces_freno[6].renderer.enabled=false;
		} else {
			luces_freno[4].renderer.enabled=false;
			luces_freno[5].renderer.enabled=true;
			luces_freno[6].renderer.enabled=true;
		}
	}
	public virtual IEnumerator cayo_al_agua()
	{
		// The player hides the arrow, leaves camera 1 if active, drops the camera target, waits 1
		// to 2.5 s, resets, then restores target, arrow (except game type 0) and camera; robots
		// wait 2 s and respawn.
		if (!Es_Robot) {
			bool vuelve = false;
			((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).flecha2.renderer.enabled = false;
			if (((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).num_camara == 1) {
				StartCoroutine(((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).cam());
				vuelve = true;
			}
			yield return null;
			((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).target = null;
			yield return new WaitForSeconds(1 + UnityEngine.Random.value * 1.5f);
			resetea_player();
			((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).target = transform;
			if (home.tipo_juego != 0) {
				((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).flecha2.renderer.enabled = true;
			}
			if (vuelve) {
				StartCoroutine(((CamSmoothFollow) micamara.GetComponent(typeof(CamSmoothFollow))).cam());
			}
		} else {
			yield return new WaitForSeconds(2);
			StartCoroutine(resetea());
		}
	}
	public virtual void resetea_player()
	{
		bcar.active = false;
		// Outside race mode the car goes above the nearest child of waypointContainer; in race
		// mode resetea handles it.
		if (!EsCarrera) {
			UnityScript.Lang.Array ws = (UnityScript.Lang.Array) waypointContainer.GetComponentsInChildren(typeof(Transform));
			Vector3 minDistPos = new Vector3();
			// Only waypoints nearer than 5000 units qualify; with none, minDistPos stays zero and
			// the car lands at (0, 1.6, 0).
			int curMinDistance = 5000;
			foreach (Transform w in ws) {
				if (w != waypointContainer.transform) {
					// Measuring at the car's own height ignores the waypoint's elevation, so only
					// horizontal distance counts.
					Vector3 d = transform.InverseTransformPoint(new Vector3(w.position.x,transform.position.y,w.position.z));
					if (d.magnitude < curMinDistance) {
						curMinDistance = (int) d.magnitude;
						minDistPos = w.position;
					}
				}
			}
			rigidbody.velocity = new Vector3(1, 0, 0);
			rigidbody.angularVelocity = Vector3.zero;
			transform.position = minDistPos + new Vector3(0,1.6f,0);
			// Zeroing pitch, then roll, keeps only the yaw so the car lands upright.
			Vector3 fv = transform.eulerAngles;fv.x=0;transform.eulerAngles = fv;
			fv = transform.eulerAngles;fv.z=0;transform.eulerAngles = fv;
		} else {
			StartCoroutine(resetea());
		}
	}
	public virtual void Freno()
	{
		// Below 100 wheel rpm with no throttle this reverses with lights 2 and 3; otherwise it
		// brakes at 600 with lights 0 and 1 and doubles tilt steering.
		if (FrontLeftWheel.rpm < 100 && !estoyAcelerando) {
			QuitaFreno();
			FrontLeftWheel.motorTorque = -EngineTorque * Re_GearRatio[CurrentGear];
			FrontRightWheel.motorTorque = -EngineTorque * Re_GearRatio[CurrentGear];
			luces_freno[2].renderer.enabled=true;
			luces_freno[3].renderer.enabled=true;
		} else {
			luces_freno[0].renderer.enabled=true;		luces_freno[1].renderer.enabled=true;
			luces_freno[2].renderer.enabled=false;		luces_freno[3].renderer.enabled=false;
			backLeft.brakeTorque = 600;
			backRight.brakeTorque = 600;
			frenando = 2;
		}
	}
	/// <summary>
	/// Returns lights, brakes, front torque and inputTorque to neutral; callers resuming throttle
	/// set estoyAcelerando afterwards.
	/// </summary>
	public virtual void QuitaFreno()
	{
		luces_freno[2].renderer.enabled=false;
		luces_freno[3].renderer.enabled=false;
		luces_freno[0].renderer.enabled=false;		luces_freno[1].renderer.enabled=false;
		frenando = 1;
		backLeft.brakeTorque = 0;
		backRight.brakeTorque = 0;
		FrontLeftWheel.motorTorque = 0;
		FrontRightWheel.motorTorque = 0;
		inputTorque = 0;
	}
	public virtual void Acelera()
	{
		print("aca");
		luces_freno[2].renderer.enabled=false;
		luces_freno[3].renderer.enabled=false;
		// Setting this makes a following Freno brake instead of reverse.
		estoyAcelerando = true;
		FrontLeftWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear];
		FrontRightWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear];
	}
	public virtual void busca2()
	{
		// The level's list needs at least two points; e.g. pos_hor 2 places each target two units
		// to that point's right.
		puntos =  ((Level_constructor) nivel.GetComponent(typeof(Level_constructor))).puntos;
		punto = puntos[0].position + pos_hor * puntos[0].right;
		punto2 = puntos[1].position ;
		punto2 = punto2 + pos_hor * puntos[1].right;
		lastpunto = transform.position;
	}
	public virtual IEnumerator resetea()
	{
		// Storing the position before the teleport makes the next stall check see a large move, so
		// the car is not counted as stuck.
		lastpos = transform.localPosition;
		rigidbody.velocity = new Vector3(1, 0, 0);
		rigidbody.angularVelocity = Vector3.zero;
		// Respawns half a unit above lastpunto, shifted randomly -2 to +2 units along the car's
		// right, facing punto.
		transform.position = lastpunto + new Vector3(0,0.5f,0) + transform.right * (-2 + 4 * UnityEngine.Random.value);
		transform.LookAt(punto);
		yield return null;
		yield return new WaitForSeconds(10);
		print("aca");
	}
	public virtual IEnumerator gira()
	{
		// The current steer sign picks the side, zero counting as right, and 0.7 is held for 0.6 s
		// because navigation skips while bol_girando is set.
		if (!bol_girando) {
			bol_girando=true;
			if (inputSteer >= 0)
				inputSteer = 0.7f;
			else
				inputSteer=-0.7f;
			yield return new WaitForSeconds(0.6f);
			bol_girando = false;
		}
	}
	public virtual IEnumerator gira2()
	{
		// A milder, shorter swerve than gira: 0.5 held for 0.3 s.
		if (!bol_girando) {
			bol_girando = true;
			if (inputSteer >= 0)
				inputSteer = 0.5f;
			else
				inputSteer = -0.5f;
			yield return new WaitForSeconds(0.3f);
			bol_girando = false;
		}
	}
	public virtual void FixedUpdate()
	{
		if (soyyo) {
			ShiftGears();
			if (velocidad_cuadrado < 100) {
				frenando=1;
			}
			if (!llegue && comienza && Es_Robot && !pausa) {
				// A hit on layers 10 or 14 within 25 units ahead starts a swerve; the
				// nextActionTime > 1 gate skips this for about the first ten AI steps.
				if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), 25, 1 << 10 | 1 << 14) && nextActionTime > 1) {
					StartCoroutine(gira2());
				}
				double interval = Time.time;
				if (!bol_girando && interval > lastInterval + 1) {
					lastInterval = interval;
					// A robot that moved under about 0.45 units (squared 0.2) in a second is
					// stuck: the first time it reverses at torque -3 with mirrored steering for 1
					// s, the next time it respawns.
					if ((lastpos - transform.position).sqrMagnitude < 0.2f) {
						if (!bol_reset) {
							bol_reset = true;
							retrocede = true;
							CurrentGear=0;
							luces_freno[2].renderer.enabled=true;
							luces_freno[3].renderer.enabled=true;
							if (home.sound_fx) {
								AudioSource.PlayClipAtPoint(expSound, transform.position);
							}
							inputTorque = -3;
							inputSteer = -inputSteer;
							StartCoroutine(blocked(1));
						} else StartCoroutine(resetea());
					}
					lastpos = transform.localPosition;
				}
			}
		}
	}
	public virtual void Update()
	{
		Sombra();
		if (soyyo) {
			if (!llegue && comienza) {
				if (Time.time > nextActionTime) {
					velocidad_cuadrado = rigidbody.velocity.sqrMagnitude;
					velo = rigidbody.velocity.magnitude;
					if (!Es_Robot) {
						// Robots advance the timer in their own block below, so each sample step
						// also runs navigation.
						nextActionTime += period;
						velo_player = velo;
					}
					// Drag grows with speed, e.g. 0.08 at 20 units/s.
					rigidbody.drag = velo * 0.004f;
					if (FrontLeftWheel.isGrounded && FrontRightWheel.isGrounded) {
						// Average front rpm times ratio: 400 and 600 rpm in ratio 3 give 1500.
						EngineRPM = (FrontLeftWheel.rpm + FrontRightWheel.rpm) * 0.5f * GearRatio[CurrentGear];
					} else {
						EngineRPM *= 0.99f;
					}
					audio.pitch = 0.2f;
					apoyo_audio = EngineRPM * recip_maxEngine;
					// Pitch is 0.2 plus the absolute RPM fraction, capped at 2; 1500 of 3000 gives
					// 0.7.
					audio.pitch += apoyo_audio>0 ? apoyo_audio : -apoyo_audio;
					if (audio.pitch > 2) {
						audio.pitch = 2;
					}
				}
				if (Es_Robot) {
					if (Time.time > nextActionTime) {
						nextActionTime += period;
						NavigateTowardsWaypoint();
					}
					FrontLeftWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear] * inputTorque;
					FrontRightWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear] * inputTorque;
					// An inputSteer of ±1 maps to ±25 degrees.
					FrontLeftWheel.steerAngle = inputSteer * 25;
					FrontRightWheel.steerAngle = inputSteer * 25;
				} else if (soyyo) {
					double interval = Time.time;
					// Every 1.5 s, once 6 s of play time have passed, bcar shows if the player
					// moved under about 0.45 units.
					if (interval > lastInterval + 1.5 && interval > 6) {
						lastInterval = interval;
						Vector3 direcc = (lastpos - transform.position);
						if (direcc.sqrMagnitude < 0.2f) {
							bcar.active = true;
						} else {
							bcar.active = false;
						}
						lastpos = transform.localPosition;
					}
					if (movil) {
						FrontLeftWheel.steerAngle = 20 * Input.acceleration.x * frenando;
						FrontRightWheel.steerAngle = 20 * Input.acceleration.x * frenando;
						// Only stationary and ended touches act, so a moving finger does nothing;
						// lifting a finger undoes its side's action.
						for (int i=0; i < Input.touchCount; i++) {
							if (Input.GetTouch(i).phase == TouchPhase.Stationary) {
								if (Input.GetTouch(i).position.x > ancho) {
									FrontLeftWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear];
									FrontRightWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear];
									estoyAcelerando = true;
								} if (Input.GetTouch(i).position.x < ancho) {
									FrontLeftWheel.motorTorque = -EngineTorque * Re_GearRatio[CurrentGear];
									FrontRightWheel.motorTorque = -EngineTorque * Re_GearRatio[CurrentGear];
									Freno();
								}
							}
							if (Input.GetTouch(i).phase == TouchPhase.Ended) {
								if (Input.GetTouch(i).position.x > ancho) {
									FrontLeftWheel.motorTorque = 0;
									FrontRightWheel.motorTorque = 0;
									estoyAcelerando = false;
								} if (Input.GetTouch(i).position.x < ancho) {
									QuitaFreno();
								}
							}
						}
					} else {
						// Keyboard steering reaches 10 degrees, half the tilt range.
						FrontLeftWheel.steerAngle = 10 * Input.GetAxis("Horizontal");
						FrontRightWheel.steerAngle = 10 * Input.GetAxis("Horizontal");
						if (Input.GetAxis("Vertical") != 0) {
							FrontLeftWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear] * Input.GetAxis("Vertical");
							FrontRightWheel.motorTorque = EngineTorque * Re_GearRatio[CurrentGear] * Input.GetAxis("Vertical");
							// Clearing estoyAcelerando first lets Freno reverse at low rpm instead
							// of braking.
							if (Input.GetAxis("Vertical") < 0) {
								estoyAcelerando = false;
								Freno();
							} else {
								luces_freno[2].renderer.enabled=false;
								luces_freno[3].renderer.enabled=false;
							}
							if (Mathf.Abs(Input.GetAxis("Vertical")) < 0.02f) {
								QuitaFreno();
								estoyAcelerando = true;
							}
						}
					}
					if (Input.GetKeyDown("space")){
						Freno();
					}if (Input.GetKeyUp("space") || Input.GetKeyUp("down") || Input.GetKeyUp("s")){
						QuitaFreno();
						estoyAcelerando = true;
					}
				}
			}
		}
	}
	/// <summary>
	/// Ends the back-up after waitTime; bol_reset stays set, so a repeat stall respawns.
	/// </summary>
	public virtual IEnumerator blocked(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		retrocede=false;
		luces_freno[2].renderer.enabled=false;
		luces_freno[3].renderer.enabled=false;
		if (home.sound_fx) {
			AudioSource.PlayClipAtPoint(expSound, transform.position);
		}
	}
	public virtual void ShiftGears()
	{
		// Upshift picks the first gear keeping front-left rpm under the max; with ratios {4, 3,
		// 2}, rpm 900 and max 3000, 3600 fails and 2700 passes, giving gear 1. If no gear
		// qualifies, the gear stays.
		if (EngineRPM >= MaxEngineRPM) {
			int i = CurrentGear;
			for (int i2=0; i2 < GearRatio.Length; i2++) {
				if (FrontLeftWheel.rpm * GearRatio[i2] < MaxEngineRPM) {
					i = i2;
					break;
				}
			}
			if (CurrentGear != i) {
				if (home.sound_fx) {
					AudioSource.PlayClipAtPoint(expSound, transform.position);
				}
			}
			CurrentGear = i;
		}
		// Downshift scans from the last gear for the first that keeps rpm above the minimum.
		if (EngineRPM <= MinEngineRPM) {
			int i = CurrentGear;
			for (int i2 = GearRatio.Length - 1; i2 >= 0; i2--) {
				if (FrontLeftWheel.rpm * GearRatio[i2] > MinEngineRPM) {
					i = i2;
					break;
				}
			}
			CurrentGear = i;
		}
	}
	public virtual IEnumerator frena()
	{
		// A 0.01 s pulse of 600 rear brake, then mild 0.4 throttle; skipped while backing up.
		if (!retrocede) {
			luces_freno[0].renderer.enabled=true;
			luces_freno[1].renderer.enabled=true;
			backLeft.brakeTorque = 600;
			backRight.brakeTorque = 600;
			yield return new WaitForSeconds(0.01f);
			backLeft.brakeTorque = 0;
			backRight.brakeTorque = 0;
			inputTorque = 0.4f;
		}
	}
	public virtual void NavigateTowardsWaypoint()
	{
		if (!bol_girando && !retrocede) {
			// Both targets are flattened to the car's height in car space, so x is sideways and z
			// forward.
			Vector3 direcc = transform.InverseTransformPoint(new Vector3(punto.x,transform.position.y,punto.z));
			Vector3 direcc2 = transform.InverseTransformPoint(new Vector3(punto2.x,transform.position.y,punto2.z));
			float distancia = direcc.magnitude;
			// A target over 10 units above, within 20 units and within 5 in world x triggers a
			// respawn.
			if ((punto.y - transform.position.y > 10 && distancia < 20 && Mathf.Abs(punto.x - transform.position.x) < 5)) {
				print((punto.y - transform.position.y) + " y rwm " + distancia);
				print("acaaaaaa " + (punto.x - transform.position.x));
				StartCoroutine(resetea());
			}
			// The sine of the bearing: a target 5 right and 5 ahead gives about 0.71.
			inputSteer = direcc.x / distancia;
			if (!retrocede && !bol_girando) {
				// Within about 18 degrees the car drives with forward share minus steer, unless
				// the next point is more than about 18 degrees off and speed exceeds 20, which
				// brakes at 800.
				if (inputSteer * inputSteer < 0.1f) {
					if (!(direcc2.x * direcc2.x > (0.1f * direcc2.sqrMagnitude)) || velocidad_cuadrado <= 400) {
						backLeft.brakeTorque = 0;
						backRight.brakeTorque = 0;
						inputTorque = direcc.z / distancia - Mathf.Abs(inputSteer);
						luces_freno[0].renderer.enabled=false;
						luces_freno[1].renderer.enabled=false;
					} else {
						backLeft.brakeTorque = 800;
						backRight.brakeTorque = 800;
						luces_freno[0].renderer.enabled=true;
						luces_freno[1].renderer.enabled=true;
					}
					// Negative torque means the target is nearly straight behind, so it turns hard
					// with forward torque.
					if (inputTorque < 0) {
						inputTorque = 2;
						inputSteer = 0.6f;
					}
				} else if (velocidad_cuadrado > 100) {
					StartCoroutine(frena());
				} else {
					inputTorque = 2.4f;
				}
			}
			if (velocidad_cuadrado > 256) {
				bol_reset=false;
			}
		}
	}
	public virtual void anota_llegada()
	{
		((principal) GameObject.Find("zzMain").GetComponent(typeof(principal))).lineademeta(placa.text);
	}
	public virtual IEnumerator termine()
	{
		// llegue makes this run once: it reports the plate, cuts torque, brakes at 600 for 2 s,
		// then drops to the 50 hold.
		if (!llegue) {
			llegue=true;
			anota_llegada();
			inputTorque = 0;
			FrontLeftWheel.motorTorque = 0;
			FrontRightWheel.motorTorque = 0;
			luces_freno[0].renderer.enabled=true;
			luces_freno[1].renderer.enabled=true;
			backLeft.brakeTorque = 600;
			backRight.brakeTorque = 600;
			audio.pitch = 0.2f;
			yield return new WaitForSeconds(2);
			backLeft.brakeTorque = 50;
			backRight.brakeTorque = 50;
		}
	}
	public virtual void cruzarobot()
	{
		if (!llegue) {
			// With total_checks 5, the crossing made while currentWaypoint is 4 finishes the race.
			if ((currentWaypoint + 1) == principal.total_checks) {
				StartCoroutine(termine());
			} else {
				punto = punto2;
				currentWaypoint++;
				// At the end of puntos, punto2 keeps its last value.
				if (currentWaypoint + 1 < puntos.Length) {
					punto2 = puntos[currentWaypoint + 1].position;
					punto2 = punto2 + pos_hor * puntos[currentWaypoint + 1].right;
				}
			}
		}
	}
	public virtual void Main()
	{
	}
}
