/*
 * Runs one celestial body in a Unity scene. Start sorts the body by tag, scale and distance from
 * the origin, loads its textures, builds the close-up tile view, the orbit line, the defense ring
 * and the selection halo, and seeds its resource stock. Ships enter through dockShip and leave
 * through undockShip; docking unloads cargo into bResources and can start a timed deployment that
 * Update counts down to change the owner, form an atmosphere or open a tile. Update also credits
 * building output every half second, merges groups of five same-level player ships into a
 * squadron, and switches between the main camera and the close-up view. OnGUI draws the progress
 * bars and the resource slots, so Start must run before any other member is used.
 */
using UnityEngine;

/// <summary>
/// Public fields such as bodyOwner, bodyType, starSource, isStatic, overridePlanetTexture,
/// deployTime, maxTilesAllowed and discoveredTiles are read in Start, so values set on them
/// beforehand shape the whole setup.
/// </summary>
public class bodyInfo : MonoBehaviour {
	public string bodyName;
	public float bodyMass;
	/// <summary>
	/// The code also treats -1 as the opposing side, for colors, atmosphere and tile tint; within
	/// this class the owner changes only through changeBodyOwner when a deployment finishes.
	/// </summary>
	public int bodyOwner; //0=neutral, 1=player
	/// <summary>
	/// Used only to pick the enemy icon from lAi.spawnQ when an enemy deployment opens a new tile.
	/// </summary>
	public int qIndex; //index to spawnQ;
	/// <summary>
	/// Sizes sameOrbitingTypeCnt, which is indexed by (int)shipType, so every ship type value that
	/// docks here must stay below 16 or the merge count throws.
	/// </summary>
	int maxNumSTemplates = 16; //matching src.text; hardcoded because some ships have level/2

	/// <summary>
	/// Once true, Update destroys the GameObject: at once outside the close-up view when no view
	/// timer is pending, or through the close-up teardown otherwise.
	/// </summary>
	public bool markedForDestruction;

	/// <summary>
	/// When true and a MeshRenderer child exists, Start replaces the planet's texture with one
	/// chosen by its size and distance.
	/// </summary>
	public bool overridePlanetTexture = true;

	//texture quick load
	Texture hpBckgTex;
	Texture atm_habitableTex;
	Texture progFillTex;
	Texture atm_neutralTex;
	Texture atm_hostileTex;

	bodyControl bc;

	//identification
	public int bodyType;
		//0 - planet
		//1 - hostile planet - out of sun range, cannot deploy but still raid
		//2 - asteroid / other debris
	public planetType pType;

	//tiles
	public bodyTiles[] bTiles;

	//DEPLOYMENT
	//create place for building
	public GameObject bodyViewGO;
	public MeshRenderer[] bodyViewMR;
	Transform bodyViewCamPos;
	Transform bodyViewCamLookAt;
	Vector3 bodyLightPos;
	Transform mainLightTR;
	GameObject mainLightGO;
	Light mainLight;
	/// <summary>
	/// Picks the close-up prefab "0&lt;n&gt;_view_pref" in setupTiles; it stays 1 for terrestrial,
	/// liquid-water and asteroid bodies, and Start sets 2 to 5 for the other planet types.
	/// </summary>
	public int bodyViewType = 1;
	MeshRenderer mr;
	/// <summary>
	/// A positive value is counted down in Update; when it drops below zero the close-up view is
	/// toggled, and -1 means nothing is pending.
	/// </summary>
	public float bodyViewDelayTimer = -1f;

	Vector3 rotationVector;
	Transform chTransform;

	public float deployTime = 15f;
	/// <summary>
	/// -1 means no deployment is running; a positive value is the seconds left, and OnGUI turns it
	/// into a progress bar against deployTime.
	/// </summary>
	public float currDeployTime = -1f;
	/// <summary>
	/// Scales the countdown speed and is reset to 1 after every finished deployment.
	/// </summary>
	float currDeployTimeMul = 1f;
	/// <summary>
	/// Holds the owner of the deploying ship, not a ship index; 0 makes Update cancel the
	/// countdown.
	/// </summary>
	public int currDeployShipId  = 0;
	public int currDeployShipInstanceID = -1;
	/// <summary>
	/// Starts at -1, so the first merge and deployment check comes slightly later than
	/// checkDeploymentTickAfter.
	/// </summary>
	float checkDeploymentTick = -1f;
	/// <summary>
	/// Start adds a random -1 to +1 second to this, which spreads the checks of different bodies
	/// over different frames.
	/// </summary>
	float checkDeploymentTickAfter = 5f;

	/// <summary>
	/// Per-type count of docked player ships at the level now being checked; it is cleared before
	/// and after each check.
	/// </summary>
	int[] sameOrbitingTypeCnt;
	/// <summary>
	/// Incremented before each check and wrapped past 7 back to 1, so the checks run through levels
	/// 2, 3, ..., 7, 1 and repeat.
	/// </summary>
	int currentlyCheckingMergeLevel = 1;

	/// <summary>
	/// Holds the side whose atmosphere is present (1 player, -1 other faction, 0 none); module
	/// carriers deploy only when it equals their owner, and remote bio labs only when it does not.
	/// </summary>
	public int atmosphereReady;

	//resources
	public bodyResource[] bResources;
	/// <summary>
	/// The code reaches indices 0 to 3 directly in Start, so at least four resource types are
	/// assumed.
	/// </summary>
	int maxNumOfResources = LevelB.numResTypes;
	/// <summary>
	/// A flat amount added to every production tick of that resource, set per planet type in Start.
	/// </summary>
	int[] bResPlanetBonus;
	/// <summary>
	/// Gates transferResources and clearResources per resource; Start sets every entry to true.
	/// </summary>
	public bool[] resToggle;
	public Rect slotResRect;
	public bool isResourceProductionAllowed = true;

	float resTickTime; //tick cout
	float resProdAveragingTickTime;
	/// <summary>
	/// Counted down by Time.deltaTime in Update, so it holds seconds; failed spawn checks set it to
	/// 3 and OnGUI draws a warning while it stays positive.
	/// </summary>
	public float[] resWarnTime; //how many more miliseconds to display resource warning
	/// <summary>
	/// Cap for every stock value, which is 5e11.
	/// </summary>
	float maxResourceLimit = 500000000000f;
	/// <summary>
	/// Set to 2 whenever a resource is produced or unloaded, then counted down in Update for the
	/// player's body; OnGUI draws the production marker only once it has passed below zero.
	/// </summary>
	public float[] resProdTime;

	//resource UI
	Texture resWarnTex;
	Texture resProduceTex;
	Texture resBlendTex;
	public Rect resIconRect;

	public bool transferResourcesAvailabile = false;

	/// <summary>
	/// Sum of produced amounts for the current four-second window, reset when the window closes.
	/// </summary>
	float[] avgProduction;
	/// <summary>
	/// Running average: at each window close it becomes half of its old value plus half of the
	/// window sum, e.g. 0 and a sum of 40 give 20, then another 40 gives 30.
	/// </summary>
	float [] maxAvgProduction;

	//templates
	public buildingTemplate[] availabileBTemplates;
	/// <summary>
	/// createAvailabileTemplates builds templates with ids 0 to 10; lAi.alreadyDiscoveredBuildings
	/// is indexed straight into this array.
	/// </summary>
	int maxNumBTemplates = 11;
	public buildingTemplate bT;

	/// <summary>
	/// A fixed set of slots where null marks a free one; dockShip fills the first free slot and
	/// undockShip clears the matching slot.
	/// </summary>
	public shipInfo[] bodyDockedShips;
	public int maxNumOfDockedShips = 20;
	/// <summary>
	/// Set to true on every dock and undock; this class never clears it.
	/// </summary>
	public bool dockNeedsUpdate = false;
	/// <summary>
	/// The transporter or module carrier that the transfer screen uses; undockShip clears it when
	/// no owned transport ship is left.
	/// </summary>
	public shipInfo currTransferShip = null;

	//INSTANCE STATIC PROPS - DESTROYABLE
	public bool isStatic = true;

	//UI
	Rect infoRect;
	Vector2 infoOffset;
	public bool isFullScrn = false;
	/// <summary>
	/// setupTiles lowers it to the number of tile anchors in the view prefab; debris gets a random
	/// 1 or 2 in Start.
	/// </summary>
	public int maxTilesAllowed = 8;

	Camera cam;
	public Camera viewCam;

	//dimesions quick load
	float scrnWidth;
	float scrnHeight;
	Rect fullScrnRect;

	Vector3 currScrPos;

	//orbit - fullscreen link removal on destruction
	LineRenderer lineRenderer;
	Vector3[] lrVerts;
	/// <summary>
	/// Start derives it from the orbit radius, between 40 and 76 vertices.
	/// </summary>
	int lrVertsCount;

	//DEFENSE
	public GameObject defenseLineGO;
	/// <summary>
	/// Number of same-type, same-level player ships that a merge check turns into one squadron.
	/// </summary>
	int numShipsToMerge = 5;

	//selection
	public GameObject haloGO; //aura
	/// <summary>
	/// The halo's statInfo starts at 1000 of 1000 hp; OnGUI draws its getHp() value as a 0 to 1
	/// bar.
	/// </summary>
	public statInfo haloSI;

	/// <summary>
	/// The loaded prefab asset itself; setDefenseLinePoints changes its startSize before every
	/// instantiation, so each burst copies the latest size.
	/// </summary>
	GameObject basePS; //particle system asset

	public Color defenseOwnerColor;
	Color neutralOwnerColor;
	Color playerOwnerColor;
	Color enemyOwnerColor;
	Color selectionColor;
	Color atmosphereColor;

	//storyZone
	public levelLog lLog;
	public levelAi lAi;

	GUISkin mySkin;

	public  bool[] discoveredTiles;
	/// <summary>
	/// Count of unfrozen tiles; discoverNewTile and setupTiles raise it, and the info panel shows
	/// it against maxTilesAllowed.
	/// </summary>
	int tilesReady = 0; //the number of ready tiles
	Object basePlanetDestr;
	GUIContent bContent;

	GameObject fxDissapear; 
	GameObject fxLevelUp;

	public bool starSource = false;

	public LensFlare starSourceLF;

	void Start () {
		// Needs a GameObject named "AI" holding bodyControl, levelAi and levelLog, plus cameras
		// named "Main Camera" and "viewCamera"; GameObject.Find returns null for a missing name
		// and these lines then throw.
		mySkin = GameObject.Find ("AI").GetComponent<bodyControl>().mySkin;

		cam = GameObject.Find ("Main Camera").GetComponent<Camera>();
		viewCam = GameObject.Find ("viewCamera").GetComponent<Camera>();

		lAi = GameObject.Find ("AI").GetComponent<levelAi>();
		bc = lAi.GetComponent<bodyControl>();

		fxDissapear = (GameObject) Resources.Load ("fxDissapear", typeof(GameObject));
		fxLevelUp = (GameObject) Resources.Load ("fxLevelUp", typeof(GameObject));

		// The orbit line gets more vertices the farther the body is from the origin: at distance
		// 10, 12^1.4 is about 32.4, giving 32 + 40 = 72; at distance 5 it gives 12 + 40 = 52; the
		// clamp keeps the count between 40 and 76.
		lrVertsCount = Mathf.Clamp( (int) Mathf.Pow (1.2f * gameObject.transform.position.magnitude, 1.4f) + 40, 40, 76);

		bContent = new GUIContent();

		scrnWidth = cam.GetScreenWidth();
		scrnHeight = cam.GetScreenHeight();
		fullScrnRect = new Rect (0f, 0f, scrnWidth, scrnHeight);
		resIconRect = fullScrnRect;
		//planet setup
		mr = gameObject.GetComponentInChildren<MeshRenderer>();
		rotationVector = new Vector3(0f, 0f, 0f);
		// The first MeshFilter child is what Update spins each frame; the body's own transform
		// does not rotate.
		chTransform = gameObject.GetComponentInChildren<MeshFilter>().transform;

		// Without a "main_light" object, mainLight stays null and every light update below is
		// skipped by its null check.
		mainLightGO = GameObject.Find ("main_light");
		if (mainLightGO == null) { Debug.Log("main_light not found!"); }
		else {
			mainLightTR = mainLightGO.transform;
			mainLight = mainLightGO.GetComponent<Light>();
		}

		// A neutral owner (0) keeps whatever atmosphereReady was set before Start.
		if (bodyOwner == 1) { atmosphereReady = 1; }//if we own the planet by default the atmosphere is ready
		else if (bodyOwner == -1) { atmosphereReady = -1; }//member of the other faction

		bodyLightPos = Vector3.zero;
		hpBckgTex = (Texture) Resources.Load ("gui_hpbar", typeof(Texture));
		atm_habitableTex = (Texture) Resources.Load ("atm_habitable", typeof(Texture));
		progFillTex = (Texture) Resources.Load ("gui_progbar_fill", typeof(Texture));
		atm_neutralTex = (Texture) Resources.Load ("atm_unstable", typeof(Texture));
		atm_hostileTex = (Texture) Resources.Load ("atm_hostile", typeof(Texture));

		resWarnTex = (Texture) Resources.Load ("gui_res_warn", typeof(Texture));
		resProduceTex = (Texture) Resources.Load ("gui_res_prod", typeof(Texture));
		resBlendTex = (Texture) Resources.Load ("gui_res_blend", typeof(Texture));

		// The info panel is a square of 90 pixels times the body's x scale, and infoOffset centers
		// it on the body's screen point.
		infoRect = new Rect (0f, 0f, 90f * gameObject.transform.localScale.x, 90f * gameObject.transform.localScale.x);
		infoOffset = new Vector2( -0.5f * infoRect.width, -0.5f * infoRect.height);

		slotResRect = new Rect( 0.5f * scrnWidth, 0.12f * fullScrnRect.height, 0.15f * fullScrnRect.width, 0.07f * fullScrnRect.height);
		// Shifts the first slot left so the row sits around the screen center: with 4 resources
		// and a slot width of 0.15W, x = 0.5W - 1.05 * 0.15W * 2 = 0.185W, and each later slot is
		// 0.1575W further right.
		slotResRect.x -= (1.05f * slotResRect.width) * ((float)maxNumOfResources /2f);

		sameOrbitingTypeCnt = new int[maxNumSTemplates];
		for (int i = 0; i < maxNumSTemplates; i++) { sameOrbitingTypeCnt[i] = 0; }

		// Random.Range with floats spreads the first check time between 4 and 6 seconds.
		checkDeploymentTickAfter += Random.Range (-1f, 1f);

		// Stays 0 for bodies tagged neither "planet" nor "debris"; those get no templates and no
		// resources, and bResources stays null.
		int basicType = 0;
		//plaanetary object only
		if (this.gameObject.tag == "planet") {
			basePlanetDestr = Resources.Load ("planet_destr_pref");

			basicType = 1;

			string bodyTex = "mercury";
			
			// Planet type comes from x scale and squared distance: scale above 2 is Brown_Dwarf;
			// scale 1 to 2 is Liquid_Water inside distance 7, else Gas_Giant; scale below 0.6 is
			// Iron_C inside distance 5, else Frozen_C; anything else is Terrestial. E.g. scale 1.5
			// at (4, 3, 0) has sqrMagnitude 25, so it is Liquid_Water with the "neptune" texture.
			if (gameObject.transform.localScale.x > 1f) {
				if (gameObject.transform.localScale.x > 2f) {
					pType = planetType.Brown_Dwarf;
					bodyTex = "venus";
				}
				else {
					if (gameObject.transform.position.sqrMagnitude < 49f) {
						pType = planetType.Liquid_Water;

						if (gameObject.transform.position.sqrMagnitude < 25f) {
							bodyTex = "earth";
						} else {
							bodyTex = "neptune";
						}
					} else {
						pType = planetType.Gas_Giant;

						if (gameObject.transform.position.sqrMagnitude < 81) {
							bodyTex = "jupiter";
						} else {
							bodyTex = "saturn";
						}
					}
				}
			} else if (gameObject.transform.localScale.x < 0.6f) {
				if (gameObject.transform.position.sqrMagnitude < 25f) {
					pType = planetType.Iron_C;
					bodyTex = "mercury";
				}
				else {
					pType = planetType.Frozen_C;
					bodyTex = "frozen";
				}
			} else {
				pType = planetType.Terrestial;
				bodyTex = "mars";
			}

			// Reading mr.material gives this renderer its own material instance, so the texture
			// change does not spread to other bodies that share the material.
			if (overridePlanetTexture && mr) {
				mr.material.mainTexture = (Texture) Resources.Load (bodyTex, typeof(Texture));
			}
		} 
		//2 - asteroid OR other debris; operation identical!!
		else if (this.gameObject.tag == "debris") {
			basicType = 2;
			
			// Integer Random.Range leaves out its upper bound, so debris allows 1 or 2 tiles.
			maxTilesAllowed = Random.Range (1, 3);

			pType = planetType.Asteroid;
		}
		
		// Types not listed here keep bodyViewType 1, so they load "01_view_pref".
		if (pType == planetType.Gas_Giant) { 
			bodyViewType = 2;
		} else if (pType == planetType.Frozen_C) {
			bodyViewType = 3;
		} else if (pType == planetType.Iron_C) {
			bodyViewType = 4;
		} else if (pType == planetType.Brown_Dwarf) {
			bodyViewType = 5;
		}
		
		neutralOwnerColor = Color.grey;
		playerOwnerColor = Color.green;
		enemyOwnerColor = Color.red;
		selectionColor = Color.yellow;
		atmosphereColor = Color.blue;
		
		defenseLineGO = (GameObject) Resources.Load ("defensePlane", typeof(GameObject));
		// The loaded prefab reference is replaced by a scene instance that is parented to the
		// body, so it moves and scales with it.
		defenseLineGO = (GameObject) Instantiate (defenseLineGO);
		defenseLineGO.transform.position = this.gameObject.transform.position;
		defenseLineGO.transform.parent = this.gameObject.transform;
		
		basePS = (GameObject) Resources.Load ("fxRangeUp", typeof(GameObject));
		
		// Planets and debris get a tile view and a ring sized from their buildings' weapons;
		// hostile bodies (type 1) get only an empty placeholder and a ring sized from their own
		// bodyWeapon children.
		if (this.bodyType == 0 || this.bodyType==2) {
			setupTiles();
			
			//green for own trueAlone, red oterwise, gray for yellow circle case #2 (zone of destruction)
			setDefenseLinePoints();
		} else {
			if (bodyOwner == 1) { defenseOwnerColor = new Color (0.25f, 0.5f, 0f); }
			else if (bodyOwner == -1) { defenseOwnerColor = new Color (0.5f, 0.0f, 0f); }
			else { defenseOwnerColor = new Color (0.25f, 0.25f, 0.25f); }

			//necessary to instantiate to avoid crash on weapon scanner
			bodyViewGO = new GameObject("empty");
			// The placeholder sits at the body and is parented to it, so code that reads
			// bodyViewGO finds a live object even on hostile bodies.
			bodyViewGO.transform.position = this.gameObject.transform.position;
			bodyViewGO.transform.parent = this.gameObject.transform;

			bodyWeapon[] bw = this.gameObject.GetComponentsInChildren<bodyWeapon>();
			if (bw != null) {
				float maxBodyWeaponRange = -1f;
				for (int i = 0; i < bw.Length; i++) {
					// The longest range among the child weapons sets the ring, and
					// atmosphere_destroyer weapons are left out.
					if (bw[i].mType != (int)weapon.atmosphere_destroyer && maxBodyWeaponRange < bw[i].weaponRange) {
						maxBodyWeaponRange = bw[i].weaponRange;
					}
				}
				// With no usable weapon range the ring keeps the prefab's scale and is never
				// recolored here.
				if (maxBodyWeaponRange > 0.01f) { forceDefenseLinePoints(maxBodyWeaponRange); }
			}
		}
		
		lLog = GameObject.Find ("AI").GetComponent<levelLog>();
		if (lLog == null) {Debug.Log ("AI - levelLog component not found!"); }

		////start INSTANCE static creation - those members will be removed upon destruction
		////line - orbit visual, glBegin/End not availabile on iOS
		if (isStatic) {
			//line - orbit visual
			lineRenderer = gameObject.AddComponent<LineRenderer>();
			// The vertex count is fixed here; setOrbitLinePoints rewrites the same number of
			// points later.
			lrVerts = new Vector3[lrVertsCount];
			lineRenderer.SetVertexCount(lrVerts.Length);
			// Width grows with scale from 0.05 toward 0.14: scale 1 gives Lerp at 0.5 = 0.095, and
			// scale 2 or more gives 0.14 because Lerp clamps its t.
			float lineRenderWidth = Mathf.Lerp (0.05f, 0.14f, gameObject.transform.localScale.x / 2f);
			lineRenderer.SetWidth(lineRenderWidth, lineRenderWidth);
			// The material is instantiated so each body can tint its own orbit line.
			lineRenderer.material = (Material) Instantiate(Resources.Load ("red_trail", typeof(Material)));
			lineRenderer.material.SetColor("_TintColor", 0.5f * defenseOwnerColor );

			setOrbitLinePoints();
		}
		currScrPos = new Vector3(0f, 0f, 0f);

		bodyName = name;
		// Hostile bodies keep their preset mass. For the others, scale 1 gives 50 * 1.3^4 ≈ 142.8;
		// the following line then adds 0.02 * mass to deployTime, so 15 becomes about 17.9
		// seconds.
		if (bodyType != 1) { bodyMass = Mathf.Clamp (50f * Mathf.Pow (0.3f+ gameObject.transform.localScale.x, 4), 1f, 100000f); }

		bodyMovement bm = gameObject.GetComponent<bodyMovement>();
		if (bm) { bm.fakeMass = bodyMass; }

		//MAIN INITIALIZATION WITH BODYTYPE PROVIDED
		deployTime += 0.02f * bodyMass;

		// Reset here so the null checks later in Start and in other members can tell bodies
		// without resources apart.
		bResources = null;
		bResPlanetBonus = null;
		//dock base
		bodyDockedShips = new shipInfo[maxNumOfDockedShips];
		// All docking slots start free.
		for (int  i = 0; i < maxNumOfDockedShips; i++) { bodyDockedShips[i] = null; }

		// Only planets and debris get templates, resources and the per-resource arrays that Update
		// and OnGUI index.
		if (basicType > 0) {
			//templates
			createAvailabileTemplates();

			//resources
			bResources = new bodyResource[maxNumOfResources];
			// Every per-resource array shares the same length, because the loops index them
			// together.
			avgProduction = new float[maxNumOfResources];
			maxAvgProduction = new float[maxNumOfResources];
			bResPlanetBonus = new int[maxNumOfResources];
			resToggle = new bool[maxNumOfResources];
			resWarnTime = new float[maxNumOfResources];
			resProdTime = new float[maxNumOfResources];
			
			float resMultiplier = 1f;
			// The PlayerPrefs key "shop_1" set to 1 doubles only the debris amounts below; planet
			// amounts ignore this multiplier.
			if (PlayerPrefs.GetInt ("shop_1") == 1) { resMultiplier = 2f; }
			for (int i = 0; i < maxNumOfResources; i++) {
				float amount = 0f;
				// Debris stock falls with the resource index: with 4 types, i = 0 and mass 1, the
				// lower bound is 100 + 4 * r * 100 for a random r in 0.05 to 0.25, i.e. 120 to
				// 200; integer Random.Range leaves out the upper bound.
				if (basicType > 1) { amount = resMultiplier * Random.Range ((int) (100.0 + (maxNumOfResources -i) * Random.Range (0.05f, 0.25f) * bodyMass * 100.0), (int) (500.0 + (maxNumOfResources -i) * Random.Range (0.05f, 0.25f) * bodyMass * 500.0)); }
				else {
					// Planets start with nothing in resources 1 and 3, and 100 + 0.1 * mass up to
					// 100 + 0.5 * mass in the others, before the type bonuses.
					if (i == 1 || i == 3) { amount = 0f; }
					else { amount = Random.Range ((int) (100 + bodyMass * 0.1), (int) (100 + bodyMass * 0.5)); }
				}
				
				// Keeps each starting amount between 0 and the cap before the object is built.
				amount = Mathf.Clamp (amount, 0f, maxResourceLimit);
				bResources[i] = new bodyResource(i, amount );
				bResPlanetBonus[i] = 0;
				resToggle[i] = true;
				resWarnTime[i] = 0f;
				resProdTime[i] = 0f;

				avgProduction[i] = 0f;
				maxAvgProduction[i] = 0f;
			}
			
			
			// Bodies not owned by the player get extra stock by planet type, while every owner
			// gets the permanent production bonus; the player's own body keeps only its base stock
			// plus the carried values below.
			if (pType == planetType.Gas_Giant) { 
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (200f, 1000f);	//water
				bResources[1].resValue += Random.Range (2000f, 15000f);	//biomass
				bResources[2].resValue += Random.Range (200f, 1000f);	//rare_minerals
				bResources[3].resValue += Random.Range (500f, 5000f);	//gases
				}//else leave only local
				
				// This bonus is added to every Gas_Giant production tick of resource 1, e.g. a
				// building that yields 5 per tick gives 15 here.
				bResPlanetBonus[1] += 10;
			} else if (pType == planetType.Frozen_C) {
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (200f, 3000f);	//water
				bResources[1].resValue += Random.Range (1000f, 5000f);	//biomass
				bResources[2].resValue += Random.Range (200f, 3000f);	//rare_minerals
				bResources[3].resValue += Random.Range (100f, 1000f);	//gases
				}
				
				bResPlanetBonus[1] += 8;
				bResPlanetBonus[3] += 4;
			} else if (pType == planetType.Brown_Dwarf) {
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (1000f, 5000f);	//water
				bResources[1].resValue += Random.Range (200f, 500f);	//biomass
				bResources[2].resValue += Random.Range (2000f, 15000f);	//rare_minerals
				bResources[3].resValue += Random.Range (500f, 5000f);	//gases
				}
				
				bResPlanetBonus[0] += 4;
				bResPlanetBonus[2] += 10;
				bResPlanetBonus[3] += 2;
			} else if (pType == planetType.Iron_C) {
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (5000f, 30000f);	//water
				bResources[1].resValue += Random.Range (200f, 500f);	//biomass
				bResources[2].resValue += Random.Range (2000f, 15000f);	//rare_minerals
				bResources[3].resValue += Random.Range (200f, 1000f);	//gases
				}
				
				bResPlanetBonus[0] += 10;
				bResPlanetBonus[2] += 4;
			} else if (pType == planetType.Liquid_Water) {
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (200f, 2000f);	//water
				bResources[1].resValue += Random.Range (500f, 10000f);	//biomass
				bResources[2].resValue += Random.Range (200f, 2500f);	//rare_minerals
				bResources[3].resValue += Random.Range (100f, 1500f);	//gases
				}
				
				bResPlanetBonus[0] += 4;
				bResPlanetBonus[1] += 4;
				bResPlanetBonus[3] += 4;
			} else if (pType == planetType.Terrestial) {
				if (bodyOwner != 1) {
					bResources[0].resValue += Random.Range (200f, 1000f);	//water
					bResources[1].resValue += Random.Range (500f, 5000f);	//biomass
					bResources[2].resValue += Random.Range (200f, 1500f);	//rare_minerals
					bResources[3].resValue += Random.Range (100f, 500f);	//gases
				}
			}
			
			// The player's starting body adds stock carried over in PlayerPrefs "res_0" to
			// "res_3".
			if (bodyOwner == 1) {
				float carriedSteel = Mathf.Clamp (PlayerPrefs.GetFloat ("res_0"), 0, maxResourceLimit);
				float carriedHydrogen = Mathf.Clamp (PlayerPrefs.GetFloat ("res_1"), 0, maxResourceLimit);
				float carriedSilicon = Mathf.Clamp (PlayerPrefs.GetFloat ("res_2"), 0, maxResourceLimit);
				float carriedUranium = Mathf.Clamp (PlayerPrefs.GetFloat ("res_3"), 0, maxResourceLimit);
				
				// A carried value is added only when the total stays under the cap; otherwise it
				// is dropped as a whole, not partly.
				if (bResources[0].resValue + carriedSteel < maxResourceLimit) { bResources[0].resValue += carriedSteel; }
				if (bResources[1].resValue + carriedHydrogen < maxResourceLimit) { bResources[1].resValue += carriedHydrogen; }
				if (bResources[2].resValue + carriedSilicon < maxResourceLimit) { bResources[2].resValue += carriedSilicon; }
				if (bResources[3].resValue + carriedUranium < maxResourceLimit) { bResources[3].resValue += carriedUranium; }
				
				// A one-shot flag: when it is 1, starting ships are spawned and the key is reset
				// to 0 and saved, so the next start skips it.
				int shouldSpawnExtraShips = PlayerPrefs.GetInt ( "achiv_0");
				if (shouldSpawnExtraShips == 1) {
					lLog.addToLog ("Reinforcements arrived!", bc.iconShipsTex, false); 
					lAi.setupPlayerStartingShips();
					
					PlayerPrefs.SetInt ("achiv_0", 0);
					PlayerPrefs.Save ();
				}
			}

			resIconRect.width = 0.1f*fullScrnRect.height;
			resIconRect.height = resIconRect.width;
		}
		
		// Any stock still above the cap is pulled down to between 70% and 90% of it, i.e. 3.5e11
		// to 4.5e11.
		if (bResources != null) {
			for (int i = 0; i < maxNumOfResources; i++) {
				if (bResources[i].resValue > maxResourceLimit) {
					Debug.Log ("max res reached for: " + i);
					bResources[i].resValue = maxResourceLimit - Random.Range (0.1f * maxResourceLimit, 0.3f * maxResourceLimit);
					bResources[i].resValue = Mathf.Clamp(bResources[i].resValue, 0f, maxResourceLimit);
				}
			}
		}

		////end INSTANCE static creation

		if (starSource) {
			// The flare is added only while starSource is set; dockShip removes it when a player
			// ship arrives.
			starSourceLF = gameObject.AddComponent<LensFlare>();
			starSourceLF.flare = (Flare) Instantiate(Resources.Load ("fx_energy_source", typeof(Flare)));
		}

		//aura setup - generates aura and adds statInfo ot the enity
		float auraSize = 24f * gameObject.transform.localScale.x;
		// The halo reuses the defense-ring prefab, sized at 24 times the body's x scale, with its
		// own instance of the "selector" material.
		haloGO = (GameObject) Resources.Load ("defensePlane", typeof(GameObject));
		haloGO = (GameObject) Instantiate (haloGO);
		haloGO.renderer.material = (Material) Instantiate(Resources.Load ("selector", typeof(Material)));

		haloGO.transform.localScale = new Vector3 (auraSize, auraSize, auraSize);
		haloGO.transform.position = this.gameObject.transform.position;
		haloGO.transform.parent = this.gameObject.transform;
		
		// The halo gets its own statInfo, with 1000 hp and debris spawning, and selfDestroyable is
		// off.
		haloSI = haloGO.AddComponent<statInfo>(); //do not create bar
		haloSI.setType (1, bodyOwner);
		haloSI.SetupHp (1000, 1000, 0f);
		haloSI.selfDestroyable = false;
		haloSI.setDebrisSpawn (true, 3, 4);

		if (lAi.bc.guiSounds) { haloSI.expSound = 1; }

		// Sets the first halo and orbit colors from ownership and atmosphere; this needs bTiles,
		// which setupTiles builds.
		setHaloColor (false);
	}

	/// <summary>
	/// Has no effect on bodies created with isStatic off, since they have no LineRenderer.
	/// </summary>
	public void showOrbitLine (bool show) {
		if (lineRenderer) {
			lineRenderer.enabled = show;
		}
	}

	/// <summary>
	/// Unfreezes one undiscovered tile and counts it in tilesReady; it returns false only when
	/// every entry in discoveredTiles is already discovered.
	/// </summary>
	bool discoverNewTile() {
		bool solutionFound = false;
		// Integer Random.Range leaves out its upper bound, so the random pick lies between 0 and
		// maxTilesAllowed - 2.
		int i = Random.Range (0, maxTilesAllowed -1);
		if (!discoveredTiles[i]) {
			discoveredTiles[i] = true;
			bTiles[i].isFrozen = false;
			tilesReady++;

			solutionFound = true;
		} else {
			// When the random tile is taken, the first undiscovered entry in order is used,
			// scanning the whole discoveredTiles array.
			for (int j = 0; j < discoveredTiles.Length; j++) {
				if (!discoveredTiles[j]) {
					discoveredTiles[j] = true;
					bTiles[j].isFrozen = false;
					solutionFound = true;
					tilesReady++;
					break;
				}
			}
		}

		// While the close-up view is open, the new pad and building are shown at once.
		if (solutionFound && isFullScrn) {
			showAllTilesAndBuildings();
		}

		return solutionFound;
	}

	/// <summary>
	/// Counts discovered tiles and compares them with maxTilesAllowed: e.g. a limit of 2 with 2
	/// discovered returns false, so dockShip starts no carrier deployment.
	/// </summary>
	public bool readyToDiscoverNewTile() {
		int t = 0;
		for (int i = 0; i < discoveredTiles.Length; i++) { if (discoveredTiles[i]) { t++; } }
		if (t < maxTilesAllowed) { return true; }
		return false;
	}

	void setupTiles() {
		// E.g. bodyViewType 2 loads "02_view_pref" from Resources.
		string bodyViewGOstr = "0" + bodyViewType + "_view_pref";
		
		bodyViewGO = (GameObject) Resources.Load (bodyViewGOstr);
		bodyViewGO = (GameObject) Instantiate(bodyViewGO);
		bodyViewGO.transform.position = this.gameObject.transform.position;
		bodyViewGO.transform.parent = this.gameObject.transform;
		
		// Every renderer in the view starts hidden; enableBodyView turns them on.
		bodyViewMR = bodyViewGO.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < bodyViewMR.Length; i++) { bodyViewMR[i].enabled = false; }
		
		int numChildren = 0;
		// Children whose names start with "01_b" are tile anchors; tile k is the k-th such child
		// in GetComponentsInChildren order, and bTiles and discoveredTiles share that index.
		Transform[] vChildren = bodyViewGO.GetComponentsInChildren<Transform>(); //get tiles transforms
		for (int i = 0; i < vChildren.Length; i++) {
			if (vChildren[i].name.StartsWith("01_b")) { numChildren++; }
		}
		
		// The limit can only fall to the number of anchors; it is never raised here.
		if (maxTilesAllowed > numChildren) { maxTilesAllowed = numChildren; }//planet does not support more than  maxBuildingsAllowed;
		
		bTiles = new bodyTiles[numChildren];
		
		// A discoveredTiles array that is already filled in is kept, so it must have at least one
		// entry per anchor or indexing it throws.
		if (discoveredTiles == null || discoveredTiles.Length == 0) {
			discoveredTiles = new bool[numChildren];
			
			for (int i = 0; i < discoveredTiles.Length; i++) { discoveredTiles[i] = false; } //player has not discovered any tiles
		}
		
		//////we have only one class for several specialized children - planet / asteroid / gas giant
		//////	the class will need: see planet_01_view, 02 etc.
		int k = 0;
		// One pass builds the tiles and also picks up the camera anchor, the look-at target and
		// the light offset.
		for (int i = 0; i < vChildren.Length; i++) {
			//// tiles instantiation
			if (vChildren[i].name.StartsWith("01_b")) {
				//create the class instance and add it as a component OR set if it's already allocated
				bTiles[k] = bodyViewGO.AddComponent<bodyTiles>();
				// A tile already marked as discovered starts unfrozen and counts toward
				// tilesReady.
				if (discoveredTiles[k]) { 
					bTiles[k].isFrozen = false;
					tilesReady++;
				}
				
				// Each tile gets its own building pad at the anchor's position and rotation,
				// parented to the view root rather than to the anchor.
				bTiles[k].baseGO = (GameObject)  Resources.Load ("building_pad", typeof(GameObject));
				bTiles[k].baseGO = (GameObject) Instantiate (bTiles[k].baseGO);
				bTiles[k].baseGO.transform.rotation = vChildren[i].transform.rotation;
				bTiles[k].baseGO.transform.position = vChildren[i].transform.position;
				bTiles[k].baseGO.transform.parent = bodyViewGO.transform;
				
				k++;
			}
			
			if (vChildren[i].name.StartsWith("root")) { bodyViewCamPos = vChildren[i]; }
			if (vChildren[i].name.StartsWith("cam_lookat")) { bodyViewCamLookAt = vChildren[i]; }
			// Stored as an offset from the view root; Update adds it to the body's position to
			// place the main light while the close-up view is open.
			if (vChildren[i].name.StartsWith("lightpos")) { bodyLightPos = vChildren[i].position - bodyViewGO.transform.position; }
		}
		
		//we have to hide the pad until step 2 - select tile for building
		for (int i = 0; i < bTiles.Length; i++)  { 
			// Pads stay hidden until showAllTilesAndBuildings shows the unfrozen ones.
			bTiles[i].baseGO.renderer.enabled = false;
			// A first info-rect size of 0.13 screen width by 0.145 screen height;
			// showAllTilesAndBuildings later resizes it from the slot width.
			bTiles[i].setupInfoRect (viewCam, 0.13f * fullScrnRect.width, 0.145f*fullScrnRect.height);
		}
	}

	/// <summary>
	/// Picks the halo tint from selection, ownership, atmosphere and buildings, and also tints the
	/// orbit line at half strength.
	/// </summary>
	public void setHaloColor (bool isSelected) {
		Color haloColor = selectionColor;

		if (!isSelected) {
			// Without a building of level above 0: neutral is blue when its atmosphere is ready
			// and grey otherwise, the player's body is blue, and others are red.
			if (hasNoBuildings()) { //by default the planet has atmosphere that is neutral
				if (bodyOwner == 0 ) 	{ 
					if (atmosphereReady == 1) {
						haloColor = atmosphereColor;
					} else {
						haloColor = neutralOwnerColor; 
					}
				}
				else if (bodyOwner == 1) 	{ haloColor = atmosphereColor; }
				else { haloColor = enemyOwnerColor; }
			} else {
				// With buildings: neutral is blue, -1 is red and the player is green; any other
				// owner value keeps the yellow selection color.
				if (bodyOwner == 0) { haloColor = atmosphereColor;}
				else if (bodyOwner == -1) { haloColor = enemyOwnerColor; }
				else if (bodyOwner == 1) { haloColor = playerOwnerColor; }
			}
		} else { haloColor = selectionColor; }

		// Both the halo and the orbit line set "_TintColor" on their own material instances, so
		// other bodies are unaffected.
		haloGO.renderer.material.SetColor("_TintColor", haloColor);
		if (lineRenderer) {
			lineRenderer.material.SetColor ("_TintColor", 0.5f * haloColor);
		}
	}

	/// <summary>
	/// Draws a circle in the XY plane around the world origin, with the body's current distance as
	/// radius.
	/// </summary>
	void setOrbitLinePoints () {
		float radiusX, radiusY;

		for(int i = 0; i < lrVertsCount-1; i++) {
			// Uses 6.28 as a full turn, so the last computed point falls just short of a full
			// circle.
			radiusX = gameObject.transform.position.magnitude * Mathf.Cos(6.28f*i/(lrVertsCount-1));
			radiusY = gameObject.transform.position.magnitude * Mathf.Sin(6.28f*i/(lrVertsCount-1));
			
			lrVerts[i] = new Vector3 (radiusX, radiusY, 0f);
		}
		// The last vertex copies the first, which closes the loop; e.g. 52 vertices give 51
		// segments.
		lrVerts[lrVertsCount-1] = lrVerts[0];
		for (int i = 0; i < lrVertsCount; i++) {
			lineRenderer.SetPosition (i, lrVerts[i]);
		}
	}

	/// <summary>
	/// Sizes the defense ring from the longest weapon among the tile buildings and recolors it for
	/// the current owner.
	/// </summary>
	public void setDefenseLinePoints () {
		float weaponRange = 0f;
		// A floor of 0.01 means a body without weapons ends below the 0.1 visibility threshold, so
		// its ring is hidden.
		float finalRange = 0.01f;
		// The ring is parented to the body, so world size is divided by the body scale: e.g. scale
		// 2 turns a world size of 48 into a local scale of 24.
		float scaleAmmend = 1f / (gameObject.transform.localScale.x); //convert scale to unity units

		if (bodyOwner == 1) { defenseOwnerColor = new Color (0.25f, 0.5f, 0f); }
		else if (bodyOwner == -1) { defenseOwnerColor = new Color (0.5f, 0.0f, 0f); }
		else { defenseOwnerColor = new Color (0.25f, 0.25f, 0.25f); }

		if (bTiles != null) {
			for (int i = 0; i < bTiles.Length; i++) {
				if (bTiles[i].baseB != null && bTiles[i].baseB.bWeapon != null) {
					// Ring size grows with the square root of range: a weaponRange of 4 gives 24 *
					// 2 = 48.
					weaponRange = 24f * Mathf.Sqrt (bTiles[i].baseB.bWeapon.weaponRange);
					if (weaponRange > finalRange) { finalRange = weaponRange; } 
				}
			}
		}

		// The burst effect plays only when the new ring is more than 0.1 larger than the current
		// one, not when it shrinks or stays the same.
		if (finalRange > defenseLineGO.transform.localScale.x * scaleAmmend + 0.1f) {
			// Burst size follows the ring and the main camera's field of view, e.g. a ring scale
			// of 25 at a fov of 70 gives 1.2 * 5 = 6.
			basePS.GetComponent<ParticleSystem>().startSize = 1.2f * Mathf.Sqrt (finalRange * scaleAmmend) * cam.fov / 70f;
			GameObject exp = (GameObject) Instantiate (basePS, gameObject.transform.position, gameObject.transform.rotation);
			exp.GetComponent<ParticleSystem>().renderer.material.SetColor("_TintColor", defenseOwnerColor);
		}
		defenseLineGO.transform.localScale = new Vector3 (finalRange * scaleAmmend, finalRange * scaleAmmend, finalRange * scaleAmmend) ;
		defenseLineGO.renderer.material.SetColor("_TintColor", defenseOwnerColor);

		// The ring shows only while the main camera is on, so it stays off during the close-up
		// view.
		if (finalRange < 0.1f) {
			defenseLineGO.renderer.enabled = false;
		} else {
			defenseLineGO.renderer.enabled = cam.enabled;
		}
		
		// The orbit line takes half the defense color here, and setHaloColor later overwrites it.
		if (isStatic && lineRenderer) {
			lineRenderer.material.SetColor("_TintColor", 0.5f * defenseOwnerColor );
		}
	}

	/// <summary>
	/// Sets the ring from one given range instead of from buildings; Start uses it for hostile
	/// bodies, and it spawns no burst.
	/// </summary>
	void forceDefenseLinePoints (float weaponRange) {
		if (bodyOwner == 1) { defenseOwnerColor = new Color (0.25f, 0.5f, 0f); }
		else if (bodyOwner == -1) { defenseOwnerColor = new Color (0.5f, 0.0f, 0f); }
		else { defenseOwnerColor = new Color (0.25f, 0.25f, 0.25f); }

		float scaleAmmend = 1f / (gameObject.transform.localScale.x); //convert scale to unity units
		// The same 24 * sqrt mapping as setDefenseLinePoints: a range of 9 gives 72 world units.
		weaponRange = 24f * Mathf.Sqrt (weaponRange);

		defenseLineGO.transform.localScale = new Vector3 (weaponRange * scaleAmmend, weaponRange * scaleAmmend, weaponRange * scaleAmmend) ;
		defenseLineGO.renderer.material.SetColor("_TintColor", defenseOwnerColor);

		if (weaponRange < 0.1f) {
			defenseLineGO.renderer.enabled = false;
		} else {
			defenseLineGO.renderer.enabled = cam.enabled;
		}
	}

	//// special features - Q only
	public void transferResources (bodyResource[] transferThis, float rate) {
		// transferThis must have at least as many entries as bResources; only resources with
		// resToggle on are changed.
		for (int i = 0; i < bResources.Length; i++) {
			if (resToggle[i]) {
				// Adds rate times the source amount, e.g. 100 + 1000 * 0.5 = 600; if that would
				// reach the cap, the stock is set to 10 below the cap.
				if (bResources[i].resValue + transferThis[i].resValue * rate < maxResourceLimit) {
					bResources[i].resValue += transferThis[i].resValue * rate;
				} else { bResources[i].resValue = maxResourceLimit - 10f; }
			}
		}
	}
	/// <summary>
	/// Zeroes only the resources whose toggle is on.
	/// </summary>
	public void clearResources () {
		for (int i = 0; i < bResources.Length; i++) {
			if (resToggle[i]) { bResources[i].resValue = 0f; }
		}
	}

	/// <summary>
	/// Acts only when destr is true on debris (bodyType 2); any other call does nothing.
	/// </summary>
	public void setDestroyed (bool destr) { //remove current building // update selector // set black icon
		if (destr && bodyType == 2) { //only works for scannable debris
			for (int i = 0; i < bodyDockedShips.Length; i++) {
				if (bodyDockedShips[i] != null) { 
					// Ships stop excavating and head home but keep their docking slots; the object
					// is then destroyed through markedForDestruction in Update.
					bodyDockedShips[i].currentlyExcavating = null;
					bodyDockedShips[i].sendShipTo (bodyDockedShips[i].homeDockGO);
				} 
			}
			deselectAllTiles();
			markedForDestruction = true;
		}
	}
	/// <summary>
	/// Destroys a planet in play: it kills docked ships, clears buildings and production, hides its
	/// visuals, retags it, spawns a wreck in its orbit, and closes the close-up view if needed.
	/// </summary>
	public void setFakeDestroyed () {
		for (int i = 0; i < bodyDockedShips.Length; i++) {
			if (bodyDockedShips[i]) {
				shipInfo si = bodyDockedShips[i];
				// Damage of current hp plus 100 ensures the hit is lethal; undockShip then frees
				// the slot and may cancel a deployment.
				si.stInfo.addDamage (si.stInfo.getHp () + 100f, gameObject.transform.position); //100M volts of overkill
				this.undockShip(si);
			}
		}
		deselectAllTiles();
		// Deletes every building and then redraws the ring; with no weapons left the ring is
		// hidden.
		removeBuildings();
		
		atmosphereReady = 0;
		// Stops Update's production ticks and keeps disableBodyView from calling hideAll on the
		// buildings.
		isResourceProductionAllowed = false;

		if (mr) { mr.enabled = false; }
		if (haloGO) { haloGO.renderer.enabled = false; }
		if (defenseLineGO) { defenseLineGO.renderer.enabled = false; }
		showOrbitLine (false);

		// The tag change comes before lAi.updatePlanetsGO and lAi.getPlanets, so debris gets its
		// gravity bodies from the list read after the retag.
		gameObject.tag = "destroyed_planet";

		lAi.updatePlanetsGO();

		if (bc.gDebris != null) {
			for (int i = 0; i < bc.gDebris.Length; i++) {
				if (bc.gDebris[i]) {
					debrisMovement db = bc.gDebris[i].GetComponent<debrisMovement>();
					// Each debris piece gets a fresh array of gravity bodies from lAi.
					if (db) { db.gravityBodies = lAi.getPlanets(); }
				}
			}
		}

		if (basePlanetDestr) { //spawn destroyed planet instead
			// The wreck copies the planet's scale and orbit so it takes its place; basePlanetDestr
			// is loaded only for bodies tagged "planet".
			GameObject dp = (GameObject) Instantiate (basePlanetDestr, gameObject.transform.position, Quaternion.identity);
			dp.transform.localScale = new Vector3 (gameObject.transform.localScale.x, 
			                                       gameObject.transform.localScale.y, 
			                                       gameObject.transform.localScale.z);
			bodyMovement bm_dp = dp.GetComponent<bodyMovement>();
			bodyMovement bm = gameObject.GetComponent<bodyMovement>();
			if (bm_dp && bm) {
				bm_dp.setAlfa (bm.getAlfa());
				bm_dp.avgVelocity = bm.avgVelocity;
				// The orbit angle is copied in radians and also stored in degrees, e.g. pi/2
				// becomes 90.
				bm_dp.startingOrbit = (int) (bm.getAlfa() * 180f / Mathf.PI);
				
				bm_dp.isStatic = true;
			}
		}

		//// remove aura
		if (haloSI) { haloSI.preDestroy (); }

		bc.p_expSound(1, 1f);
		
		// Effect size follows the planet scale but is clamped to 0.6 to 1.5.
		bc.addFx_PlanetDestr (Mathf.Clamp ( gameObject.transform.localScale.x, 0.6f, 1.5f), gameObject.transform.position);

		// Set after the effects are spawned; disableBodyView or Update then destroys the object.
		markedForDestruction = true;

		// In the close-up view the main camera is restored at once; disableBodyView ends by
		// destroying the marked object.
		if (isFullScrn) {
			bc.exitPlanetView (true);
			disableBodyView ();
		} else if (bodyViewDelayTimer > 0f) {
			bodyViewDelayTimer = -1f;
			// A pending view timer is cancelled, and isFullScrn is forced on so disableBodyView
			// runs its full restore path before destroying.
			isFullScrn = true;
			disableBodyView ();
		}
	}

	/// <summary>
	/// Only buildings above level 0 count, so a tile holding a level-0 building still counts as
	/// empty.
	/// </summary>
	public bool hasNoBuildings () {
		for (int i = 0; i < bTiles.Length; i++) {
			// Needs bTiles to exist, so it can be called only after setupTiles has run.
			if (bTiles[i].baseB != null && bTiles [i].baseB.level > 0) { return false; }
		}
		return true;
	}

	/// <summary>
	/// Builds templates 0 to 10 with cost or production multipliers from PlayerPrefs, then marks
	/// them discovered from lAi's lists.
	/// </summary>
	public void createAvailabileTemplates () {
		float mulSteelProd = 1f;
		float mulHydroProd = 1f;
		float mulSiliconProd = 1f;
		float mulUranProd = 1f;
		bool paidProMode = false;

		//low.avail mulSteelProd halfCost
		if (PlayerPrefs.GetInt ("shop_0") == 1) { mulSteelProd = 2f; mulSiliconProd = 2f; }
		// The keys "shop_0" and "shop_4" set the same two multipliers to 2, so having both gives
		// no more than either.
		if (PlayerPrefs.GetInt ("shop_4") == 1) { mulSteelProd = 2f; mulSiliconProd = 2f; }
		//high.avail PRO - recovery
		if (PlayerPrefs.GetInt ("shop_3") == 1) { paidProMode = true;}

		// Recreated on each call, so discovery flags from an earlier call are lost.
		availabileBTemplates = new buildingTemplate[maxNumBTemplates];
		for (int i = 0; i < availabileBTemplates.Length; i++) {
			availabileBTemplates[i] = new buildingTemplate (i, mulSteelProd, mulHydroProd, mulSiliconProd, mulUranProd, paidProMode);
		}
		
		if (lAi.discoverBuildings != null) {
			for (int i = 0; i < lAi.discoverBuildings.Length; i++) {
				for (int j = 0; j < availabileBTemplates.Length; j++) {
					// Matches by buildId rather than array index; a match marks the template as
					// both discovered and new.
					if ((int) lAi.discoverBuildings[i] == availabileBTemplates[j].buildId) {
						availabileBTemplates[j].isDiscovered = true;
						availabileBTemplates[j].isNew = true;
					}
				}
			}
		}

		// Entries map straight onto template indices and only set isDiscovered, so this list may
		// hold at most 11 entries.
		for (int i = 0; i < lAi.alreadyDiscoveredBuildings.Length; i++) {
			if (lAi.alreadyDiscoveredBuildings != null && lAi.alreadyDiscoveredBuildings[i]) {
				availabileBTemplates[i].isDiscovered = true;
			}
		}
	}

	void removeBuildings () {
		int numOfChildren = bTiles.Length;
		// Every tile drops its building, whatever its level.
		for (int i = 0; i < numOfChildren; ++i) {
			bTiles[i].delBuilding();
		}

		//default defense line if not destroyed
		setDefenseLinePoints();
	}
	
	/// <summary>
	/// Calls deselectTile on every tile; bTiles must exist.
	/// </summary>
	public void deselectAllTiles () { 
		for (int i = 0; i < bTiles.Length; i++) { bTiles[i].deselectTile(); }
	}

	public Vector3 getOrbitAt (float alfa) {
		Vector3 pos = gameObject.transform.position;
		// alfa is not read; the point is always the body position moved along +x by 1.2 times its
		// x scale, e.g. scale 2 gives +2.4.
		pos.x += gameObject.transform.localScale.x * 1.2f;
		return pos;
	}



	//dock ship
	public int getDockAvSpace () {
		int j = 0;

		// Counts free (null) slots out of maxNumOfDockedShips.
		for (int i = 0; i < maxNumOfDockedShips; i++) {
			if (bodyDockedShips[i] == null) { j++; }
		}

		return j;
	}
	/// <summary>
	/// Puts the ship in the first free slot and returns true; returns false only when all slots are
	/// taken. Docking can also unload cargo, start excavation or start a deployment.
	/// </summary>
	public bool dockShip (shipInfo si) {
		for (int i = 0; i < maxNumOfDockedShips; i++) {
			if (bodyDockedShips[i] == null) {

				// The energy source can be taken once, by a player ship: the flare is removed,
				// starSource is cleared and the saved "starNum" count goes up by one.
				if (starSource && si.shipOwner == 1) {
					starSource = false;
					Destroy (starSourceLF);
					if (bc.guiSounds) { bc.guiSounds.PlayOneShot (bc.energySource); }
					lLog.addToLog ("Energy source aquired!", bc.iconBonusActive, true);

					int stars = PlayerPrefs.GetInt ("starNum");
					stars++;
					PlayerPrefs.SetInt ("starNum", stars);
					PlayerPrefs.Save ();
				}

				bodyDockedShips[i] = si;
				bool canDeploy = true;
				dockNeedsUpdate = true;
				// The ship records this body as the one it is orbiting.
				si.currentlyOrbiting = this; 

				if (bodyDockedShips[i].shipType == ship.transporter ||
				    bodyDockedShips[i].shipType == ship.module_carrier) { 

					// Any docked transporter or module carrier makes the transfer screen available
					// and becomes currTransferShip, whoever owns it.
					transferResourcesAvailabile = true;
					//transfer ship available
					currTransferShip = bodyDockedShips[i];
				}

				// Parsed as (scavenger on a "planet"-tagged body) or (transporter or module
				// carrier on any non-hostile body); either case unloads all cargo and sets the
				// ship's status to 2.
				if (bodyDockedShips[i].shipType == ship.scavenger && gameObject.tag == "planet" || 
				   (bodyDockedShips[i].shipType == ship.transporter ||
				    bodyDockedShips[i].shipType == ship.module_carrier) && bodyType != 1) {
					getResourcesFromShip (si);
					si.status = 2; //dock too
				} else if (bodyDockedShips[i].shipType == ship.scavenger && bodyType == 2) {
					// A scavenger at debris instead starts 10 remote-transfer ticks and the
					// excavation animation.
					si.mRemoteResourceTransferTickCount = 10; //get resources in the transfer screen; size 10 ticks * 0.5 seconds!!
					si.currentlyExcavating = this; //start animation
				}

				//// deployments
				if (currDeployTime < 0f && bodyType != 1) { //not for asteroids/debris or already deploying
					// Deployment starts only while none is running on a non-hostile body; module
					// carriers always qualify, and remote bio labs qualify only on a body their
					// owner does not hold.
					if ( si.shipType == ship.module_carrier) { 
						canDeploy = true;
					} else if (si.shipType == ship.remote_bio_lab && bodyOwner != si.shipOwner) {
						canDeploy = true;
					}
				} else { canDeploy = false; }
				
				if (canDeploy) {	
					if (canDeploy) {
						if (si.shipType == ship.module_carrier) {
							// A carrier deploys only onto an atmosphere of its own side and only
							// while a tile can still be discovered; only player carriers get the
							// failure log.
							if (atmosphereReady == si.shipOwner) {
								if (readyToDiscoverNewTile()) {
									currDeployShipInstanceID = si.GetInstanceID();
									currDeployTime = deployTime;
									currDeployShipId = si.shipOwner;
								}
							} else if (si.shipOwner == 1) {
								lLog.addToLog ("Atmosphere on " + bodyName + " not found", atm_hostileTex, true);
							}
						}

						if (si.shipType == ship.remote_bio_lab) {
							//initiate the terraformation
							if (atmosphereReady != si.shipOwner) {
								// A bio lab starts terraforming only when the atmosphere is not
								// yet its owner's.
								currDeployShipInstanceID = si.GetInstanceID();
								currDeployTime = deployTime;
								currDeployShipId = si.shipOwner;
							}
						}
					}
				}

				// Docking counts as a success even when no deployment starts.
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Frees the ship's slot, updates the transfer-ship state and cancels a deployment the ship was
	/// running; returns false for null or for a ship not docked here.
	/// </summary>
	public bool undockShip (shipInfo si) {
		if (si != null) {
			//// transerResourcesAvailabile - count transports; do only if none left
			int numTransports = 0;
			// Counts transporters and module carriers owned by the body's owner, including the
			// leaving ship, and points currTransferShip at the last one found in slot order.
			for(int i = 0; i < maxNumOfDockedShips; i++) {
				if (bodyDockedShips[i])	{
					if (bodyDockedShips[i].shipType == ship.transporter || bodyDockedShips[i].shipType == ship.module_carrier) {
						if (bodyOwner == bodyDockedShips[i].shipOwner) {
							numTransports++;
							currTransferShip = bodyDockedShips[i];
						}
					}
				}
			}

			for (int i = 0; i < maxNumOfDockedShips; i++) {
				if (bodyDockedShips[i] && bodyDockedShips[i].GetInstanceID() == si.GetInstanceID()) {
					//// transerResourcesAvailabile - count transports; do only if none left
					if (bodyDockedShips[i].shipType == ship.transporter || bodyDockedShips[i].shipType == ship.module_carrier) { 
						numTransports--; 
					}
					// The flag clears only when no owned transport ship remains after this one
					// leaves.
					if (numTransports < 1) { 
						transferResourcesAvailabile = false;
						currTransferShip = null;
					}

					//// module carriers - stop deployment;
					if (currDeployTime > 0f && currDeployShipInstanceID == si.GetInstanceID ()) {
						// Stopping the deploying ship resets all three deployment fields to their
						// idle values.
						currDeployTime = -1f;
						currDeployShipId = 0;
						currDeployShipInstanceID = -1;
					}

					// Status 1 replaces the docked status 2 that cargo unloading set.
					si.status = 1; //added to the empire ships base; need destroying if planet is conquered

					bodyDockedShips[i] = null;
					dockNeedsUpdate = true;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Moves every cargo resource into the stock, up to the cap, and leaves any overflow on the
	/// ship.
	/// </summary>
	void getResourcesFromShip (shipInfo si) {
		bool resToPlanetAvLeft = false;
		for (int i = 0 ; i < bResources.Length; i++) {
			// Any resource that had cargo shows the production marker for 2 seconds.
			if (si.shipTempl.cargo[i].resValue > 0) { 
				resProdTime[i] = 2f; 
				resToPlanetAvLeft = true; 
			}
			// When the cargo fits under the cap it is moved entirely; e.g. a stock 100 below the
			// cap with 300 cargo goes to the else branch.
			if (bResources[i].resValue < maxResourceLimit - si.shipTempl.cargo[i].resValue) {
				bResources[i].resValue += si.shipTempl.cargo[i].resValue;
				si.shipTempl.cargo[i].resValue = 0;
			} else {
				// In that case the ship keeps 200, and the stock ends exactly at the cap.
				si.shipTempl.cargo[i].resValue -= maxResourceLimit - bResources[i].resValue;
				bResources[i].resValue = maxResourceLimit;
			}
		}
		if (bodyOwner == 1) {
			if (resToPlanetAvLeft) { lLog.addToLog ("Resources transfered to " + this.name, bc.iconResourcesTex, true); }
		}
	}
	/// <summary>
	/// Loads up to maxQuantity of each resource onto the ship; returns false when every resource
	/// was emptied, i.e. none held more than maxQuantity.
	/// </summary>
	public bool setResourcesToShip (shipInfo si, float maxQuantity) {
		int numEmpty = 0;
		for (int i = 0; i < bResources.Length; i++) {
			// With maxQuantity 100 and stock [250, 40, 0, 100], the ship gains 100, 40, 0 and 100,
			// and three resources count as emptied, so the result is still true.
			if (bResources[i].resValue > maxQuantity) {
				si.shipTempl.cargo[i].resValue += maxQuantity;
				bResources[i].resValue -= maxQuantity;
			} else {
				si.shipTempl.cargo[i].resValue += bResources[i].resValue;
				bResources[i].resValue = 0;
				numEmpty++;
			}
		}

		if (numEmpty == bResources.Length) { return false; }
		return true;
	}


	/// ////// 
	/// ////// GUI SECTION - ONLY AFTER HERE
	/// //////
	/// 

	//// transerResourcesAvailabile - slot resource presentation
	public Rect getResRect (int resIndex) {
		Rect r = slotResRect;

		// Slot i sits 1.05 slot widths further right per index, matching the row laid out in
		// Start.
		r.x += 1.05f * slotResRect.width * resIndex;

		return r;
	}
	public string getResContent(int resIndex) { return getParsedValue (bResources[resIndex].resValue); }
	/// <summary>
	/// Shortens a value with G, M or k: 1500 gives "1.5k", 2,500,000 gives "2.50M", and 999.99 is
	/// not above the k threshold, so it prints "1000".
	/// </summary>
	public string getParsedValue (float val) {
		// Exactly 1e9 is not above the threshold, so it prints as "1000.00M".
		if (val > 1000000000f) {
			return (val / 1000000000f).ToString ("#.00") + "G";
		} else if (val > 1000000f){
			return (val / 1000000f).ToString ("#.00") + "M";
		} else if (val > 999.99f){
			return (val / 1000f).ToString ("#.0") + "k";
		} else { return val.ToString ("#0"); }
	}

	public Texture getResIcon (int resIndex) { return bResources[resIndex].iconTex; }

	/// <summary>
	/// With checkBounds the rect is centered on the body and clamped to the screen; without it, its
	/// top-left corner is placed on the body's screen point.
	/// </summary>
	public Rect getInfoRect (bool checkBounds) {
		if (checkBounds) {
			return checkScrBounds (infoRect, infoOffset);
		} else {
			currScrPos = cam.WorldToScreenPoint (this.gameObject.transform.position);
			// WorldToScreenPoint counts y from the bottom while GUI counts from the top, so y is
			// flipped.
			currScrPos.y = scrnHeight - currScrPos.y;
			Rect r = infoRect;
			r.x = currScrPos.x; r.y = currScrPos.y;
			return r;
		}
	}

	public string getInfoContentName () { return this.name; }
	public string getInfoContentSize () { return "Size: " + maxTilesAllowed.ToString(); }
		
	public string getInfoContentFill () { return "Tiles: " + tilesReady.ToString() + "/" + maxTilesAllowed.ToString(); }
	public float getInfoContentSizeRatio () {
		// Float division, so a maxTilesAllowed of 0 yields NaN or infinity rather than an
		// exception.
		return ((float) tilesReady ) / ((float) maxTilesAllowed);
	}

	public GUIContent getInfoContentAtmosphere () {
		// The same GUIContent instance is reused on each call, and a bodyType outside 0 to 2
		// returns the last values set.
		if (bodyType == 0) {
			if (atmosphereReady == 1) { 
				bContent.text = "Habitable";
				bContent.image = atm_habitableTex;
			} else { 
				bContent.text = "Hostile";
				bContent.image = atm_hostileTex;
			}
		} else if (bodyType == 1) { 
			bContent.text = "Hostile";
			bContent.image = atm_hostileTex;
		} else if (bodyType == 2) { 
			bContent.text = "Unstable";
			bContent.image = atm_neutralTex;
		}
		return bContent;
	}
	public string getShipsContent (int shipIndex) { 
		return bodyDockedShips [shipIndex].shipName;
	}
	public string getBuildingsContent (int buildingIndex) { 
		return availabileBTemplates [buildingIndex].buildingName;
	}
	
	Rect checkScrBounds (Rect r, Vector2 offset) {
		//case A - outside right
		currScrPos = cam.WorldToScreenPoint (this.gameObject.transform.position);
		currScrPos.y = scrnHeight - currScrPos.y;
		// E.g. screen width 1000, rect width 90 and screen x 950 with offset -45 give 905 + 90 >
		// 1000, so x is pinned to 910.
		if (currScrPos.x + offset.x + r.width > scrnWidth ) { r.x = scrnWidth - r.width; }
		else if (currScrPos.x + offset.x < 0) { r.x = 0; }
		else { r.x = currScrPos.x + offset.x; }
		
		////case B - outside top
		////	y in screen space corresponds to (screenHeight - actual y value); so + i and - r.y are inverse in this case!!
		if (currScrPos.y + offset.y > scrnHeight) { r.y = scrnHeight - r.height; }
		else if  (currScrPos.y + offset.y < 0) { r.y = 0f; }
		else { r.y = currScrPos.y + offset.y; }
		
		// The top clamp compares only y plus the offset with the screen height, while the bottom
		// clamp stops y below 0.
		return r;
	}

	//called from GameObject view control!
	public bool spawnBuilding (int currentBuildingTemplateSelected, int tileSelected, int newOwner) {
		bool solutionOk = true;
		
		// An empty tile uses the chosen template, while an occupied tile reuses its building's
		// template, so the call upgrades it.
		if (bTiles[tileSelected].baseB == null) { bT = availabileBTemplates[currentBuildingTemplateSelected]; }
		else { bT = bTiles[tileSelected].baseB.bTemplate; }
		
		int resourceMissing = 0;
		//verify player can spawn it
		for (int i = 0; i < this.bResources.Length; i++) {
			// Every resource is checked with lAi's cost multiplier; resourceMissing keeps the last
			// short resource, which is the one the log names.
			if (!bT.checkFunds(bResources[i], lAi.bBuildCostMul)) { 
				resourceMissing = i;
				if (bodyOwner == 1) { resWarnTime[i] = 3f; }
				solutionOk = false;
			}
		}
		// Costs are paid only when addBuilding succeeds; the returned value reflects the funds
		// check alone.
		if (solutionOk) {
			//add new building
			if (bTiles[tileSelected].addBuilding(currentBuildingTemplateSelected, bodyOwner)) {
				for (int i = 0; i < bT.cost.Length; i++) {
					bResources[ bT.cost[i].resIndex].resValue -= lAi.bBuildCostMul* bT.cost[i].resValue;
				}
				if (bodyOwner == 1) {
					// The log shows the building's level plus one after it was added.
					lLog.addToLog ("Building: " + bT.buildingName + " lvl [" + ((bTiles[tileSelected].baseB.level )+ 1).ToString() + "] " ,bTiles[tileSelected].baseB.bTemplate.getBuildingsIcon(), false);
				}
			} else { Debug.Log (tileSelected.ToString () + " tile placing building problem! ");}
		} else {
			if (bodyOwner == 1) { lLog.addToLog ("Not enough resources!", bResources[resourceMissing].iconTex, true); }
		}
		// Returns false when any resource is short; nothing is paid in that case.
		return solutionOk;
	}

	//called from GameObject view control!
	public bool spawnShip(int tileSelected, int templateInd) {
		// Needs a building on tileSelected, because its checkShipFunds, templates and
		// selectionCostMul are read directly.
		bool solutionOk = true;
		
		int resourceMissing = 0;
		//verify player can spawn it
		for (int i = 0; i < this.bResources.Length; i++) {
			if (!bTiles[tileSelected].baseB.checkShipFunds(bResources[i], templateInd)) {
				resourceMissing = i;
				if (bodyOwner == 1) { resWarnTime[resourceMissing] = 3f; }
				solutionOk = false;
			}
		}
		
		if (solutionOk) {
			//pay ship
			for (int i = 0; i < bTiles[tileSelected].baseB.sTemplates[templateInd].cost.Length; i++) {
				// Each cost entry is multiplied by the building's selectionCostMul, e.g. a cost of
				// 50 at 3x takes 150.
				bResources[ bTiles[tileSelected].baseB.sTemplates[templateInd].cost[i].resIndex].resValue -= bTiles[tileSelected].baseB.selectionCostMul * bTiles[tileSelected].baseB.sTemplates[templateInd].cost[i].resValue;
			}
			
			//create delayed ship spawn -- all base ships are 0 lvl
			//fordock shows the closest indicator
			bool producedShip = bTiles[tileSelected].baseB.produceShip( templateInd);
			if (bodyOwner == 1) {
				if (producedShip) {
					if (bTiles[tileSelected].baseB.selectionCostMul > 1) {
						lLog.addToLog ("Building: " + bTiles[tileSelected].baseB.sTemplates[templateInd].sName + " | " + bTiles[tileSelected].baseB.selectionCostMul.ToString() +"x", bTiles[tileSelected].baseB.sTemplates[templateInd].iconTex, false);
					} else {
						lLog.addToLog ("Building: " + bTiles[tileSelected].baseB.sTemplates[templateInd].sName, bTiles[tileSelected].baseB.sTemplates[templateInd].iconTex, false);
					}
				}
			}
		} else { 
			if (bodyOwner == 1) { lLog.addToLog ("Not enough resources!", bResources[resourceMissing].iconTex, true); }//enough
		}
		return solutionOk;
	}

	public float getResourcesScoreValue () {
		float score = 0f;
		// Score is the square root of 1% of the total stock: 40,000 in total gives sqrt(400) = 20.
		for (int i = 0; i < bResources.Length; i++) { score += 0.01f * bResources[i].resValue; }
		return Mathf.Sqrt (score);
	}



	/// <summary>
	/// Opens the close-up view, or tears down instead when the body is marked for destruction.
	/// </summary>
	void enableBodyView () {
		if (markedForDestruction) { disableBodyView(); }
		else {
			bc.cFade.SetScreenOverlayColor (Color.black);
			bc.cFade.StartFade (bc.transparentFade, 0.4f);

			// isFullScrn being true also makes OnGUI draw the resource slots, and Update follow
			// the body with the main light.
			isFullScrn = true; //disables all other bodies
			if (mr) { mr.enabled = false; }
			// The other bodies and the main camera are switched off, so only the close-up scene
			// renders.
			lAi.setAllPlanetsVisible(false);
			cam.enabled = false;

			if (mainLight) { mainLight.intensity = 1f; }
			for (int i = 0; i < bodyViewMR.Length; i++) { bodyViewMR[i].enabled = true; }
			// Needs the "root" and "cam_lookat" anchors that setupTiles found in the view prefab.
			viewCam.transform.position = bodyViewCamPos.position;
			viewCam.transform.LookAt (bodyViewCamLookAt);
			// The view camera is parented to the view root, so it follows the moving body.
			viewCam.transform.parent = bodyViewGO.transform;
			viewCam.enabled = true; //CAMERA SWITCH -- possible crash on moving vertices??
			
			showAllTilesAndBuildings();
		}
	}

	/// <summary>
	/// Shows pads for unfrozen tiles on owned bodies (the player's or the enemy's), and shows the
	/// buildings on every unfrozen tile.
	/// </summary>
	void showAllTilesAndBuildings () {
		// Neutral bodies show no pads; enemy bodies tint theirs as invalid.
		if (bodyOwner != 0) {
			for (int i = 0; i < bTiles.Length; i++) {
				if (!bTiles[i].isFrozen) {
					if (bodyOwner == -1) { bTiles[i].setInvalidColor(); }
					// The info rect is resized to twice the slot width on both sides.
					bTiles[i].setupInfoRect (viewCam, 2f * slotResRect.width, 2f * slotResRect.width); //depends on the actual button size
					bTiles[i].baseGO.renderer.enabled = true;
				}
			}
		}
		
		if (bTiles != null) {
			for (int i = 0; i < bTiles.Length; i++) {
				if (!bTiles[i].isFrozen && bTiles[i].baseB) { bTiles[i].baseB.showAll(); }
			}
		}
	}
	/// <summary>
	/// Undoes enableBodyView when it is open, then destroys the body if it is marked, or else makes
	/// it the main camera target.
	/// </summary>
	public void disableBodyView () {
		if (isFullScrn) {
			bc.cFade.SetScreenOverlayColor (Color.black);
			bc.cFade.StartFade (bc.transparentFade, 0.4f);

			this.deselectAllTiles();
			// Hides the view renderers and pads so they do not show through the main camera.
			for (int i = 0; i < bodyViewMR.Length; i++) { bodyViewMR[i].enabled = false; }
			for (int i = 0; i < bTiles.Length; i++) { bTiles[i].baseGO.renderer.enabled = false; }

			// Buildings are told to hide only while production is allowed; setFakeDestroyed turns
			// that off before calling here.
			if (isResourceProductionAllowed && bTiles != null) {
				for (int i = 0; i < bTiles.Length; i++) {
					if (bTiles[i].baseB) { bTiles[i].baseB.hideAll(); }
				}
			}

			// The view camera is detached first so it does not follow the body or get destroyed
			// with it.
			viewCam.transform.parent = null;
			viewCam.enabled = false;
			cam.enabled = true;

			if (mr) { mr.enabled = true; }
			// Moves the main light back to the origin at intensity 3, its setting for the main
			// camera.
			if (mainLight) {
				mainLightTR.position = Vector3.zero;
				mainLight.intensity = 3f;
			}
			lAi.setAllPlanetsVisible(true); //enable other bodies
			
			bc.cameraStatus = 2; //updates camera to MOVING + ROTATING after planetView is disabled!
			
			isFullScrn = false;
		}
		// Destruction is deferred to here so the cameras and visibility are restored first.
		if (markedForDestruction) { Destroy (this.gameObject); }
		else { bc.camTarget = this.gameObject; }
	}
	
	/// <summary>
	/// Switches the owner, wipes all buildings, recolors the halo, redraws the orbit and plays the
	/// level-up effect.
	/// </summary>
	void changeBodyOwner (int newOwner) {
		bodyOwner = newOwner;
		for(int i = 0; i < bTiles.Length; i++) {
			bTiles[i].delBuilding(); //remove building in case planet wasnt under same control before get control attempt
		}
		setHaloColor(false); //no ammend to orbit needed - orbit visual same for both sides

		if (isStatic) {
			// Orbit points depend only on position, so redrawing keeps the circle current for the
			// body's present distance.
			setOrbitLinePoints();
		}

		setPlanetLupFx();
	}

	// Update is called once per frame
	void Update () {
		if (starSource && starSourceLF) {
			// Brightness pulses between 0.65 and 1.35, with a period of pi seconds of real time.
			starSourceLF.brightness = 1f + 0.35f * Mathf.Sin (2f * Time.realtimeSinceStartup);
		}

		if (isStatic && lineRenderer) {
			// The orbit line shows only while the main camera is on.
			lineRenderer.enabled = cam.enabled;  //disable line if not in view of main cammera only!
		}

		if (chTransform) {
			// Spins the mesh child 8 degrees per second around its own z axis, independent of
			// frame rate.
			rotationVector.z = 8f * Time.deltaTime;
			chTransform.Rotate (rotationVector);
		}

		// In the close-up view the main light follows the body plus the offset from setupTiles.
		if (isFullScrn) { //screen space processing
			if (mainLightTR) { mainLightTR.position = this.gameObject.transform.position + bodyLightPos; }

			// A body marked while open restores the main camera, the light and the other bodies
			// here, then destroys itself.
			if (markedForDestruction) {
				bc.cFade.SetScreenOverlayColor (bc.transparentFade);

				this.deselectAllTiles();
				viewCam.transform.parent = null;
				viewCam.enabled = false;
				cam.enabled = true;
				
				if (mainLight) {
					mainLightTR.position = Vector3.zero;
					mainLight.intensity = 3f;
				}
				lAi.setAllPlanetsVisible(true); //enable other bodies
				
				bc.cameraStatus = 2; //updates camera to MOVING + ROTATING after planetView is disabled!
				Destroy (this.gameObject);
			}
		} else { //object space processing
			//defense line - has to rotate around own z axis!! in static model only!
			if (defenseLineGO && bodyType != 1) {
				// The ring turns slowly around the world z axis through the body.
				defenseLineGO.transform.RotateAround (Vector3.forward, 0.03f * Time.deltaTime);
			}

			//// body gc deletion
			if (markedForDestruction && bodyViewDelayTimer <= 0) { Destroy (this.gameObject); }  //not in view mode - if is in view mode, let the function control ont!!
		}

		// Hostile bodies (type 1) skip production, deployment and merging.
		if (bodyType != 1) {
			if (isResourceProductionAllowed) {
				//update resource slots - produced by BTemplates/Buildings
				resTickTime += Time.deltaTime;
				// Two clocks run here: production fires every 0.5 s, and the averaging window
				// closes every 4 s.
				resProdAveragingTickTime += Time.deltaTime;
				// Each production pass resets the clock to 0 rather than carrying the overshoot.
				if (resTickTime > 0.5f) { //every 0.5s
					resTickTime = 0f;
					for (int bTileIt = 0; bTileIt < bTiles.Length; bTileIt++) {
						// Output comes only from unfrozen tiles whose building has status 2 and a
						// product list.
						if (!bTiles[bTileIt].isFrozen && bTiles[bTileIt].baseB != null && bTiles[bTileIt].baseB.status == 2 && 	bTiles[bTileIt].baseB.bTemplate.product != null) {
							for (int prodIt = 0; prodIt < bTiles[bTileIt].baseB.bTemplate.product.Length; prodIt++) {
								// An output entry pays only once its per-product tick time is
								// below 0; paying resets that time to its productTick.
								if (bTiles[bTileIt].baseB.bTemplate.productTickTime[prodIt] < 0) {
									int resIndex = bTiles[bTileIt].baseB.bTemplate.product[prodIt].resIndex;
									// The planet bonus is added per tick, e.g. a product of 5 on a
									// Gas_Giant for resource 1 yields 5 + 10 = 15.
									float value = bTiles[bTileIt].baseB.bTemplate.product[prodIt].resValue + bResPlanetBonus[resIndex];
									
									// Output that would reach the cap is skipped, and its tick
									// time is not reset, so it is retried on the next pass.
									if (bResources[resIndex].resValue + value < maxResourceLimit) {
										bResources[resIndex].resValue += value;
										resProdTime[resIndex] = 2f;
										bTiles[bTileIt].baseB.bTemplate.productTickTime[prodIt] = bTiles[bTileIt].baseB.bTemplate.productTick[prodIt];
										avgProduction[resIndex] += value;
									}
								}
							}
						}
					}
				}

				// Closes the four-second window and folds the sum into maxAvgProduction, which
				// OnGUI shows beside the stock.
				if (resProdAveragingTickTime > 4f) {
					resProdAveragingTickTime = 0f;

					for (int i = 0; i < maxAvgProduction.Length; i++) {	
						maxAvgProduction[i] = 0.5f*(maxAvgProduction[i] + avgProduction[i]);
						avgProduction[i] = 0f;
					}
				}
			}
			//update module_carrier deploy tick & till false
			if (currDeployTime > 0) {
				// A deployment without an owner id is cancelled at once.
				if (currDeployShipId == 0) { currDeployTime = -1f; } //does not deploy without ship id
				else {
					// The countdown speed is the multiplier times real frame time; e.g. a
					// multiplier of 2 finishes 17.9 s in about 9 s.
					currDeployTime -= currDeployTimeMul * Time.deltaTime; //make deplyment faster on upgrade
					if (currDeployTime <= 0) {
						// On completion the timer, the multiplier and the ship id are cleared,
						// while currDeployShipId is kept until the outcome is applied.
						currDeployTime = -1f; currDeployTimeMul = 1f; currDeployShipInstanceID = -1;

						// A deployment by another side first takes over the body and wipes its
						// buildings.
						if (bodyOwner != currDeployShipId) {
							changeBodyOwner (currDeployShipId);
						}

						// The atmosphere already matching means a carrier deployment: one carrier
						// of that owner is unloaded, undocked and destroyed, then a tile opens.
						if (atmosphereReady == currDeployShipId) {
							{//free memory on done
								shipInfo si;
								for (int i = 0; i < bodyDockedShips.Length; i++) {
									if (bodyDockedShips[i] != null && bodyDockedShips[i].shipType == ship.module_carrier && bodyDockedShips[i].shipOwner == currDeployShipId) {
										si = bodyDockedShips[i];
										// Cargo is taken before undockShip and Destroy so it is
										// not lost with the ship.
										getResourcesFromShip(si);
										undockShip (si);

										Destroy (si.gameObject);
										break;
									}
								}
							}
							//new tile found
							if (discoverNewTile()) {
								// The level-up effect and log play only when a tile was actually
								// found.
								setPlanetLupFx();

								if (bodyOwner == 1) {
									lLog.addToLog ("New tile completed", bc.generalPowerUpTex, true);
								} else {
									// The enemy log reads its icon from lAi.spawnQ at qIndex, so
									// qIndex must be valid for enemy-owned bodies.
									lLog.addToLog ("Enemy completed new tile!", lAi.spawnQ[qIndex].enemyTex, true);
								}
							} else if (bodyOwner == 1) {
								// The player is told when every tile was already open.
								lLog.addToLog ("Not enought place on " + this.name); //popup explanation
							}

						} else {
							// Otherwise it was terraforming: the first docked bio lab or enemy
							// combat ship of that owner is consumed, and the atmosphere switches
							// to that owner.
							for (int i = 0; i < bodyDockedShips.Length; i++) {
								if (bodyDockedShips[i] != null) { 
									if (bodyDockedShips[i].shipType == ship.remote_bio_lab  ||
									    bodyDockedShips[i].shipType == ship.enemy_bomber ||
									    bodyDockedShips[i].shipType == ship.enemy_warfighter ||
									    bodyDockedShips[i].shipType == ship.squadron_enemy_bomber ||
									    bodyDockedShips[i].shipType == ship.squadron_enemy_warfighter
									    ) {
										// E.g. a player bio lab on a neutral planet: the owner
										// goes from 0 to 1, the atmosphere from 0 to 1, and the
										// lab is destroyed.
										if (bodyDockedShips[i].shipOwner == currDeployShipId) {
											shipInfo si = bodyDockedShips[i];
											Destroy (si.gameObject);
											bodyDockedShips[i] = null;

											// Consuming the ship is what sets the atmosphere; if
											// no matching ship is docked, the atmosphere stays as
											// it was.
											atmosphereReady = currDeployShipId;
											setPlanetLupFx();
											break;
										}
									} 
								}
							}

							// The player is told even when no matching ship was found.
							if (currDeployShipId == 1) { lLog.addToLog ("Atmosphere formation done", bc.generalPowerUpTex, true); }
						}

						//// recontrol building color to valid/invalid
						if (bodyOwner != -1 ) { //valid
							// Tiles are tinted valid for the player and neutral owners, and
							// invalid for the other side.
							for (int i = 0; i < bTiles.Length; i++) { bTiles[i].setValidColor (); }
						} else { //invalid
							for (int i = 0; i < bTiles.Length; i++) { bTiles[i].setInvalidColor(); }
						}

						// Cleared last because the branches above compare against it.
						currDeployShipId = 0; 
						setHaloColor(false);
						// Halo and ring are refreshed for the new owner and the new buildings
						// state.
						setDefenseLinePoints();
					}
				}
			} else {
				//merge same lvl ships orbiting into better ships OR deploy the module/mechanoid on planet
				checkDeploymentTick += Time.deltaTime;
				// This check runs only while no deployment is in progress, every
				// checkDeploymentTickAfter seconds.
				if (checkDeploymentTick > checkDeploymentTickAfter) {
					checkDeploymentTick = 0f;

					// One ship level is checked per pass, cycling through levels 1 to 7.
					currentlyCheckingMergeLevel++;
					if (currentlyCheckingMergeLevel > 7) { currentlyCheckingMergeLevel = 1; }

					// Counts are cleared so ships from the previous level do not carry over.
					for (int i = 0; i < sameOrbitingTypeCnt.Length; i++) { sameOrbitingTypeCnt[i] = 0; }
					// A carrier with free tiles on its own side's atmosphere, or a bio lab on a
					// body with no buildings and a foreign atmosphere, starts a deployment; other
					// player ships at the checked level are counted for merging.
					for (int i = 0; i < bodyDockedShips.Length; i++) {
						if (bodyDockedShips[i])	{
							//deploy or scan
							if (bodyDockedShips[i].shipType == ship.module_carrier && tilesReady < maxTilesAllowed && atmosphereReady == bodyDockedShips[i].shipOwner
								||
							    bodyDockedShips[i].shipType == ship.remote_bio_lab && hasNoBuildings() && atmosphereReady != bodyDockedShips[i].shipOwner) {
								//deploy first
								currDeployTime = deployTime;
								// Several qualifying ships overwrite these fields in slot order,
								// so the last one found is the one that deploys.
								currDeployShipId = bodyDockedShips[i].shipOwner;
								// undockShip compares this id, so the deploying ship leaving
								// cancels the countdown.
								currDeployShipInstanceID = bodyDockedShips[i].GetInstanceID();
							} else if (bodyDockedShips[i].shipOwner == 1 && currentlyCheckingMergeLevel == bodyDockedShips[i].level) {
								//merge second
								sameOrbitingTypeCnt[(int) bodyDockedShips[i].shipType] ++;
							}
						}
					}


					// Any type with five or more matching ships merges once per pass; each merge
					// consumes five.
					for (int i = 0; i < sameOrbitingTypeCnt.Length; i++) {
						// performShipMerge makes squadrons only for light rocket, heavy rocket and
						// laser ships; other types reach it and produce nothing.
						if (sameOrbitingTypeCnt[i] >= numShipsToMerge) {
							performShipMerge (i, currentlyCheckingMergeLevel);
						} 
						// Counts are cleared again so the next pass starts from zero.
						sameOrbitingTypeCnt[i] = 0;
					}
				}
			}  //end deploy planet/ merge
		}

		// While the view timer runs, a non-zero levelStatus closes the view at once; otherwise the
		// view toggles when the timer expires.
		if (bodyViewDelayTimer > 0f) {
			bodyViewDelayTimer -= Time.deltaTime;
			
			if (lAi.levelStatus != 0) { 
				disableBodyView(); 
			}
			else if (bodyViewDelayTimer < 0f) {
				// The toggle direction depends on isFullScrn: an open view is closed, and a closed
				// one is opened.
				if (isFullScrn) { disableBodyView (); }
				else { enableBodyView (); }
			}
		}

		// Warning and production timers run down only on the player's body, which is the only one
		// that sets them.
		if (bodyOwner == 1) {
			// Both arrays are indexed together, so they share the resource count.
			for (int i = 0; i < resWarnTime.Length; i++) { 
				if (resWarnTime[i] > 0f) { resWarnTime[i] -= Time.deltaTime; } 
				if (resProdTime[i] > 0f) { resProdTime[i] -= Time.deltaTime; } 
			}
		}
	}


	/// <summary>
	/// Plays the level-up burst only while the main camera is on, placed 12% of the way from the
	/// body toward the camera so it shows in front of it.
	/// </summary>
	void setPlanetLupFx () {
		if (fxLevelUp && cam.enabled) {
			Vector3 spawnPos = gameObject.transform.position + 
				0.12f * (cam.transform.position - this.gameObject.transform.position);
			GameObject fxLevelUpGO = (GameObject) Instantiate (fxLevelUp, spawnPos, gameObject.transform.rotation);
			ParticleSystem ps = fxLevelUpGO.GetComponent<ParticleSystem>();
		
			if (ps) {
				// Enemy-owned bodies tint the burst red.
				ps.startSize = 3f;
				if (bodyOwner == -1) {
					ps.startColor = Color.red;
				}
			}
		}
	}


	//function checks the state of the orbit planet / also scheduldes deployDisable - only for planets
	void performShipMerge (int iType, int mergeLevel) {
		// Destroys up to five docked ships of the given type and level, then spawns one squadron
		// ship for the last destroyed ship's owner.
		int numOfShipsLeft = numShipsToMerge;

		// Starts as the player and is overwritten by each destroyed ship's owner.
		int matchOwner = 1; //has to be the same owner so they stay together -> so id is substained correctly

		shipTemplate st = null;
		// Only these three types map to squadron templates; any other type leaves st null and
		// nothing happens.
		if (iType == (int)ship.light_rocket_ship) { st = new shipTemplate((int)ship.squadron_light_rocket_ship, false); }
		else if (iType == (int)ship.heavy_rocket_ship) { st = new shipTemplate((int)ship.squadron_heavy_rocket_ship, false); }
		else if (iType == (int)ship.laser_ship) { st = new shipTemplate((int)ship.squadron_laser_ship, false); }

		if (st != null) {
			for (int i = 0; i < bodyDockedShips.Length; i++) { 
				// Matching ships are taken in slot order; owner is not checked here, since only
				// player ships were counted in Update.
				if (bodyDockedShips[i] != null && (int) bodyDockedShips[i].shipType == iType && bodyDockedShips[i].level == mergeLevel) {
					if (numOfShipsLeft > 0) {
						if (fxDissapear  && cam.enabled ) {
							Vector3 posFx = bodyDockedShips[i].gameObject.transform.position;
							Instantiate (fxDissapear, posFx, gameObject.transform.rotation);
						}
						// The last ship destroyed decides the squadron's owner.
						matchOwner = bodyDockedShips[i].shipOwner;
						Destroy (bodyDockedShips[i].gameObject);
					} else { break; }
					// The counter drops only for ships that were destroyed; reaching 0 makes the
					// next match break the loop.
					numOfShipsLeft --;
				}
			}

			if (bc.guiSounds) { bc.guiSounds.PlayOneShot (bc.buildReady); }
			lLog.addToLog ("Created squadron lvl [" + mergeLevel.ToString("#0") + "]", st.iconTex, true);
			// The squadron spawns half a body scale off the body's center.
			lAi.spawnShip (matchOwner, st, this.gameObject, this.gameObject.transform.position + 0.5f * this.gameObject.transform.localScale, 1);
		}
	}

	//// render on GUI
	void OnGUI () {
		// The skin comes from the "AI" object's bodyControl, so box styles such as "box_horiz"
		// must exist in it.
		GUI.skin = mySkin;

		// Two modes: with the main camera on, deploy and HP bars over the body; with it off, the
		// close-up resource slots.
		if (cam.enabled) {
			// The body mesh is switched back on here whenever the main camera is active.
			if (mr && !mr.enabled) { mr.enabled = true; }

			//Display DEPLOY status
			if (!isFullScrn && lAi.levelStatus == 0) {
				// Bars show only outside the close-up view while levelStatus is 0.
				if (currDeployTime > 0f) {
					// Progress runs from 0 to 1, e.g. 5 s left of 20 gives 0.75; the label says
					// "Done." from 0.96 on.
					float val = 1f - currDeployTime / deployTime;
					Rect r = getInfoRect (false);
					r.width = 0.25f * fullScrnRect.height;
					r.height = 0.12f * fullScrnRect.height;
					// The deploy box sits above the body's screen point, centered horizontally.
					r.y -= 1.25f * r.height;
					r.x -= 0.5f * r.width;
					if (val < 0.96f) { GUI.Label (r, "Deploying."); }
					else { GUI.Label (r, "Done."); }

					Rect r_cp = r;
					r_cp.width = 0.8f * r.width;
					r_cp.x += 0.1f * r.width;
					r_cp.height = 0.025f*fullScrnRect.height;
					// The bar sits 2.5 bar heights below the box top, inset by 10% on each side.
					r_cp.y = r.y + 2.5f * r_cp.height;

					GUI.DrawTexture ( r_cp, hpBckgTex);
					// The fill is the background width scaled by progress, drawn over the
					// background.
					r_cp.width = val * r_cp.width;
					GUI.DrawTexture (r_cp, progFillTex);
				}
				float hp = haloSI.getHp();
				// The halo HP bar shows only for partial damage, strictly between 0 and 0.999.
				if (hp < 0.999f && hp > 0f) { //hp < 0.01 is broken on shaders/sprites
					Rect r = getInfoRect (false);
					r.width = 0.18f * fullScrnRect.height;
					r.height = 0.025f*fullScrnRect.height;
					r.x -= 0.5f * r.width;
					r.y -= r.height;

					GUI.DrawTexture ( r, hpBckgTex);
					r.width = hp * r.width;
					GUI.DrawTexture (r, progFillTex);
				}
				//DRAW LIGHT HP/SHIELD BARS FOR ENEMY PLANETS
				if (bodyType == 1) { //1 is "enemy planet with guns", draw enemy spawner help; 2 asteroids dont have guns
					// Hostile bodies draw their own statInfo's HP, and its shield while it is
					// above 0.01, but only when attacked and alive.
					statInfo stInfo = gameObject.GetComponent<statInfo>();
					if (stInfo && !stInfo.isDead && stInfo.underAttack) {
						float hp_e = stInfo.getHp();
						float shield_e = stInfo.getShield();
						
						// Placement comes from lAi for the body's world position rather than from
						// getInfoRect.
						Rect r = lAi.getEnemySpawnPointRect (gameObject.transform.position);
						bc.drawProgressBar (r, hp_e, bc.enemyHpFillTex, bc.hpBckgTex);
						// The shield bar stacks 1.2 bar heights above the HP bar.
						if (shield_e > 0.01f) { //add delay to allow shield to go to 0 only then display HP
							r.y -= 1.2f * r.height;
							bc.drawProgressBar (r, shield_e, bc.shieldFillTex, bc.hpBckgTex);
						}
					}
				}
			}


		} else {
			// The main camera being off means the close-up view or another body's view is active,
			// so this mesh is hidden.
			if (mr && mr.enabled) { mr.enabled = false; }
			// Slots are drawn only for this body's own close-up view, and not when it belongs to
			// the other faction.
			if (isFullScrn && bodyOwner != -1) {
				//// transerResourcesAvailabile - slot resource presentation
				for (int i = 0; i < bResources.Length; i++) {
					// Same layout as getResRect: one slot per resource, 1.05 slot widths apart.
					Rect r = slotResRect;
					r.x += 1.05f * slotResRect.width * i;

					string strOut = getResContent (i);
					bool hasBlendIcon = false;
					// The production marker and the average appear only after resProdTime has
					// passed below zero, which Update reaches after a production or unload.
					if (resProdTime[i] < 0f) { 
						GUI.DrawTexture (r, resProduceTex); 
						// The average is shown after the stock, e.g. "1.5k | 20".
						if (maxAvgProduction[i] > 0) { 
							strOut = strOut + " | " + getParsedValue (maxAvgProduction[i]);
							hasBlendIcon = true; 
						}
					}

					// The box style steps with magnitude: under 1000, under a million, under a
					// billion, and above.
					if (bResources[i].resValue < 1000f) { GUI.Box (r, strOut, (GUIStyle) "box_horiz"); }
					else if (bResources[i].resValue < 1000000f) { GUI.Box (r, strOut, (GUIStyle) "box_horiz_1k"); }
					else if (bResources[i].resValue < 1000000000f) { GUI.Box (r, strOut, (GUIStyle) "box_horiz_1m"); }
					else { GUI.Box (r, strOut, (GUIStyle) "box_horiz_1g"); }

					// The blend overlay is drawn over the box whenever the average was appended.
					if (hasBlendIcon) { GUI.DrawTexture (r, resBlendTex); }

					//// transerResourcesAvailabile - resource category icon
					Rect sr = r; sr.width = resIconRect.width; sr.height = resIconRect.width; 
					sr.y -= 0.125f * sr.width; 
					sr.x += slotResRect.width - 1.05f * sr.width;
					// getResIcon reads the iconTex of the resource entry; the warning overlay
					// drawn after it uses the slot from getResRect while resWarnTime is positive.
					GUI.DrawTexture(sr, getResIcon(i));

					//// resource warning - signal that player is missing funds
					if (resWarnTime[i] > 0f) { GUI.DrawTexture (getResRect (i), resWarnTex); }
				}
			}
		}
	}
}
