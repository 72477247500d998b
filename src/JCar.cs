/*
 * Drives a side-scrolling physics car. Start builds four WheelColliders from the wheel transforms
 * and applies the upgrade levels, fuel, nitro and gun stats read from static fields and
 * PlayerPrefs. Each FixedUpdate then reads input through Controls and turns it into wheel torque,
 * brakes and pitch torque in HandleMotor. Update and LateUpdate run the HUD gauges, slow motion
 * and tutorial time scaling, flip detection, fuel and nitro use, the stuck-car check and camera
 * follow. Collision and trigger handlers award points and start the run-ending coroutines finish
 * or finishPause, which lead to FinishVoid; it computes points and coins, saves records and starts
 * the chained CountStats display.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JCar : MonoBehaviour {

	public GameObject checkForActive;
    public ParticleEmitter blood_effect;
    /// <summary>
    /// True while a BloodEffect coroutine runs, so a second zombie hit on car 4 does not start an
    /// overlapping one.
    /// </summary>
    private bool is_blood_effect;

    /// <summary>
    /// Highest whole km/h reached this run. LateUpdate raises it, and FinishVoid saves it to ach_4
    /// when it beats the stored value.
    /// </summary>
    public int max_speed;
    /// <summary>
    /// Evaluated at the average driven-wheel RPM in HandleMotor. It falls linearly from 5000 at 0
    /// RPM to 0 at 8000 RPM, so dividing by 5000 there turns it into a multiplier of torque between
    /// 1 and 0.
    /// </summary>
    public AnimationCurve power1 = AnimationCurve.Linear(0, 5000, 8000, 0);
    public float suspensionDistance = 0.2f;
    public float springs = 2f;
    public float dampers = 0.01f;
    public float torque = 560f;
    public float brakeTorque = 2000f;
    public float wheelWeight = 3;
        
    /// <summary>
    /// Added to the Rigidbody centre of mass in Start; display scenes replace it before it is
    /// applied.
    /// </summary>
    public Vector3 shiftCentre = new Vector3(0,-0.25f,0);
	
	private Transform camtrans;

	/// <summary>
	/// HandleMotor compares it with each wheel's type by bitwise AND to decide which wheels count
	/// toward the RPM average.
	/// </summary>
	public JWheelType wheelDrive = JWheelType.Front;
	public float idleRPM = 500;

    public Transform wheelFR;
    public Transform wheelFL;
    public Transform wheelBR;
    public Transform wheelBL;

    /// <summary>
    /// Filled in Start in the order FR, FL, BR, BL. HandleMotor gives drive torque only to indexes
    /// 0 and 1 and brakes to 2 and 3. LateUpdate uses index 0 for dust2 and index 2 for dust and
    /// flip scoring.
    /// </summary>
    protected WheelData[] wheels;
    /// <summary>
    /// Static running distance accumulated from wheel RPM in HandleMotor; Start resets it to zero
    /// in race scenes.
    /// </summary>
    public static float totaldist = 0;
    /// <summary>
    /// Metres per second for each unit of wheel RPM. Start computes it after the wheels are
    /// rescaled.
    /// </summary>
    private float rpmtodist;

    public float fwdStiffnessFront = 0.15f;
    public float fwdStiffnessBack = 0.15f;
    public float swyStiffnessFront = 0.03f;
    public float swyStiffnessBack = 0.015f;
    /// <summary>
    /// Static, and rewritten by WheelScale, so it holds the last scaled radius; Start copies it
    /// into every WheelCollider.
    /// </summary>
    public static float wheelRadius = 0.2f;

    /// <summary>
    /// Largest rise and fall of motorRPM per second; HandleMotor multiplies them by the fixed
    /// timestep.
    /// </summary>
    public float maxRPMIncrease = 500;
    public float maxRPMDecrease = 1000;
    private float motorRPM;
    
    public float killEngineSoundTimeout = 3;

	private GameObject cam_menu;
	private Transform mytrans;
	private Rigidbody rig;

    /// <summary>
    /// Rigidbody speed converted from metres per second to km/h, e.g. 10 m/s reads 36.
    /// </summary>
    public float CurrentSpeed { get { return rig.velocity.magnitude * 3.600f; } }
    public float MotorRPM { get { return motorRPM; } }
	public static float TotalDistance { get { return totaldist; } }
	/// <summary>
	/// Static throttle: -1 brakes, values up to 1 drive, and exactly 1.05 marks nitro. LateUpdate
	/// relies on that value to burn nitro instead of fuel.
	/// </summary>
	public static float accel;
	/// <summary>
	/// Pitch input from -1 to 1; FixedUpdate turns it into torque about the car's right axis.
	/// </summary>
	private float steer;

	/// <summary>
	/// Static wallet that FinishVoid adds the run's coins to.
	/// </summary>
	public static int credits = 5000;
	public float fuel = 1000f;
    /// <summary>
    /// Per-car fuel multiplier set in Start. It also scales the fuel gauge's full range, so the
    /// largest tank for this car reads full.
    /// </summary>
    private float mnozh_fuel = 1;
    public float nitro = 1000f;	
	public int scores = 0;
	private GameObject ObjectToDeactivate;
    public LayerMask raycastLayers_fire;
    public GameObject blade_obj;

    public ParticleEmitter dust;
    public ParticleEmitter dust2;
    public ParticleEmitter smoke;
    public ParticleEmitter gun_effect;
    public ParticleEmitter gun_effect_2;
    public ParticleEmitter nitro_effect;


    public static Menu menu;
    /// <summary>
    /// X position of the object named finish, used as the track length for the progress display in
    /// Update.
    /// </summary>
    private int total_width;

    private float lastTime;
    /// <summary>
    /// Time stamp that starts slow motion. Crow hits and achievements set it from Time.time for the
    /// race slow-down; Pause sets it from realtimeSinceStartup for the tutorial freeze.
    /// </summary>
    private float slowlyTime;

    /// <summary>
    /// pre_finish is set when the finish sequence starts and stops camera follow; is_finish is set
    /// when the car reaches the finish trigger.
    /// </summary>
    private bool pre_finish;
    private bool is_finish;
    public static bool is_pause;

	/// <summary>
	/// Set by finishPause; callers check it so only one run-ending coroutine starts.
	/// </summary>
	bool isRunningFinishPause;
    /// <summary>
    /// Blocks a new fire coroutine until the current burst of muzzle effects ends.
    /// </summary>
    private bool firePressed;

    public Texture wheel_1;
    public Texture wheel_2;
    public Texture wheel_3;

    public Material wheels_mat;

    public Texture[] car_skin = new Texture[2];

    private GameObject vorota_left;
    private GameObject vorota_right;

    /// <summary>
    /// Upgrade levels and ammo held statically; Start reads them to set torque, fuel, nitro, wheel
    /// scale, gun and saw.
    /// </summary>
    public static int wheels_lvl;
    public static int engine_lvl;
    public static int fuel_lvl;
    public static int saw_lvl;
    public static int nitro_lvl;
    public static int gun_lvl;
    public static int gun_ammo;

    /// <summary>
    /// Horizontal camera offset used by CameraShake; the normal follow in LateUpdate uses a fixed
    /// -1 instead.
    /// </summary>
    private float _x = -1f;
    public float _y;
    public float _z;
    public float _aspect;
    
    public Renderer car_renderer;
    
    public GameObject mashine_gun;
    public GameObject go_nitro;

    /// <summary>
    /// True during CameraShake so LateUpdate stops overwriting the camera position.
    /// </summary>
    private bool isShake;
    /// <summary>
    /// Makes the low-fuel lamp and hint trigger once per run.
    /// </summary>
    private bool is_lamp = false;

    /// <summary>
    /// Stuck-car timer: the flag asks LateUpdate to set time_car_down five seconds ahead of the
    /// current time.
    /// </summary>
    private bool is_car_down_timer;
    private float time_car_down;

    public GameObject car_collider;
    public GameObject flare_1;
    public GameObject flare_2;

    /// <summary>
    /// Once set, FixedUpdate stops calling HandleMotor and dust stops, because the WheelColliders
    /// may already be destroyed.
    /// </summary>
    private bool isDesroyWheels;
    private GameObject hint_tutorial;
    public int current_tutorial_step;
    public static TextMesh tutorial_text;
    /// <summary>
    /// While true, Controls reads no input and Update skips the fuel and fall checks.
    /// </summary>
    public bool isBlockControls;

    /// <summary>
    /// Flip state for LateUpdate: 0 is idle, 1 and 3 mean a first quarter turn was seen in either
    /// direction, and 2 and 4 mean the car went upside down. It returns to 0 when a flip completes.
    /// </summary>
    public int flip_pos = 0;
    private int flips;

    private int points;
    private int coins;

    private int zombies_kill;
    private int achieve_distance;

    public static bool isShowAchive;

    /// <summary>
    /// One slot per hint position. DisplayHints ignores new text while the object in that slot
    /// still exists.
    /// </summary>
    private GameObject[] hints = new GameObject[3];

    private Vector3 newPos;

    /// <summary>
    /// -1 while no obstacle has demanded another car; otherwise it holds the car index that
    /// FinishVoid looks up in menu.car_names.
    /// </summary>
    private int isNeedBetterCar = -1;
    
    /// <summary>
    /// Creates a child object at the wheel's position, rotated 90 degrees about Y and placed on
    /// layer 8, adds a WheelCollider to it and returns a WheelData linking it to the mesh. Only
    /// JWheelType.Front takes the front stiffness values; every other type takes the back ones.
    /// Throws when the wheel transform is not assigned.
    /// </summary>
    private WheelData SetWheelParams(Transform wheel, JWheelType wheeltype) {
        if (!wheel) {
            throw new Exception("wheel not connected to script!");
        }
        
        WheelData data = new WheelData();
        
        // set wheelcollider data params
        GameObject wc = new GameObject("WheelCollider"+wheel.name);
        wc.transform.parent = transform;
        wc.transform.position = wheel.position;
        wc.transform.rotation = Quaternion.Euler(new Vector3(0,90,0));
        wc.layer = 8; //wheel layer
        WheelCollider wcc = (WheelCollider) wc.AddComponent(typeof(WheelCollider));
        wcc.motorTorque = 0;
        // create wheel data
        data.transform = wheel;
        data.go = wc;
        data.col = wcc;
        // Rest local position; HandleMotor lowers the mesh to this y minus suspensionDistance when
        // the wheel has no ground hit.
        data.startPos = wc.transform.localPosition;
        data.wheeltype = wheeltype;
        
        // WheelFrictionCurve is a struct, so it is copied out, edited and assigned back for the
        // change to take effect.
        WheelFrictionCurve fWFC = wcc.forwardFriction;
        fWFC.stiffness = wheeltype == JWheelType.Front ? fwdStiffnessFront : fwdStiffnessBack;
        wcc.forwardFriction = fWFC;
        fWFC = wcc.sidewaysFriction;
        fWFC.stiffness = wheeltype == JWheelType.Front ? swyStiffnessFront : swyStiffnessBack;
        wcc.sidewaysFriction = fWFC;
        return data;
    }
	
	/// <summary>
	/// Caches the transform and Rigidbody so Start and the physics callbacks can use them.
	/// </summary>
	private void Awake() {
		mytrans = transform;
		rig = rigidbody;
    }

    #region Pause

        /// <summary>
        /// Forwards an application pause to the Menu found in Start.
        /// </summary>
        void OnApplicationPause() {
	        menu.Pause();
        }
	#endregion
	
	/// <summary>
	/// Sets up the run in order: projector, lamp and skin, then scene-specific setup, then
	/// upgrade-derived stats, then the wheels. The order matters because CheckUpgrades rescales
	/// wheelRadius before rpmtodist is computed and before the WheelColliders copy it.
	/// </summary>
	private void Start() {
		accel = 0;
		cam_menu = GameObject.Find("MenuCamera");
		menu = cam_menu.GetComponent<Menu>();
        menu.instance_projector = (GameObject)Instantiate(menu.projector);

        // Cars 3 and 4 get a wider projector.
        if (Menu.current_car_id == 3) {
        	menu.instance_projector.GetComponent<Projector>().aspectRatio = 3;
        }
        if (Menu.current_car_id == 4) {
        	menu.instance_projector.GetComponent<Projector>().aspectRatio = 2;
        	menu.instance_projector.GetComponent<Projector>().fieldOfView = 40;
        }

        menu.lamp.enabled = false;

        // The saved colour index selects the skin texture; a missing key reads as 0.
        int new_skin_id = PlayerPrefs.GetInt("Car" + Menu.current_car_id + ".Color");
        car_renderer.material.mainTexture = car_skin[new_skin_id];

        // Scenes with build index 0, 1 or 2 get the non-driving display setup in the else branch;
        // every other scene is a driven race.
        if (Application.loadedLevel != 2 && Application.loadedLevel != 0 && Application.loadedLevel != 1) {
            camtrans = Camera.main.transform;
            isBlockControls = false;

            totaldist = 0;

            Destroy(flare_1);
            Destroy(flare_2);

            zombies_kill = PlayerPrefs.GetInt("ach_1");
            achieve_distance = PlayerPrefs.GetInt("ach_3");

            if (Application.loadedLevel == 3 || Application.loadedLevel == 5) {
                vorota_left = GameObject.Find("door_left");
                vorota_right = GameObject.Find("door_right");
            }

            // The finish object's x becomes the track length for the progress display.
            GameObject go_fin = GameObject.Find("finish");
            total_width = (int)go_fin.transform.position.x;
        }
        else {
            // Display setup: no input, no dust or car collider, no audio, and the car and all its
            // children moved to layer 17.
            isBlockControls = true;
            if (Menu.current_car_id == 2) {
        		shiftCentre = new Vector3(0,0,0.3f);
        	} else {
        		shiftCentre = new Vector3(0,0,0);
        	}

            Destroy(dust);
            Destroy(dust2);
            Destroy(car_collider);

            if (Menu.current_car_id == 0 && saw_lvl == 1) {
            	flare_1.SetActive(false);
            	flare_2.SetActive(false);
            }

            audio.Stop();
            gameObject.layer = 17;
            Transform[] allChildren = GetComponentsInChildren<Transform>();
            foreach (Transform child in allChildren) {
                child.gameObject.layer = 17;
            }
        }
        if (!Menu.isSound) {
            audio.Stop();
        }

        // Wheel scale factor per car id: 1 for ids 0, 1 and 3, 1.5 for id 2 and 1.7 for id 4.
        if (Menu.current_car_id < 2) {
        	CheckUpgrades(1f);
	    } else if (Menu.current_car_id == 2) {
	        CheckUpgrades(1.5f);
	    } else if (Menu.current_car_id == 3) {
	        CheckUpgrades(1f);
	    } else if (Menu.current_car_id == 4) {
	        CheckUpgrades(1.7f);
	    }

	    // Engine level picks the base torque (825, 975 or 1200); a completed ach_4 then adds 5
	    // percent, e.g. 975 becomes 1023.75.
	    if (engine_lvl == 0) {
	    	torque = 825;
	    } else if (engine_lvl == 1) {
	    	torque = 975;
	    } else if (engine_lvl == 2) {
	    	torque = 1200;
	    }

        if (PlayerPrefs.GetInt("ach_4") >= menu.achievements_max_points[4]) {
        	torque *= 1.05f;
        }

	    // Fuel multiplier per car, later applied to the tank size for the fuel level; e.g. car 1
	    // at fuel_lvl 1 gets 1300 * 1.31 = 1703.
	    if (Menu.current_car_id == 1) {
	    	mnozh_fuel = 1.31f;
	    } else if (Menu.current_car_id == 2) {
	    	mnozh_fuel = 0.93f;
	    } else if (Menu.current_car_id == 3) {
	    	mnozh_fuel = 1.2f;
	    } else if (Menu.current_car_id == 0 && Menu.current_level_id == 4) {
	    	mnozh_fuel = 0.8f;
	    }
        
        // A completed ach_3 raises the multiplier by 5 percent, so the example tank becomes
        // 1788.15.
        if (PlayerPrefs.GetInt("ach_3") >= menu.achievements_max_points[3]) {
        	mnozh_fuel *= 1.05f;
        }

	    if (fuel_lvl == 0) {
	    	fuel = 700 * mnozh_fuel;
	    } else if (fuel_lvl == 1) {
	    	fuel = 1300 * mnozh_fuel;
	    } else if (fuel_lvl == 2) {
	    	fuel = 2500 * mnozh_fuel;
	    } else if (fuel_lvl == 3) {
	    	fuel = 4000 * mnozh_fuel;
	    }

	    // The nitro tank grows by 1000 per level and by another 1000 with ach_2, so it can reach
	    // 5000, the full range of the nitro gauge.
	    if (nitro_lvl > 0) {
	    	go_nitro.SetActive(true);
	    	menu.butt_nitro.gameObject.SetActive(true);
	    	if (nitro_lvl == 1) {
		    	nitro = 1000f;
		    } else if (nitro_lvl == 2) {
		    	nitro = 2000f;
		    } else if (nitro_lvl == 3) {
		    	nitro = 3000f;
		    } else if (nitro_lvl == 4) {
		    	nitro = 4000f;
		    }
		    if (PlayerPrefs.GetInt("ach_2") >= menu.achievements_max_points[2]) {
        		nitro += 1000;
        	}
	    } else {
	    	go_nitro.SetActive(false);
	    	menu.butt_nitro.gameObject.SetActive(false);
	    }

	    // Sets the nitro needle to its empty angle before Update starts moving it.
	    menu.arrow_2.localRotation = Quaternion.Euler(90f,-266.0f,0f);

	    // Without a gun, ammo is zero and the gun and its HUD are hidden. Otherwise ammo comes
	    // from menu.gun_ammos indexed by level, plus 10 with ach_1.
	    if (gun_lvl == 0) {
	    	gun_ammo = 0;
	    	mashine_gun.SetActive(false);
	    	menu.gui_ammo.gameObject.SetActive(false);
	    	menu.butt_fire.gameObject.SetActive(false);
	    	menu.fire_armor_image.SetActive(false);
	    } else {
	    	gun_ammo = menu.gun_ammos[gun_lvl];
	    	mashine_gun.SetActive(true);
	    	menu.gui_ammo.gameObject.SetActive(true);
	    	menu.butt_fire.gameObject.SetActive(true);
	    	menu.fire_armor_image.SetActive(true);
	    	if (PlayerPrefs.GetInt("ach_1") >= menu.achievements_max_points[1]) {
                gun_ammo += 10;
            }
	    	menu.gui_ammo.text = gun_ammo.ToString();
	    }

	    if (saw_lvl == 1) {
	    	blade_obj.SetActive(true);
	    } else {
	    	blade_obj.SetActive(false);
	    }
            

        // Circumference divided by 60; with radius 0.2 this is about 0.0209 m per RPM per second.
        rpmtodist = (2.0f * Mathf.PI) * wheelRadius / 60.0f;
        // This order fixes the index each wheel has in HandleMotor and LateUpdate.
        wheels = new WheelData[4];
        wheels[0] = SetWheelParams(wheelFR, JWheelType.Front);
        wheels[1] = SetWheelParams(wheelFL, JWheelType.BackBack);
        wheels[2] = SetWheelParams(wheelBR, JWheelType.Back);
        wheels[3] = SetWheelParams(wheelBL, JWheelType.BackBack);
        // JointSpring is also a struct, so it is copied, edited and assigned back.
        foreach (WheelData wheel in wheels) {
            WheelCollider col = wheel.col;
            col.suspensionDistance = suspensionDistance;
            JointSpring spring = col.suspensionSpring;
            spring.spring = springs;
            spring.damper = dampers;
            col.suspensionSpring = spring;
            col.radius = wheelRadius;
            col.mass = wheelWeight;
        }

	    rig.centerOfMass += shiftCentre;
	    rig.mass = rigidbody.mass;
	    // Physics turns on only after the colliders and centre of mass are set.
	    rig.isKinematic = false;

        // Tutorial runs start at step 1 right away.
        if (Menu.isThisTutorial) {
            Tutorial();
        }
    }

    /// <summary>
    /// Applies the wheel upgrade: levels 0, 1 and 2 choose a texture and a scale of 1, 1.05 or 1.1,
    /// multiplied by the per-car factor for_harv. Any other level leaves the wheels and wheelRadius
    /// unchanged.
    /// </summary>
    public void CheckUpgrades(float for_harv) {
    	if (wheels_lvl == 0) {
	    	WheelScale(1f * for_harv);
	    	wheels_mat.mainTexture = wheel_1; 
	    }
	    if (wheels_lvl == 1) {
	    	WheelScale(1.05f * for_harv);
	    	wheels_mat.mainTexture = wheel_2;
	    }
	    if (wheels_lvl == 2) {
	    	WheelScale(1.1f * for_harv);
	    	wheels_mat.mainTexture = wheel_3;
	    }
    }

    /// <summary>
    /// Scales all four wheel meshes uniformly and sets the static wheelRadius to 0.2 times the same
    /// factor. Cars 1 and 3 add an extra 1.15 or 1.2; e.g. car 3 at wheels_lvl 2 gets 1.1 * 1.2 =
    /// 1.32 and radius 0.264.
    /// </summary>
    private void WheelScale(float scale) {
    	float mnozh = 1f;
    	if (Menu.current_car_id == 1) {
	    	mnozh = 1.15f;
	    } else if (Menu.current_car_id == 3) {
	    	mnozh = 1.2f;	
	    }

        float nezh_scale = scale * mnozh;    	
        wheelRadius = 0.2f * nezh_scale;

        wheelFL.localScale = new Vector3(nezh_scale,nezh_scale,nezh_scale);
        wheelFR.localScale = new Vector3(nezh_scale,nezh_scale,nezh_scale);
        wheelBL.localScale = new Vector3(nezh_scale,nezh_scale,nezh_scale);
        wheelBR.localScale = new Vector3(nezh_scale,nezh_scale,nezh_scale);
    }

	/// <summary>
	/// Each physics step outside scenes 0 and 1 keeps the car in the track plane and reads input.
	/// Unless time is nearly stopped, it then applies pitch torque, motor torque and a righting
	/// torque.
	/// </summary>
	void FixedUpdate() {

		if (Application.loadedLevel != 0 && Application.loadedLevel != 1) {	
	        // Upright means a pitch (euler x) within 30 degrees of level. Then Z position and Y
	        // rotation are frozen and yaw is snapped to 90 or 270 (y above 240 picks 270) to keep
	        // the side view. Otherwise X rotation is frozen as well.
	        if ((mytrans.rotation.eulerAngles.x > 0 && mytrans.rotation.eulerAngles.x < 30) ||
                (mytrans.rotation.eulerAngles.x > 330 && mytrans.rotation.eulerAngles.x < 361)) {
	            // not fliped
	            rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
	            int y_ogr = 90;
	            if (mytrans.rotation.eulerAngles.y > 240) {
	                y_ogr = 270;
	            }
	            mytrans.rotation = Quaternion.Euler (mytrans.rotation.eulerAngles.x, y_ogr, mytrans.rotation.eulerAngles.z);
	        }
	        else {
	            // flipped
	            rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	        }

	        // Input is read at the physics rate here; Update also calls Controls while the
	        // tutorial has time stopped.
	        Controls();
	        
	        // Below time scale 0.3, as during the tutorial freeze, no forces are added.
	        if (Time.timeScale > 0.3f) {
	        	// Steer is applied as a velocity change about the car's right axis, so tilt or the
	        	// arrow keys pitch the car both in the air and on the ground.
	        	rig.AddTorque(mytrans.right * steer / 8, ForceMode.VelocityChange);

		        if (!isDesroyWheels) {
	            	HandleMotor(accel);
	            }

		        // Once the car's up vector leans more than 20 degrees, torque is added about the
		        // forward axis from the cross product of world up and the car's up. The sign and
		        // strength (40 or 20) depend on whether the car faces negative x.
		        float angelUp = Vector3.Angle (Vector3.up, mytrans.up);
		        if(angelUp > 20) {
		            Vector3 flipRot;
		            int pow;
		            if(mytrans.forward.x < -0.4f) {
		                flipRot = Vector3.Cross(-Vector3.up, mytrans.up);
		                pow = 40;
		            } else {
		                flipRot = Vector3.Cross(Vector3.up, mytrans.up);
		                pow = 20;
		            }
		            rig.AddTorque(-Vector3.Project(flipRot, mytrans.forward) * pow, ForceMode.Acceleration) ;
		        }
	    	}
	    }
	}

	/// <summary>
	/// When controls are not blocked, resets steer and accel to zero so released input reads as
	/// zero, then reads them. Touch mode steers by tilt and raycasts each touch against layer-14
	/// buttons through the menu camera. Keyboard mode uses the Horizontal and Vertical axes, Left
	/// Shift for nitro and Space for fire. Tutorial steps 2 to 5 are released through ResumePause
	/// when the expected input arrives.
	/// </summary>
	void Controls() {
		if (!isBlockControls) {
			steer = 0f;    
		    accel = 0f;
			if (Menu.isTouch) {
				// Tilt is doubled and clamped, so a tilt of 0.5 already gives full pitch input.
				steer = Input.acceleration.x * 2;
				if (steer > 1) {
					steer = 1;
				}
				if (steer < -1) {
					steer = -1;
				}
					RaycastHit hit;
					foreach (Touch touch in Input.touches) 	{
						// Hit test is limited to 40 units and to layer 14 through the bitmask
						// 1<<14.
						if (Physics.Raycast(cam_menu.camera.ScreenPointToRay(touch.position), out hit, 40, 1<<14)) {
							if (hit.collider == menu.butt_accel) {
								accel = 1;
							} else if (hit.collider == menu.butt_pause) {
								menu.Pause();
							} else if (gun_ammo > 0 && hit.collider == menu.butt_fire) {
                                if (current_tutorial_step == 2) {
                                    ResumePause();
                                }
								if (!firePressed) {
									StartCoroutine (fire(3));
								}
							} else if (nitro_lvl > 0 && hit.collider == menu.butt_nitro) {
                                if (nitro > 0) {
                                    Nitro();
                                }
							}
						}
                        if (current_tutorial_step == 5 && menu.tutorial_bg.activeSelf) {
                            ResumePause();
                        }
                    }
		    // Keyboard Control Scheme
		    } else {
		        steer = Input.GetAxisRaw("Horizontal");
                accel = Input.GetAxisRaw("Vertical");
                // Nitro takes precedence: while Left Shift triggers nitro, Space is ignored.
                if (nitro_lvl > 0 && Input.GetKey(KeyCode.LeftShift) && nitro > 0) {
                    Nitro();
                } else if (gun_ammo > 0 && Input.GetKey(KeyCode.Space)) {
                    if (current_tutorial_step == 2) {
                        ResumePause();
                    }
                    if (!firePressed) {
						StartCoroutine (fire(3));
					}
                }
                // Step 5 resumes on any key.
                if (current_tutorial_step == 5 && Input.anyKey) {
                    ResumePause();
                }
            }

			// _________ Tutorial _________

            if (current_tutorial_step == 4) {
				// Step 4 resumes once steering passes half deflection in either direction.
				if (steer > 0.5f || steer < -0.5f) {
					ResumePause();
				}
			}	        
		}
	}

	/// <summary>
	/// Called each physics step while nitro is held. It marks the throttle as nitro (1.05) and,
	/// only at time scale exactly 1, pushes the car forward and emits one flame particle. It also
	/// releases tutorial step 3.
	/// </summary>
	private void Nitro() {
		if (current_tutorial_step == 3) {
            ResumePause();
        }


        accel = 1.05f;
        if (Time.timeScale == 1) {
	        rigidbody.AddForce(mytrans.forward * 7f, ForceMode.Acceleration);
	        nitro_effect.Emit(1);
        }
	}

    /// <summary>
    /// Ends a tutorial freeze: clears the text and background, restores time scale 1 with a 0.025 s
    /// physics step and full volume, and turns the highlighted control for the step back to white.
    /// Zeroing slowlyTime makes the freeze ramp in Update see an old stamp, so it stops lowering
    /// the time scale and unblocks controls.
    /// </summary>
    private void ResumePause() {
        if (tutorial_text != null) {
            tutorial_text.text = string.Empty;
        }

        menu.tutorial_bg.SetActive(false);
        slowlyTime = 0;  
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.025f;
        AudioListener.volume = 1;
        if (current_tutorial_step == 2) {
            menu.renderer_fire_button.material.color = menu.renderer_color_white;
        } else if (current_tutorial_step == 3) {
            menu.renderer_nitro_button.material.color = menu.renderer_color_white;
        } else if (current_tutorial_step > 4) {
            menu.renderer_fuel_gauge.material.color = menu.renderer_color_white;
        }
    }

	/// <summary>
	/// Starts a tutorial freeze: stamps real time so Update can ramp the time scale to zero, and
	/// mutes audio.
	/// </summary>
	private void Pause() {
        slowlyTime = Time.realtimeSinceStartup;
        AudioListener.volume = 0f;
		if (current_tutorial_step == 2) {
			menu.renderer_accel_button.material.color = menu.renderer_color_white;
		}
	}

	/// <summary>
	/// Runs each frame outside scene 2 while menu touch is blocked. It advances the tutorial by
	/// position, checks the fuel and fall end conditions, and updates the HUD, engine pitch,
	/// particles and both time-scale effects.
	/// </summary>
	private void Update() {
		if (Application.loadedLevel != 2 && Menu.isBlockMenuTouch) {
			if (current_tutorial_step == 1) {
				menu.Lighting(menu.renderer_accel_button);
				// Tutorial steps advance at x positions 21, 100, 135 and 260; steps 2 and 3
				// advance only after their freeze has been released.
				if (mytrans.position.x > 21) {
					Tutorial();
				}
			} else if (current_tutorial_step == 2) {
	            if (Time.timeScale < 1f) {
	                menu.Lighting(menu.renderer_fire_button);
	            } else {
	                if (mytrans.position.x > 100) {
						Tutorial();
					}
	            }				
            } else if (current_tutorial_step == 3) {
	            if (Time.timeScale < 1f) {
	                menu.Lighting(menu.renderer_nitro_button);
	            } else {
	                if (mytrans.position.x > 135) {
						Tutorial();
					}
	            }
            } else if (current_tutorial_step == 4) {
				if (mytrans.position.x > 260) {
					Tutorial();
				}
			} else if (current_tutorial_step == 5) {
				if (Time.timeScale < 1f) {
	                menu.Lighting(menu.renderer_fuel_gauge);
	            }
			}

            // FixedUpdate does not run at time scale 0, so the input that releases a frozen
            // tutorial step is read here instead.
            if (current_tutorial_step > 1) {
                if (Time.timeScale == 0) {
                    Controls();
                }
            }

		    if (!isBlockControls) {						

		        // Running out of fuel below 4 km/h, or falling below y -30, ends the run.
		        if (fuel == 0 && CurrentSpeed < 4) {
		        	if (!isRunningFinishPause) {
		        		StartCoroutine (finishPause (false));
		        	}
		        }
		        
		        if (mytrans.position.y < -30) {
		            if (!isRunningFinishPause) {
		            	StartCoroutine (finishPause (false));
		            }
		        }
		    }
			menu.speed_text.text = (int)CurrentSpeed + string.Empty;
			// The fuel needle maps the fraction of this car's largest tank to angles from 61 down
			// to -61 degrees. E.g. 1300 of 4000 gives 0.325 and 21.35 degrees.
			float step_f = (fuel / (4000 * mnozh_fuel));
		    menu.arrow_1.localRotation = Quaternion.Euler(90f, 61f - step_f * 122, 0f);
		    if (nitro_lvl > 0) {
		    	// The nitro needle works over a 5000 range: 2000 nitro gives 0.4 and -266 + 68.8 =
		    	// -197.2 degrees.
		    	float step_n = nitro / 5000;
			    menu.arrow_2.localRotation = Quaternion.Euler(90f, -266 + step_n * 172, 0f);
			}
		    
		    // The fraction of the track covered moves the marker from 8.2 to 16.4 and widens the
		    // bar from 1050 to 27550.
		    float distOb = mytrans.position.x/total_width;
            menu.dist_car.localPosition = new Vector3 (8.2f + (distOb * 8.2f), menu.dist_car.localPosition.y, menu.dist_car.localPosition.z);
		    menu.dist_progress.localScale = new Vector3 (1050 + (distOb * 26500), menu.dist_progress.localScale.y, menu.dist_progress.localScale.z);

		    // Engine pitch rises from 0.6 at rest to 1.1 at 90 km/h and above.
		    audio.pitch = 0.6f + (Mathf.InverseLerp (0f, 90f, CurrentSpeed)) * (0.5f);

			// The particle emitters inherit the car's velocity so their particles move with it.
			dust.worldVelocity = rig.velocity;
			dust2.worldVelocity = rig.velocity;
			if (smoke != null) {
				smoke.worldVelocity = rig.velocity;
			}

		    // Race slow motion: within 0.2 s of a slowlyTime stamp, and only after the first 5 s,
		    // time drops to 0.4, then eases back. E.g. at 0.3 s the lerp factor is 0.55, giving
		    // 0.73, and time reaches 1 at 0.48 s. fixedDeltaTime follows the scale so physics
		    // steps per game second stay the same.
		    if (!isBlockControls && Menu.isBlockMenuTouch && !Menu.isThisTutorial) {	    	
	            float timePassed = Time.time - slowlyTime;
		            if (Time.timeScale == 1 && timePassed < 0.2f && Time.time > 5) {
		                Time.timeScale = 0.4f;
		                Time.fixedDeltaTime = 0.025f * Time.timeScale;
		            } else if (Time.timeScale != 1) {
		                Time.timeScale = Mathf.Lerp (0.4f, 1, timePassed * 2.5f - 0.2f);
		                Time.fixedDeltaTime = 0.025f * Time.timeScale;
	            	}
		    }

		    // Tutorial freeze: over about a third of a real-time second after Pause, time scale
		    // falls from 1 to 0. Real time is used because game time stops. Controls unblock after
		    // 1.3 s.
		    if (Menu.isThisTutorial) {
		    	if (Menu.isBlockMenuTouch) {
		    		float timePassedNull = Time.realtimeSinceStartup - slowlyTime;
		            if (Time.timeScale != 0 && timePassedNull < 1.1f) {
		                Time.timeScale = Mathf.Lerp (1, 0, timePassedNull * 3);
		                Time.fixedDeltaTime = 0.025f * Time.timeScale;
		            }
		            if (timePassedNull > 1.3f) {
		                isBlockControls = false;
		            }
		        }
		    }			
		}
	}

    /// <summary>
    /// Runs after each frame, in race scenes only. It handles flip detection, top speed, the stuck
    /// check, fuel and nitro use, the low-fuel warning, dust, flip scoring and camera follow.
    /// </summary>
    void LateUpdate () {
 		if (Application.loadedLevel != 2 && Application.loadedLevel != 0 && Application.loadedLevel != 1) {
			// A flip needs three stages. Pitch first passes a quarter turn (euler x 260-291 or
			// 80-91). Roll then reads about 180 (z 170-185, upside down). Finally pitch reaches
			// the opposite quarter. Either direction adds one to flips.
			if (flip_pos == 0) {
				if (mytrans.rotation.eulerAngles.x > 260) {
					if(mytrans.rotation.eulerAngles.x < 291) {
						flip_pos = 1;
					}
				}
				if (mytrans.rotation.eulerAngles.x > 80) {
					if(mytrans.rotation.eulerAngles.x < 91) {
						flip_pos = 3;
					}
				}
			} else {
				if (flip_pos == 1 || flip_pos == 3) {
					if (mytrans.rotation.eulerAngles.z > 170) {
						if (mytrans.rotation.eulerAngles.z < 185) {
							flip_pos++;
						}
					}
				} else if (flip_pos == 2) {
					if (mytrans.rotation.eulerAngles.x > 70) {
						if(mytrans.rotation.eulerAngles.x < 91) {
							flip_pos = 0;
							flips++;
						}
					}
				} else if (flip_pos == 4) {
					if (mytrans.rotation.eulerAngles.x > 260) {
						if(mytrans.rotation.eulerAngles.x < 291) {
							flip_pos = 0;
							flips++;
						}
					}
				}
			}
				
		    // A new top speed also completes the speed achievement the first time it reaches the
		    // target.
		    if (max_speed < (int)CurrentSpeed) {
		    	max_speed = (int)CurrentSpeed;
		    	if (!menu.achievements_status[4] && max_speed >= menu.achievements_max_points[4]) {
		    		PlayerPrefs.SetInt("ach_4", max_speed);
		    		StartCoroutine (ShowAchieves(4));
		    	} 
		    }
		    if (!isBlockControls) {
		    	
			    // Below 3 km/h past x 20, a car that was not slow recently arms time_car_down five
			    // seconds ahead. If it is still slow during the following second, the run fails.
			    // E.g. slow from t=10 arms 15, and a frame between 15 and 16 triggers. Outside the
			    // tutorial, a car pitched past about 60 degrees (quaternion x beyond ±0.5) also
			    // explodes and loses its wheels. In the tutorial such a car is only set upright.
			    if (CurrentSpeed < 3) {
			    	if (mytrans.position.x > 20) {
						if (time_car_down + 1 < Time.time) {
							is_car_down_timer = true;
						} else if (time_car_down - Time.time < 0) {
					        if  (!isDesroyWheels) {
					        	if (!Menu.isThisTutorial) {
					        		isDesroyWheels = true;
						            DisplayHints(2, menu.DoTranslate("TOO_SLOW"));
						            if (mytrans.rotation.x > 0.5f || mytrans.rotation.x < -0.5f) {
						                GameObject expl = (GameObject)Instantiate(menu.prefabs_expl, new Vector3(mytrans.position.x, mytrans.position.y, 0), Quaternion.identity);
						                expl.transform.localScale = new Vector3(10, 10, 10);
						                Menu.PlaySound(SoundScript.Expl);
						                DestroyWheels();
						                Destroy(menu.instance_projector);
						            }
						            if (!isRunningFinishPause) {
						                StartCoroutine(finishPause(false));
						            }
					            } else if (mytrans.rotation.x > 0.5f || mytrans.rotation.x < -0.5f) {
					            	mytrans.rotation = Quaternion.Euler(0, 90, 0);
					            }
				            }
						}
		            }
			    }
		    }
		    if (is_car_down_timer) {
				is_car_down_timer = false;
				time_car_down = Time.time + 5;
			}

		    // Fuel burns at 70 per second of scaled time for normal throttle only; nitro (1.05)
		    // and braking use none. E.g. a 1300 tank lasts about 18.6 s at full throttle.
		    if (accel > 0 && fuel > 0 && accel < 1.05f) {
		        fuel -= 70f * Time.deltaTime * Time.timeScale;
		        fuel = Mathf.Clamp (fuel, 0, 50000);
		        smoke.emit = true;
		    } else {
		        smoke.emit = false;
		    }
		    // Nitro burns 330 per second while active, except in tutorial steps 1 and 2; a 1000
		    // tank lasts about 3 s.
		    if (accel > 1 && nitro > -1) {
                if (current_tutorial_step != 1 && current_tutorial_step != 2) {
		        nitro -= 330f * Time.deltaTime * Time.timeScale;
                    nitro = Mathf.Clamp(nitro, 0, 5000);
                }
		    }

		    // Below 150 fuel, the lamp and hint appear once.
		    if (fuel < 150 && !is_lamp) {
		    	is_lamp = true;
		    	menu.lamp.enabled = true;
		    	DisplayHints(2, menu.DoTranslate("FUEL_IS_OUT"));
		    }
		    
		    // Dust emits only while that wheel is grounded, throttle or brake is applied and speed
		    // is above 5 km/h.
		    if (!isDesroyWheels && wheels[0].col.isGrounded && accel != 0 && CurrentSpeed > 5) {
		    	dust2.emit = true;
		    } else {
		    	dust2.emit = false;
		    }
		    if (!isDesroyWheels && wheels[2].col.isGrounded && accel != 0 && CurrentSpeed > 5) {
		    	dust.emit = true;
		    	// Landing on the rear wheel after flips scores 50 per flip; e.g. two flips give
		    	// 100 with the SUPER_FLIP text. Before adding to the ach_5 total, 3 flips count as
		    	// 2 and 5 count as 3. Reaching the target also sets the SkinBought key for the
		    	// current car.
		    	if (flips > 0) {
		    		flip_pos = 0;
		    		int flip_scores = flips * 50;
		    		if (flips == 1) {
		    			DisplayHints(1, menu.DoTranslate("FLIP") + " " + flip_scores + " " + menu.DoTranslate("POINTS"));
		    		} else {
		    			DisplayHints(1, menu.DoTranslate("SUPER_FLIP") + " " + flip_scores + " " + menu.DoTranslate("POINTS"));
		    		}
		    		scores += flip_scores;
		    		if (flips == 3) {
		    			flips = 2;
		    		} else if (flips == 5) {
		    			flips = 3;
		    		}
		    		int ach_5_num = PlayerPrefs.GetInt("ach_5");
		    		PlayerPrefs.SetInt("ach_5", ach_5_num + flips);
		    		if (!menu.achievements_status[5] && (ach_5_num + flips) >= menu.achievements_max_points[5]) {
		    			StartCoroutine (ShowAchieves(5));
		    			PlayerPrefs.SetInt("Car" + Menu.current_car_id + ".SkinBought", 1);
		    		}
		    		flips = 0;
		    	} else {
		    		flip_pos = 0;
		    	}
		    } else {
		    	dust.emit = false;
		    }

	        // The camera sits 1 unit behind the car at height offset _y and fixed depth _z. It
	        // does not follow during the finish sequence or a camera shake.
	        if (!pre_finish && !isShake && camtrans != null) {
	        	Vector3 newPos = new Vector3(mytrans.position.x - 1f, mytrans.position.y + _y, _z);
	        	camtrans.position = newPos;
	        }
	    }
    }

    #region display_points
        /// <summary>
        /// Shows text in one of three slots by instantiating that slot's prefab. While the slot's
        /// hint object still exists, new text is dropped; Unity's null check treats a destroyed
        /// hint as null, which frees the slot.
        /// </summary>
        public void DisplayHints(int hint_pos, string _text) {
        	if (hints[hint_pos] == null) {
        		hints[hint_pos] = (GameObject)Instantiate(menu.prefab_hints[hint_pos]);
        		hints[hint_pos].GetComponent<TextMesh>().text = _text;
        	}
    	}

        /// <summary>
        /// Destroys every hint; called at each tutorial step and at the end of a run.
        /// </summary>
        void ClearHints() {
            for (int i = 0; i < hints.Length; i++) {
                Destroy(hints[i]);
            }
        }
    #endregion display_points

    /// <summary>
    /// Waits time_wait seconds, then emits the blood effect for 0.6 s.
    /// </summary>
    IEnumerator BloodEffect(float time_wait) {
    	is_blood_effect = true;
    	yield return new WaitForSeconds(time_wait);
    	blood_effect.emit = true;
    	yield return new WaitForSeconds(0.6f);
    	blood_effect.emit = false;
    	is_blood_effect = false;
    }

    /// <summary>
    /// One shot: spends ammo (none in tutorial step 1), finds the nearest target ahead, scores and
    /// removes it, then emits count muzzle bursts 0.1 s apart before allowing another shot.
    /// </summary>
    IEnumerator fire(int count) {
        firePressed = true;
        if (current_tutorial_step != 1) {
            gun_ammo--;
            menu.gui_ammo.text = gun_ammo.ToString();
        }
        
	    GameObject target_gun = null;
        List<Transform> target_guns = new List<Transform>();
        // Seven rays, each 16 units long along the car's forward, start from 2 below the car up to
        // 2 above it in steps of 2/3. Collection stops at the third hit.
        for (int i = 0; i < 7; i++) {
            RaycastHit hit;
            if (Physics.Raycast (new Vector3(mytrans.position.x, (mytrans.position.y - 2) + i / 1.5f, mytrans.position.z), mytrans.forward, out hit, 16, raycastLayers_fire)) {
                target_guns.Add (hit.collider.gameObject.transform);
                if (target_guns.Count > 2) {
                    break;
                }
            }
        }
        // Keeps whichever collected hit is nearest to the car.
        foreach (Transform _gun in target_guns) {
            if (target_gun == null) {
                target_gun = _gun.gameObject;
            } else {
                if ((Vector3.Distance(target_gun.transform.position, mytrans.position)) > (Vector3.Distance(_gun.transform.position, mytrans.position))) {
                    target_gun = _gun.gameObject;
                }
            }
        }
        if (target_gun != null) {
            Transform fire_trans;

            // Layer 13 targets give 20 points, count as a zombie kill, and leave blood and a
            // body-parts prefab chosen by object name. Layers 15 and 26 explode for 15 points, and
            // layer 26 removes the parent object.
            if (target_gun.layer == 13) {
            	fire_trans = target_gun.transform;
            	DisplayHints (0, menu.DoTranslate("KILLED") + " " + 20 + " " + menu.DoTranslate("POINTS"));
                scores += 20;
                ZombieKill();
                Instantiate(menu.prefab_blood, new Vector3 (fire_trans.position.x, (fire_trans.position.y + 0.5f), -0.2f), Quaternion.identity);
                if (target_gun.name == "zombie1_low_b") {
                    Instantiate (menu.prefabs_zombie_parts1, fire_trans.position, Quaternion.Euler(fire_trans.rotation.eulerAngles.x, -90f, fire_trans.rotation.eulerAngles.z));
                } else if (target_gun.name == "zombie2_low_b") {
                    Instantiate (menu.prefabs_zombie_parts2, fire_trans.position, Quaternion.Euler(fire_trans.rotation.eulerAngles.x, -90f, fire_trans.rotation.eulerAngles.z));
                } else if (target_gun.name == "zombie3") {
                    Instantiate (menu.prefabs_zombie_parts3, fire_trans.position, Quaternion.Euler(fire_trans.rotation.eulerAngles.x, -90f, fire_trans.rotation.eulerAngles.z));
                }
                Destroy(target_gun);
            } else if (target_gun.layer == 15 || target_gun.layer == 26) {
            	fire_trans = target_gun.transform;
                Instantiate (menu.prefabs_expl, new Vector3 (fire_trans.position.x, fire_trans.position.y, -0.63f), Quaternion.identity);
                Menu.PlaySound(SoundScript.Expl);
                if (target_gun.layer == 26) {
                    Destroy(fire_trans.parent.gameObject);
                } else {
                    Destroy(target_gun);
                }
                DisplayHints (0, menu.DoTranslate("KILLED") + " " + 15 + " " + menu.DoTranslate("POINTS"));
                scores += 15;
            }
        } else {
        	DisplayHints (0, menu.DoTranslate("MISS"));
        }
        Menu.PlaySound(SoundScript.Gun);

        // With count 3, firePressed stays set for 0.3 s.
        while (count > 0) {
            gun_effect.Emit(5);
            if (gun_effect_2 != null) {
                gun_effect_2.Emit(5);
            }
            yield return new WaitForSeconds(0.1f);
            count--;
        }                    
        firePressed = false;
    }

    /// <summary>
    /// Shows one achievement tile at a fixed spot for 2 s, detached from its parent, then restores
    /// its parent and position. The static isShowAchive flag makes a call during another display do
    /// nothing. Stamping slowlyTime also triggers race slow motion in Update.
    /// </summary>
    IEnumerator ShowAchieves(int id) {
    	if (!isShowAchive) {
    		isShowAchive = true;
    		menu.UpdateAchievements();
	        slowlyTime = Time.time;
    		Transform tr_ac = menu.achievements_mat[id].transform;

    		Vector3 start_pos = tr_ac.transform.localPosition;
    		tr_ac.transform.localPosition = new Vector3 (8.5f, 3.2f, -5f);
    		tr_ac.parent = null;

        	yield return new WaitForSeconds(2);

    		tr_ac.parent = menu.achievements_left_center;
    		tr_ac.localPosition = start_pos;
            isShowAchive = false; 
    	}
        
    }

    /// <summary>
    /// Counts a kill into ach_1 and checks the lifetime distance achievement, using the saved
    /// distance plus the current x. The kill achievement fires only when the count equals the
    /// target exactly.
    /// </summary>
    public void ZombieKill() {
	    zombies_kill++;
	    PlayerPrefs.SetInt("ach_1", zombies_kill);
	    if (!menu.achievements_status[1] && zombies_kill == menu.achievements_max_points[1]) {
	    	StartCoroutine (ShowAchieves(1));
	    }            
	    int distance = achieve_distance + (int)mytrans.position.x;
	    if (!menu.achievements_status[3] && distance >= menu.achievements_max_points[3]) {
	    	PlayerPrefs.SetInt("ach_3", distance);
	    	StartCoroutine (ShowAchieves(3));
	    }
	}

    /// <summary>
    /// Started by the pre_finish trigger; it blocks controls and brakes, then acts by level id.
    /// Levels 3 and 5 beep, open the gates, roll through at 0.7 throttle and close them, waiting 2
    /// s more if the finish trigger has not been reached, then succeed. Level 4 rolls for 3 s and
    /// succeeds. Level 6 rolls 2.5 s, brakes and fails through finishPause with the drowned hint,
    /// unless finishPause is already running.
    /// </summary>
    IEnumerator finish() {
    	print("finish");
        pre_finish = true;
        isBlockControls = true;
		accel = -1;       
        if (Menu.current_level_id == 3 || Menu.current_level_id == 5) {
            yield return new WaitForSeconds(0.5f);
            Menu.PlaySound(SoundScript.Beep);
            yield return new WaitForSeconds(2f);

            if (vorota_left != null) {
                vorota_left.animation.Play();
                vorota_right.animation.Play();
            }
            Menu.PlaySound(SoundScript.Door);

            accel = 0.7f;

            yield return new WaitForSeconds(2);
            if (is_finish) {
            	CloseDoors();
            } else {
            	yield return new WaitForSeconds(2);
            	CloseDoors();
            }

            yield return new WaitForSeconds(1f);  
            print("Finish!");
            FinishVoid(true);
        } else if (Menu.current_level_id == 4) {
            accel = 0.7f;
            yield return new WaitForSeconds(2f);

            yield return new WaitForSeconds(1f);  
            print("Finish!");
            FinishVoid(true);           
        } else if (Menu.current_level_id == 6) {
            accel = 0.7f;
            yield return new WaitForSeconds(2.5f);
            accel = -1;     
            if (!isRunningFinishPause) {
            	DisplayHints(2, menu.DoTranslate("CAR_DROWNED"));
            	StartCoroutine (finishPause(false));
            }
        }
    }

    /// <summary>
    /// Ends the run after a stop: calls menu.PauseContinue, stops engine audio, brakes and fades
    /// out race music. On a level 6 success outside free ride, the car is parented to the ship for
    /// a 9 s ending before the final window. FinishVoid runs 2 s later.
    /// </summary>
    IEnumerator finishPause(bool isEnd) {
    	Debug.Log("finishPause" + Menu.current_level_id);
    	menu.PauseContinue();
    	// StartCoroutine runs the body up to its first yield synchronously, so this flag is
    	// already true when the caller's StartCoroutine returns.
    	isRunningFinishPause = true;
        audio.Stop();
		accel = -1;
        if (Menu.isMusic && SoundScript.RaceMusic.isPlaying) {
        	menu.FadeVoid(SoundScript.RaceMusic, 1.5f, Menu.Fade.Out);
        }

        // Runs are counted per level in menu.levelCnts. Every third run calls
        // CmBillingResult.Billing with a per-level code if the listed PlayerPrefs keys are still
        // 0, then resets the counter.
        menu.levelCnts[Menu.current_level_id]++;
        if (menu.levelCnts[Menu.current_level_id] == 3) {
                if (Menu.current_level_id == 3) {
                    if (PlayerPrefs.GetInt("IsUnloackAll") == 0 && PlayerPrefs.GetInt("Level3") == 0 && PlayerPrefs.GetInt("Level4") == 0 && PlayerPrefs.GetInt("Level5") == 0) {
                        CmBillingResult.Billing("001");
                    }
                } else if (Menu.current_level_id == 4) {
	                if (PlayerPrefs.GetInt("Car1.Bought") == 0) {
	                	CmBillingResult.Billing("002");
	                }
	            } else if (Menu.current_level_id == 5) {
	                if (PlayerPrefs.GetInt("Car2.Bought") == 0) {
	                	CmBillingResult.Billing("003");
	                }
	            } else if (Menu.current_level_id == 6) {
	                if (PlayerPrefs.GetInt("Car3.Bought") == 0) {
	                	CmBillingResult.Billing("004");
	                }
	            }
                menu.levelCnts[Menu.current_level_id] = 0;
        }
        
        if (Menu.current_level_id == 6 && !Menu.isFreeRide && isEnd) {
            Instantiate(menu.finish_zombies);

            GameObject ship = GameObject.Find("ship_01");
            if (ship != null) {
            	Menu.PlaySound(SoundScript.Finish);
                transform.parent = ship.transform;
                ship.AddComponent("Ship");
            }
            yield return new WaitForSeconds(9f);
            menu.final_window.SetActive(true);
            menu.SetText(menu.tr_final_text, menu.DoTranslate("FINAL_TEXT"), 10, false);
        }

        yield return new WaitForSeconds(2);

        FinishVoid(isEnd);
    }

    /// <summary>
    /// Counts the text up from 0 to value over about 0.73 s of scaled time (1.1 / 1.5), then starts
    /// the next stat. The chain goes distance, then scores into kills, then points, then coins;
    /// after the fourth it stops time and shows the garage button. Type 0 appends a unit character
    /// to the number.
    /// </summary>
    IEnumerator CountStats(TextMesh tm, int value, int type) {
        float _time = 0;
        while (_time < 1.1f) {
            if (type == 0) {
                tm.text = (int)Mathf.Lerp(0, value, _time) + "米";
            } else {
                tm.text = string.Empty + (int)Mathf.Lerp(0, value, _time);
            }
            _time += Time.deltaTime * 1.5f;
            yield return null;
        }
        if (type == 0) {
            StartCoroutine(CountStats(menu.kills, scores, type+1));
        } else if (type == 1) {
            StartCoroutine(CountStats(menu.complete_points, points, type+1));
        } else if (type == 2) {
            StartCoroutine(CountStats(menu.total, coins, type+1));
        } else if (type == 3) {
        	Time.timeScale = 0;
        	menu.button_to_garage.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the run: resets the result texts and hints, saves lifetime distance and top speed,
    /// computes points and coins, shows the result window and starts the CountStats chain from
    /// distance.
    /// </summary>
    private void FinishVoid(bool isEnd) {
        menu.gui_ammo.text = "0";
        menu.flip_count.text = "";

        Banners.gameState = Banners.state.window;
        Banners.bannerFlag = true;
        
        menu.button_to_garage.SetActive(false);
        Menu.isBlockMenuTouch = false;

        int current_level_points = PlayerPrefs.GetInt("Level" + Menu.current_level_id);

        ClearHints();
        points = 0;
        coins = 0;
        int harv_coins = 0;
        menu.distance.text = "0";
        menu.kills.text = "0";
        menu.complete_points.text = "0";
        menu.total.text = "0";
        menu.level_complete_group.text = string.Empty;
        menu.complete_stars_tutorial.enabled = false;
        menu.complete_stars.enabled = false;
            
        int distance = PlayerPrefs.GetInt("ach_3");
        PlayerPrefs.SetInt("ach_3", distance + (int)mytrans.position.x);
        if (PlayerPrefs.GetInt("ach_4") < max_speed) {
        	PlayerPrefs.SetInt("ach_4", max_speed);
        }
        if (!isEnd) {
            // Points are half the x distance plus scores; e.g. x 400 with 135 scores gives 335.
            // Convert.ToInt16 throws OverflowException above 32767. A failed non-tutorial run pays
            // nothing once the level has a saved record, and pays the points when it has none. The
            // tutorial pays 10 and saves that in Level2.
            points = coins = System.Convert.ToInt16(((int)mytrans.position.x / 2) + scores);
            Debug.Log("fffff" + (int)mytrans.position.x + "," + scores + ",points");
            if (!Menu.isThisTutorial && current_level_points > 0) {
                Debug.Log("current_level_points" + current_level_points);
                coins = 0;
                menu.level_complete_group.text += string.Empty + menu.DoTranslateWrap("NO_RECORD");
            } else if (Menu.isThisTutorial) {
                coins = 10;
                PlayerPrefs.SetInt("Level2", coins);
                menu.level_complete_group.text = menu.DoTranslate("TUTORIAL_COMPLETE");
                menu.complete_stars_tutorial.enabled = true;
	            menu.SetStars(coins, 1, menu.complete_stars_tutorial);
            }
            Debug.Log("credist" + coins);
            credits += coins;
            isBlockControls = true;
            // When an obstacle demanded a better car, the result text names that car instead.
            if (isNeedBetterCar != -1) {
                menu.level_complete_group.text = menu.DoTranslateWrap("BETTER_CAR")+ "\n" + menu.car_names[isNeedBetterCar];
            }
            if(menu.complete != null) { 
                menu.complete.SetActive(true);
            }
        } else {            
            // Success: coins equal the points and are compared with the saved best for the level.
            GameObject.Find("SDK").SendMessage("EnableSDK", true);

            points = coins = System.Convert.ToInt16(((int)mytrans.position.x / 2) + scores) + harv_coins;
            Debug.Log("fffff" + (int)mytrans.position.x + "," + scores + ",points");
            menu.level_complete_group.text = menu.DoTranslate("LEVEL_COMPLETE");

            if (Menu.current_level_id == 3 && PlayerPrefs.GetInt("Level3") == 0 && PlayerPrefs.GetInt("Car1.Bought") == 0) {
                CmBillingResult.Billing("014");
            }
            if (Menu.current_level_id == 4 && PlayerPrefs.GetInt("Level4") == 0 && PlayerPrefs.GetInt("Car2.Bought") == 0) {
                CmBillingResult.Billing("015");
            }
            if (Menu.current_level_id == 5 && PlayerPrefs.GetInt("Level5") == 0 && PlayerPrefs.GetInt("Car3.Bought") == 0) {
                CmBillingResult.Billing("016");
            }

            menu.complete_stars.enabled = true;
            menu.SetStars(coins, Menu.current_level_id, menu.complete_stars);
            // A new best is saved. A first completion unlocks the next track, or free ride on
            // level 6, and pays all coins. Beating an older best pays the improvement plus 500;
            // e.g. 450 over 300 pays 650. Without a new best the full coins are still paid.
            if (current_level_points < coins) {
                PlayerPrefs.SetInt("Level" + Menu.current_level_id, coins);
                menu.level_complete_group.text += "\n" + menu.DoTranslate("NEW_RECORD");
                if (current_level_points == 0) {
                    if (Menu.current_level_id != 6) {
                        Menu.isOpenNewTrack = true;
                        menu.level_complete_group.text += "\n" + menu.DoTranslate("NEW_CAR_LEVEL");
                    } else {
                        Menu.isFreeRide = true;
                        menu.level_complete_group.text += "\n" + menu.DoTranslate("OPEN_FREERIDE");
                    }
                } else {
                    coins = (coins - current_level_points) + 500;
                }
            } else {
                menu.level_complete_group.text += string.Empty + menu.DoTranslateWrap("NO_RECORD");
            }
            Debug.Log("add coins" + coins);
            credits += coins;
            // Only the success path caps credits at Menu.max_coins.
            if (credits > Menu.max_coins) {
                credits = Menu.max_coins;
            }

            if(menu.complete != null && !menu.final_window.activeSelf) { 
                menu.complete.SetActive(true);
            }                   
        }

        StartCoroutine(CountStats(menu.distance, (int)mytrans.position.x, 0));
    }

    /// <summary>
    /// Plays both gate animations backwards from their last frame so the gates close; scene 5 uses
    /// the clips with the _2 suffix. The door sound plays even when a gate object is missing.
    /// </summary>
    private void CloseDoors() {
        string tag = string.Empty;
        if (Application.loadedLevel == 5) {
            tag = "_2";
        }
        if (vorota_left != null && vorota_right != null) {
            vorota_left.animation["door_left" + tag].speed = -1f;
            vorota_left.animation["door_left" + tag].time = vorota_left.animation["door_left" + tag].length;
            vorota_right.animation["door_right" + tag].speed = -1f;
            vorota_right.animation["door_right" + tag].time = vorota_right.animation["door_right" + tag].length;
            
            vorota_left.animation.Play();
            vorota_right.animation.Play();
        }
        Menu.PlaySound(SoundScript.Door);
    }

    /// <summary>
    /// Handles contacts by the other object's layer. Layers 15, 16 and 25 hit low on the car and
    /// within 0.8 of its centre along local z are destroyed, with an explosion for 25. Layer 22
    /// ends the run for car ids below 3 and records car 3 as needed; higher cars get an explosion
    /// and a camera shake. Layers 19 and 27 only play sounds, 27 only when its sound is not already
    /// playing.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
    	int layer = collision.gameObject.layer;
        if (layer == 16 || layer == 15 || layer == 25) {
            if (collision.contacts.Length > 0) {            
                // Contact point in the car's local space; y below 0.3 means the lower part of the
                // car.
                Vector3 hitPoint = mytrans.InverseTransformPoint(collision.contacts[0].point);
                if (hitPoint.y < 0.3f && hitPoint.z < 0.8f && hitPoint.z > -0.8f) {
                    if (layer == 25) {
                        Transform tr = collision.transform;
                        Instantiate (menu.prefabs_expl, new Vector3 (tr.position.x, tr.position.y, -0.63f), Quaternion.identity);
                        Menu.PlaySound(SoundScript.Expl);
                    }
                    Destroy(collision.gameObject);
                }
            }
        } else if (layer == 19) {
        	Menu.PlaySound(SoundScript.Sign);
        } else if (layer == 22 && isNeedBetterCar == -1) {
        	if (Menu.current_car_id < 3) {
				isNeedBetterCar = 3;
				Menu.PlaySound(SoundScript.CrushBus);
			    if (!isRunningFinishPause) {
            		StartCoroutine (finishPause(false));
            	}
			} else {
	            Transform tr = collision.transform;
	            Instantiate (menu.prefabs_expl, new Vector3 (tr.position.x, tr.position.y, -0.63f), Quaternion.identity);
	            StartCoroutine("CameraShake");
	            Menu.PlaySound(SoundScript.Expl);
			}
        } else if (layer == 25) {
            if (CurrentSpeed > 15) {
                rig.AddForce(-mytrans.forward * 3000, ForceMode.Impulse);
            }
            Transform tr = collision.transform;
            Instantiate (menu.prefabs_expl, new Vector3 (tr.position.x, tr.position.y, -0.63f), Quaternion.identity);
            StartCoroutine("CameraShake");
            Menu.PlaySound(SoundScript.Expl);
            Destroy(collision.gameObject);
        } else if (layer == 27 && !SoundScript.WoodDoor.isPlaying) {
        	Menu.PlaySound(SoundScript.WoodDoor);
        }
    }

    /// <summary>
    /// Backward impulse of 2500 used when a zombie hit slows the car.
    /// </summary>
    private void Impulse() {
        rig.AddForce(-mytrans.forward * 2500, ForceMode.Impulse);
    }

	/// <summary>
	/// Handles triggers by layer or object name: obstacles push back or break, and finish, bridge
	/// and wheel-breaker triggers end the run. Bird triggers spawn birds, crows and zombies add
	/// points, and the pre_finish and finish names drive the finish sequence.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		string trigger_name = other.gameObject.name;
        Transform tr = other.gameObject.transform;
        int layer = other.gameObject.layer;
        // Layer 15 above 20 km/h pushes the car back unless it has the saw. With the saw above 40
        // km/h, the object is destroyed instead.
        if (layer == 15 && CurrentSpeed > 20) {
        	if (saw_lvl != 1 && CurrentSpeed > 15) {
                rig.AddForce(-mytrans.forward * 2500, ForceMode.Impulse);
            }
            Instantiate (menu.prefabs_expl, new Vector3 (tr.position.x, tr.position.y, -0.63f), Quaternion.identity);
            StartCoroutine("CameraShake");
            Menu.PlaySound(SoundScript.Expl);
            if (saw_lvl == 1 && CurrentSpeed > 40) {
                Destroy(other.gameObject);
            }
        } else if (layer == 16) {
        	// Layer 16 gets the same pushback; with the saw above 40 km/h the object is replaced
        	// by a box prefab.
        	if (saw_lvl != 1 && CurrentSpeed > 15) {
                rig.AddForce(-mytrans.forward * 2500, ForceMode.Impulse);
            }
            Menu.PlaySound(SoundScript.Box);
            if (saw_lvl == 1 && CurrentSpeed > 40) {
                Instantiate (menu.prefabs_box, new Vector3 (tr.position.x + 0.5f, tr.position.y + 0.3f, -0.7f), menu.prefabs_box.transform.rotation);
                Destroy(other.gameObject);
            }
		} else if (layer == 20) {	//финиш
            isBlockControls = true;
            if (!isRunningFinishPause) {
                StartCoroutine (finishPause(false));
            }
		} else if (layer == 29) {	//мостик на дерево
            // Layer 29 fails the run for any car but id 2 outside free ride and wakes the Bridge
            // when present. The first demand wins because isNeedBetterCar must still be -1.
            if (Menu.current_car_id != 2 && !Menu.isFreeRide && isNeedBetterCar == -1) {
                isBlockControls = true;
                isNeedBetterCar = 2;
                Bridge bridge = other.gameObject.GetComponent<Bridge>();
                if (bridge != null) {
                    bridge.WakeBridge();
                }
                if (!isRunningFinishPause) {
                    StartCoroutine (finishPause(false));
                }
            }
        } else if (layer == 30) {
            // Layer 30 destroys the wheels of car 0 and fails the run with car 1 recorded as
            // needed.
            if (Menu.current_car_id == 0 && !Menu.isFreeRide && isNeedBetterCar == -1) {
                isBlockControls = true;
                isNeedBetterCar = 1;
                isDesroyWheels = true;
                DestroyWheels();
                Menu.PlaySound(SoundScript.Wheels);
                if (!isRunningFinishPause) {
                    StartCoroutine (finishPause(false));
                }
            }
        } else if (layer == 23) {
            Destroy(other.gameObject);
            // Spawns birds 10 units behind the car, at a height offset of 10, 11 or 12 depending
            // on the scene and 0 in other scenes.
            int birdsOffset = 0;
            if (Application.loadedLevel == 3) {
                birdsOffset = 10;
            } else if (Application.loadedLevel == 4) {
                birdsOffset = 11;
            } else if (Application.loadedLevel == 5 || Application.loadedLevel == 6) {
                birdsOffset = 12;
            }
            Instantiate(menu.birds_prefab, new Vector3(mytrans.position.x - 10, mytrans.position.y + birdsOffset, 0f), Quaternion.Euler(new Vector3(0f, -90f, 0f)));
        } else if (layer == 21) {	//птица
        	GameObject blood = (GameObject)Instantiate(menu.prefab_blood, new Vector3 (tr.position.x, (tr.position.y + 0.7f), -0.63f), Quaternion.identity);
        	blood.transform.localScale = new Vector3 (2f, 2f, 2f);
        	Menu.PlaySound(SoundScript.Crow);
            // Each crow gives 80 points, triggers slow motion through slowlyTime and adds one to
            // ach_2. The achievement fires when that count equals the target.
            int bonus_crows = 80;
            DisplayHints (2, menu.DoTranslate("FLYING_BONUS") + " " + bonus_crows + " " + menu.DoTranslate("POINTS"));
            slowlyTime = Time.time;
            scores += bonus_crows;

            int crows_ach_count = PlayerPrefs.GetInt("ach_2");
            PlayerPrefs.SetInt("ach_2", crows_ach_count + 1);
            if (!menu.achievements_status[2] && (crows_ach_count + 1) == menu.achievements_max_points[2]) {
            	StartCoroutine (ShowAchieves(2));
            }
            Destroy(other.gameObject);
        } else if (layer == 13) {	//зомби
            // Points are a base of 5 (12 for zombie3), plus 20 when the ground is more than 0.8
            // below. E.g. zombie3 hit at 80 km/h in the air gives 12 + 10 + 20 = 42. A hint
            // appears only with a bonus, and the splatter text takes precedence.
            int count_plus = 0;
            int zombie_base_points = 5;
            GameObject blood = (GameObject)Instantiate(menu.prefab_blood, new Vector3 (tr.position.x, (tr.position.y + 0.7f), -0.63f), Quaternion.identity);
            blood.transform.localScale = new Vector3 (3f, 3f, 3f);
            if (Menu.current_car_id == 4 && !is_blood_effect) {
            	StartCoroutine(BloodEffect(0.5f));
            }
            // Above 75 gives a +10 splatter bonus.
            if (CurrentSpeed > 75) {
                count_plus = 10;
                blood.transform.localScale = new Vector3 (5f, 5f, 5f);
            }

            float time_passed = lastTime - Time.time;
            if (time_passed <= 0) {
            	time_passed = 0;
            }
            time_passed = Mathf.Clamp(time_passed, 0, 0.2f);
            if (trigger_name == "zombie1_low_b") {
                Instantiate (menu.prefabs_zombie_parts1, tr.position, Quaternion.Euler(tr.rotation.eulerAngles.x, -90f, tr.rotation.eulerAngles.z));
                // Without the saw, speeds between 15 and 60 km/h take a backward impulse. zombie3
                // pushes back harder (4000) between 20 and 90 km/h whether or not the saw is
                // fitted.
                if (saw_lvl != 1 && CurrentSpeed > 15 && CurrentSpeed < 60) {
                    Impulse();
                }
            } else if (trigger_name == "zombie2_low_b") {
                Instantiate (menu.prefabs_zombie_parts2, tr.position, Quaternion.Euler(tr.rotation.eulerAngles.x, -90f, tr.rotation.eulerAngles.z));
                if (saw_lvl != 1 && CurrentSpeed > 15 && CurrentSpeed < 60) {
                    Impulse();
                }
            } else if (trigger_name == "zombie3") {
                Instantiate (menu.prefabs_zombie_parts3, tr.position, Quaternion.Euler(tr.rotation.eulerAngles.x, -90f, tr.rotation.eulerAngles.z));
                if (CurrentSpeed > 20 && CurrentSpeed < 90) {
                    rig.AddForce(-mytrans.forward * 4000, ForceMode.Impulse);
                }
                zombie_base_points = 12;
            }
            

            int count_to_bonus = 0;
            RaycastHit hitinfo_3;
            // Ray straight down, up to 30 units, against layer 10 only.
            if (Physics.Raycast(mytrans.position, -Vector3.up, out hitinfo_3, 30, (1 << 10))) {
                if (hitinfo_3.distance > 0.8f) {
                    count_to_bonus = 20;
                }
            }
            
            ZombieKill();
            Destroy(other.gameObject);
            // Picks one of four roar sounds with equal chance from a number in 0 to 999.
            int rand_roar = UnityEngine.Random.Range(0, 1000);
            if (rand_roar == 0 || rand_roar < 250) {
                Menu.PlaySound(SoundScript.ZombieRoar[0]);
            } else if (rand_roar == 250 || rand_roar < 500) {
                Menu.PlaySound(SoundScript.ZombieRoar[1]);
            } else if (rand_roar == 500 || rand_roar < 750) {
                Menu.PlaySound(SoundScript.ZombieRoar[2]);
            } else {
                Menu.PlaySound(SoundScript.ZombieRoar[3]);
            }
            scores += zombie_base_points + count_plus + count_to_bonus;
            if (count_plus == 10) {
                DisplayHints (0, menu.DoTranslate("SPLATTER_BONUS") + " " + (zombie_base_points + count_plus + count_to_bonus) + " " + menu.DoTranslate("POINTS"));
            } else if (count_to_bonus != 0) {
                DisplayHints (0, menu.DoTranslate("EXTRA_STYLE_BONUS") + " " + (zombie_base_points + count_plus + count_to_bonus) + " " + menu.DoTranslate("POINTS"));
            }
            
        } else if (trigger_name == "pre_finish") {
            // The pre_finish trigger starts the finish coroutine only once.
            if (!pre_finish) {
                StartCoroutine ("finish");
            }
        } else if (trigger_name == "finish") {
			// The finish trigger brakes and lets finish close the gates early; on level 6 it ends
			// the run as a success.
			accel = -1;
            is_finish = true;
            if (Menu.current_level_id == 6 && !isRunningFinishPause) {
            	StartCoroutine(finishPause(true));
            }        
        }
    }

    /// <summary>
    /// Turns the four wheel meshes into loose physics objects, pushes each with an explosion of
    /// different strength and removes the WheelColliders. Callers set isDesroyWheels first so
    /// HandleMotor stops reading the colliders.
    /// </summary>
    private void DestroyWheels() {
        Debug.Log("destroy wheels");

        wheelBL.gameObject.AddComponent("Rigidbody");
        wheelBL.gameObject.AddComponent("BoxCollider");
        wheelBL.gameObject.rigidbody.AddExplosionForce(130, wheelBL.transform.position, 100);

        wheelFR.gameObject.AddComponent("Rigidbody");
        wheelFR.gameObject.AddComponent("BoxCollider");
        wheelFR.gameObject.rigidbody.AddExplosionForce(80, wheelFR.transform.position, 100);

        wheelBR.gameObject.AddComponent("Rigidbody");
        wheelBR.gameObject.AddComponent("BoxCollider");
        wheelBR.gameObject.rigidbody.AddExplosionForce(150, wheelBR.transform.position, 100);

        wheelFL.gameObject.AddComponent("Rigidbody");
        wheelFL.gameObject.AddComponent("BoxCollider");
        wheelFL.gameObject.rigidbody.AddExplosionForce(100, wheelFL.transform.position, 100);

        for (int i = 0; i < 4; i++) {
            Destroy(wheels[i].col);
        }
    }

    /// <summary>
    /// Shakes the camera diagonally with a sine at 55 radians per second for three cycles, each
    /// about 0.11 s, halving the amplitude each cycle (0.7, 0.35, 0.175). isShake stops the
    /// LateUpdate follow meanwhile; Time.maximumDeltaTime is set to 0.02.
    /// </summary>
    IEnumerator CameraShake() {
    	isShake = true;
        Time.maximumDeltaTime = 0.02f;
        float hitTime = Time.time;
        int shakeCounter = 3;
        float shakeDistance = 0.7f;
        while(shakeCounter > 0) {
            float timer = (Time.time - hitTime) * 55;
	        camtrans.position = new Vector3 (mytrans.position.x + _x + Mathf.Sin(timer) * shakeDistance, mytrans.position.y + _y + Mathf.Sin(timer) * shakeDistance, _z);
            if (timer > 2 * Mathf.PI) {
                hitTime = Time.time;
                shakeDistance *= 0.5f;
                shakeCounter--;
            }
            yield return null;
        }
        isShake = false;
    }

    /// <summary>
    /// Advances the tutorial by one step: blocks controls, clears hints and shows that step's text.
    /// Step 1 creates the text object; later steps reuse it and freeze time through Pause. Update
    /// unblocks controls once the freeze completes.
    /// </summary>
    private void Tutorial() {	
        isBlockControls = true;
        current_tutorial_step++;
        ClearHints();

        if (current_tutorial_step == 1) {
            hint_tutorial = (GameObject)Instantiate(menu.prefab_hints_tutorial);
            tutorial_text = (TextMesh)hint_tutorial.GetComponent(typeof(TextMesh));
            menu.SetText(tutorial_text, menu.DoTranslate("TUTORIAL_1"), 12, true);            
        } else if (current_tutorial_step == 2) {
            menu.SetText(tutorial_text, menu.DoTranslate("TUTORIAL_2"), 12, true);            
            Pause();
        } else if (current_tutorial_step == 3) {
        	menu.SetText(tutorial_text, menu.DoTranslate("TUTORIAL_3"), 12, true);
            Pause();
        } else if (current_tutorial_step == 4) {
        	menu.SetText(tutorial_text, menu.DoTranslate("TUTORIAL_4"), 12, true);
            Pause();
        } else if (current_tutorial_step == 5) {
        	menu.SetText(tutorial_text, menu.DoTranslate("TUTORIAL_5"), 12, true);            
            Pause();
        }
    }

    /// <summary>
    /// Links a wheel mesh to its generated WheelCollider. rotation accumulates spin in degrees, and
    /// floorcontact holds the last ground test from HandleMotor.
    /// </summary>
    public class WheelData {
        public Transform transform;
        public GameObject go;
        public WheelCollider col;
        public Vector3 startPos;
        public float rotation;
        public JWheelType wheeltype;
        public bool floorcontact;
    }

	/// <summary>
	/// Called each physics step. It animates the wheel meshes from collider RPM and suspension,
	/// averages driven-wheel RPM into distance and motorRPM, and applies drive and brake torque.
	/// The accel parameter hides the static field of the same name.
	/// </summary>
	public void HandleMotor(float accel) {
        float DT = Time.fixedDeltaTime;

        bool isHandlebr = false;
        // Negative input means brake: drive drops to zero and brakeTorque is applied.
        if (accel < 0) {
            isHandlebr = true;
            accel = 0;
        }

        // With no fuel the car only coasts, unless the finish sequence is driving it.
        if (fuel == 0 && !pre_finish) {
            accel = 0;
        }

        float wheelRPM = 0;
        int connectedWheels = 0;

        foreach (WheelData wheel in wheels) {
            WheelHit hit;
            WheelCollider wheelCollider = wheel.col;
            // A wheel counts as driven when its type shares a bit with wheelDrive.
            bool driven = (wheel.wheeltype & wheelDrive) != 0;
            
            if (driven) {
                wheelRPM += wheelCollider.rpm;
                connectedWheels++;
            }
            // BackBack wheels do not spin their mesh here.
            if (wheel.wheeltype != JWheelType.BackBack) {
                // RPM times 6 gives degrees per second; e.g. 120 RPM at a 0.025 s step turns the
                // mesh 18 degrees, wrapped into 0 to 360.
                wheel.rotation = Mathf.Repeat(wheel.rotation + DT * wheelCollider.rpm * 360.0f / 60.0f, 360.0f);
                wheel.transform.localRotation = Quaternion.Euler(wheel.rotation, wheelCollider.steerAngle, 0f);
            }
            
            Vector3 localPos = wheel.transform.localPosition;
            // With a ground hit, the mesh moves so its centre sits one collider radius above the
            // contact along the car's up. Without one, it hangs at full suspension extension.
            if (wheelCollider.GetGroundHit(out hit)) {
                localPos.y -= Vector3.Dot(wheel.transform.position - hit.point, transform.up) - wheelCollider.radius;
                wheel.floorcontact = true;
            } else {
                localPos.y = wheel.startPos.y - suspensionDistance;
                wheel.floorcontact = false;
            }
            wheel.transform.localPosition = localPos;
        }            

        // Averages over the driven wheels; with a single driven wheel the sum is used unchanged.
        if (connectedWheels > 1) {
            wheelRPM = wheelRPM  / connectedWheels;
        }

        totaldist += wheelRPM * rpmtodist * DT;
        float rpm = Mathf.Abs(wheelRPM * 12.0f );
        
        // Engine RPM is 12 times wheel RPM, limited per step. At 0.025 s it rises at most 12.5 and
        // falls at most 25, and it is capped at 6500.
        motorRPM = Mathf.Clamp(rpm, motorRPM - maxRPMDecrease * DT, motorRPM + maxRPMIncrease * DT); 

        if (motorRPM > 6500.0f) motorRPM = 6500.0f;
 
        // At 0 wheel RPM the curve gives 5000, so fTorque is torque * accel shared among the
        // driven wheels; e.g. 975 over 2 wheels gives 487.5. The motorTorque lines below multiply
        // by accel again.
        float fTorque = (power1.Evaluate(wheelRPM) * torque / (5000) * accel) / connectedWheels;

        // Drive torque goes only to wheels 0 and 1, and only while each touches ground. Wheels 2
        // and 3 get brakes only, and only when both touch ground.
        if (wheels[0].floorcontact) {
            wheels[0].col.motorTorque = fTorque * accel;
            wheels[0].col.brakeTorque = isHandlebr ? brakeTorque : 0f;
        }
        if (wheels[1].floorcontact) {
            wheels[1].col.motorTorque = fTorque * accel;
            wheels[1].col.brakeTorque = isHandlebr ? brakeTorque : 0f;
        }
        
        if (wheels[2].floorcontact && wheels[3].floorcontact) {
            wheels[2].col.brakeTorque = isHandlebr ? brakeTorque : 0f;
            wheels[3].col.brakeTorque = isHandlebr ? brakeTorque : 0f;
        }
    }
}
