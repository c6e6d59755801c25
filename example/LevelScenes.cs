using System;
using UnityEngine;

namespace PlanetsDefense
{
	// The level scenes "level01".."level25" and the prefabs and assets their scripts load (the host's part:
	// engine scenes are not files here, each is built in code with the objects and serialized fields it holds).
	//
	// The system lies in the plane z = 0 around the main star at the origin. The main camera stands on the +z
	// side looking down -z (bodyControl follows its target with x mirrored and sends free-space ships to
	// ScreenToWorldPoint(x, y, camera z), i.e. to the plane z = 0). All bodies orbit at the same angular speed,
	// so the system turns as a whole and stays as laid out here, seen from the camera that follows Earth.
	public static class LevelScenes
	{
		public const int LevelCount = 25;

		// Distance of the main camera from the plane of the system.
		public const float CameraDistance = 32f;

		// A planet view: the camera stands at "root" above the tiles and looks at "cam_lookat". The view is small
		// (the views of all bodies lie in the plane of the system), so no other body's tiles come into sight.
		public const float ViewCameraHeight = 0.9f;
		public const float ViewCameraFov = 60f;

		// The tiles of every planet view ("01_b1".."01_b8"): two rows of four, in the view's plane, offsets
		// from the planet. Seen from the view camera they lie between the resource boxes at the top and the
		// building buttons at the bottom, 172 and 148 pixels apart (GUI x 221 .. 739, y 197 and 345).
		public static readonly Vector2[] TileOffsets = {
			new Vector2(0.42f, 0.2f), new Vector2(0.14f, 0.2f), new Vector2(-0.14f, 0.2f), new Vector2(-0.42f, 0.2f),
			new Vector2(0.42f, -0.04f), new Vector2(0.14f, -0.04f), new Vector2(-0.14f, -0.04f), new Vector2(-0.42f, -0.04f)
		};

		// Tiles of the player's planet open from the start (the others come with module carriers).
		public const int EarthOpenTiles = 4;
		public const int EnemyPlanetOpenTiles = 3;

		// What the levels unlock, in order: a level discovers the first ones of each list (more with every
		// level, all of them by level 10), so whichever way the galaxy map is crossed, everything is reachable.
		// Ships: every ship the research screen shows (ship0..ship8) and the destroyer; squadrons come from merges.
		static readonly building[] BuildingUnlocks = {
			building.steel_factory, building.ship_dock, building.hydro_plant, building.missle_turret,
			building.uranium_plant, building.laser_turret, building.shield_generator, building.outpost,
			building.neutron_bomb, building.antimatter_gun, building.nano_drones
		};
		static readonly int[] BuildingsByLevel = { 0, 2, 4, 5, 6, 7, 8, 9, 10, 11, 11 };

		static readonly ship[] ShipUnlocks = {
			ship.light_rocket_ship, ship.scavenger, ship.transporter, ship.heavy_rocket_ship, ship.laser_ship,
			ship.remote_bio_lab, ship.module_carrier, ship.nuclear_bomb, ship.destroyer, ship.enemy_warfighter
		};
		static readonly int[] ShipsByLevel = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

		public static string SceneName(int level)
		{
			return "level" + level.ToString("00");
		}

		// levelAi.levelDifficulty of a level: grows with the level number, 3 .. 65, the value the galaxy map
		// (MenuScene, mapNeighborhood.levelDifficulty) shows as difficulty / 65 for the same chunk.
		public static int Difficulty(int level)
		{
			int n = Math.Max(1, Math.Min(LevelCount, level));
			return (int)Math.Round(n * 2.6);
		}

		public static building[] DiscoverBuildings(int level)
		{
			int k = BuildingsByLevel[Math.Max(1, Math.Min(10, level))];
			building[] b = new building[k];
			Array.Copy(BuildingUnlocks, b, k);
			return b;
		}

		public static ship[] DiscoverShips(int level)
		{
			int k = ShipsByLevel[Math.Max(1, Math.Min(10, level))];
			ship[] s = new ship[k];
			Array.Copy(ShipUnlocks, s, k);
			return s;
		}

		public static void Register()
		{
			for (int n = 1; n <= LevelCount; n++)
			{
				int level = n;
				Host.RegisterScene(SceneName(level), () => Build(level));
			}
			RegisterResources();
		}

		// ---------------------------------------------------------------------------------------------------
		// The scene of one level

		struct Body
		{
			public string name;
			public float radius, angle, scale;
			public Body(string name, float radius, float angle, float scale)
			{
				this.name = name; this.radius = radius; this.angle = angle; this.scale = scale;
			}
		}

		// bodyInfo picks the planet type from size and distance: < 0.6 iron core inside r 5 else frozen core;
		// 0.6..1 terrestial; 1..2 liquid-water inside r 7 else gas giant; > 2 brown dwarf.
		// Laid out so that, seen from the camera on Earth, every body is on the screen and bodies are at least
		// ~70 pixels apart (the tap range of a body).
		static readonly Body EarthBody = new Body("Earth", 4.0f, 30f, 1.2f);

		static readonly Body[] NeutralPlanets = {
			new Body("Mercury", 2.4f, 150f, 0.5f),
			new Body("Mars", 6.0f, 250f, 0.8f),
			new Body("Jupiter", 8.5f, 100f, 1.6f),
			new Body("Neptune", 6.6f, 320f, 1.3f),
			new Body("Pluto", 11.0f, 185f, 0.45f),
			new Body("Saturn", 11.5f, 140f, 1.8f),
			new Body("Titan", 13.0f, 345f, 2.3f)
		};

		static readonly Body[] EnemyPlanets = {
			new Body("Vulcan", 7.5f, 60f, 1.0f),
			new Body("Nemesis", 11.5f, 165f, 0.9f)
		};

		static readonly Body[] EnemyBases = {
			new Body("Enemy base 1", 9.5f, 20f, 0.8f),
			new Body("Enemy base 2", 11.0f, 215f, 0.8f),
			new Body("Enemy base 3", 10.5f, 330f, 0.8f),
			new Body("Enemy base 4", 10.0f, 125f, 0.8f)
		};

		static readonly Body[] Asteroids = {
			new Body("Asteroid 1", 5.2f, 80f, 0.3f),
			new Body("Asteroid 2", 5.2f, 200f, 0.3f),
			new Body("Asteroid 3", 6.5f, 2f, 0.25f),
			new Body("Asteroid 4", 8.0f, 170f, 0.3f),
			new Body("Asteroid 5", 12.0f, 45f, 0.25f),
			new Body("Asteroid 6", 3.2f, 270f, 0.2f)
		};

		public static int NeutralPlanetCount(int level) { return Math.Min(NeutralPlanets.Length, 2 + (level - 1) / 5); }
		public static int EnemyPlanetCount(int level) { return level < 12 ? 1 : 2; }
		public static int EnemyBaseCount(int level) { return Math.Min(EnemyBases.Length, 1 + (level - 1) / 7); }
		public static int AsteroidCount(int level) { return Math.Min(Asteroids.Length, 2 + (level - 1) / 6); }

		static Vector3 OrbitPosition(Body b)
		{
			float a = b.angle * Mathf.PI / 180f;
			return new Vector3(b.radius * Mathf.Cos(a), b.radius * Mathf.Sin(a), 0f);
		}

		static void Build(int level)
		{
			Vector3 earthPos = OrbitPosition(EarthBody);

			// cameras, light, the star, the background
			GameObject camGO = new GameObject("Main Camera");
			camGO.tag = "MainCamera";
			Camera cam = camGO.AddComponent<Camera>();
			cam.fieldOfView = 37.5f;
			camGO.transform.position = new Vector3(earthPos.x, earthPos.y, CameraDistance);
			camGO.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

			// tagged as the main camera too: while a planet view is open it is the enabled one, the camera the
			// player looks through (Camera.mainCamera; the scripts ask for it only when the level starts)
			GameObject viewGO = new GameObject("viewCamera");
			viewGO.tag = "MainCamera";
			Camera viewCam = viewGO.AddComponent<Camera>();
			viewCam.fieldOfView = ViewCameraFov;
			viewCam.enabled = false;

			GameObject lightGO = new GameObject("main_light");
			Light light = lightGO.AddComponent<Light>();
			light.intensity = 3f;

			GameObject star = new GameObject("Sun");
			star.tag = "main_star";
			star.AddComponent<LensFlare>();
			AddMesh(Child(star, "Sun mesh"), "star");
			star.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

			GameObject background = new GameObject("background");
			AddMesh(background, "starfield01");
			background.transform.position = new Vector3(0f, 0f, -40f);
			background.transform.localScale = new Vector3(120f, 120f, 1f);

			// the AI object, before the bodies: every Start of its scripts (bodyControl, levelLog) must come before
			// the bodies' (bodyInfo.Start logs "Reinforcements arrived!" and reads bodyControl's sounds and icons);
			// its levelAi.Awake finds the bodies and the enemy bases' statInfo, all made before any Awake runs
			GameObject ai = new GameObject("AI");
			levelAi lAi = ai.AddComponent<levelAi>();
			lAi.levelId = level;
			lAi.levelDifficulty = Difficulty(level);
			lAi.discoverBuildings = DiscoverBuildings(level);
			lAi.discoverShips = DiscoverShips(level);
			lAi.maxNumEnemies = 10 + 2 * level;
			lAi.maxNumPlayerShips = 50;
			bodyControl bc = ai.AddComponent<bodyControl>();
			bc.mySkin = Skins.Make();
			ai.AddComponent<levelLog>();
			if (level == 1)
			{
				ai.AddComponent<tutorial>();
			}

			// the bodies: Earth first (the player's planet)
			AddPlanet(EarthBody, 1, EarthOpenTiles);
			for (int i = 0; i < NeutralPlanetCount(level); i++)
			{
				AddPlanet(NeutralPlanets[i], 0, 0);
			}
			for (int i = 0; i < EnemyPlanetCount(level); i++)
			{
				AddPlanet(EnemyPlanets[i], -1, EnemyPlanetOpenTiles);
			}
			for (int i = 0; i < AsteroidCount(level); i++)
			{
				AddAsteroid(Asteroids[i], i == 0);
			}
			for (int i = 0; i < EnemyBaseCount(level); i++)
			{
				AddEnemyBase(EnemyBases[i], i % 2 == 0 ? "enemy_sp" : "enemy_rsp");
			}

		}

		static GameObject AddPlanet(Body b, int owner, int openTiles)
		{
			GameObject go = new GameObject(b.name);
			go.tag = "planet";
			go.transform.position = OrbitPosition(b);
			go.transform.localScale = new Vector3(b.scale, b.scale, b.scale);
			AddMesh(Child(go, "mesh"), "planet");

			bodyInfo bi = go.AddComponent<bodyInfo>();
			bi.bodyType = 0;
			bi.bodyOwner = owner;
			bi.discoveredTiles = new bool[TileOffsets.Length];
			for (int i = 0; i < openTiles && i < TileOffsets.Length; i++)
			{
				bi.discoveredTiles[i] = true;
			}

			AddOrbit(go, b);
			return go;
		}

		static GameObject AddAsteroid(Body b, bool energySource)
		{
			GameObject go = new GameObject(b.name);
			go.tag = "debris";
			go.transform.position = OrbitPosition(b);
			go.transform.localScale = new Vector3(b.scale, b.scale, b.scale);
			AddMesh(Child(go, "mesh"), "asteroid");

			bodyInfo bi = go.AddComponent<bodyInfo>();
			bi.bodyType = 2;
			bi.bodyOwner = 0;
			bi.starSource = energySource;

			AddOrbit(go, b);
			return go;
		}

		static GameObject AddEnemyBase(Body b, string material)
		{
			GameObject go = new GameObject(b.name);
			go.tag = "enemy";
			go.transform.position = OrbitPosition(b);
			go.transform.localScale = new Vector3(b.scale, b.scale, b.scale);
			// levelAi reads the base's own renderer: material "enemy_s..." or "enemy_r..." picks its icon
			AddMesh(go, material);

			bodyInfo bi = go.AddComponent<bodyInfo>();
			bi.bodyType = 1;
			bi.bodyOwner = -1;
			// bodyInfo works out the mass of planets and asteroids, a base's comes from its scene (bodyMovement
			// divides the pushes it gets by it); the planets' formula for the base's size
			bi.bodyMass = 50f * Mathf.Pow(0.3f + b.scale, 4);
			go.AddComponent<statInfo>();
			AddOrbit(go, b);
			go.AddComponent<autoUndock>();
			return go;
		}

		static void AddOrbit(GameObject go, Body b)
		{
			bodyMovement bm = go.AddComponent<bodyMovement>();
			bm.isStatic = true;
			// 0 would mean "pick a random start"; the layout wants its own angle
			bm.startingOrbit = Math.Max(1, (int)Math.Round(b.angle) % 360);
		}

		// ---------------------------------------------------------------------------------------------------
		// Prefabs and assets (built lazily by the host in asset mode: not part of any scene)

		static void RegisterResources()
		{
			// planet views 01 (terrestial, liquid-water, asteroid), 02 gas giant, 03 frozen, 04 iron, 05 brown dwarf
			for (int v = 1; v <= 5; v++)
			{
				string name = "0" + v + "_view_pref";
				Host.RegisterResource(name, () => MakePlanetView(name));
			}

			Host.RegisterResource("building_pad", () => Prefab("building_pad", "building_pad"));
			foreach (string b in new string[] { "b_steelfactory_pref", "b_hydroplant", "b_uraniumplant", "b_shipdock_pref",
				"b_shieldgen", "b_outpost", "b_turret_pref", "b_laser_pref", "b_bomb", "b_anti_pref", "b_drones" })
			{
				string name = b;
				Host.RegisterResource(name, () => MakeBuilding(name));
			}

			foreach (string s in new string[] { "sh_lr_pref", "sh_hr_pref", "sh_sc_pref", "sh_ls_pref", "sh_tr_pref",
				"sh_pd_pref", "sh_bl_pref", "sh_mc_pref", "sh_ewf_pref", "sh_eb_pref", "sh_ed_pref",
				"sq_sh_lr_pref", "sq_sh_hr_pref", "sq_sh_ls_pref", "sq_sh_ewf_pref", "sq_sh_eb_pref" })
			{
				string name = s;
				Host.RegisterResource(name, () => MakeShip(name));
				Host.RegisterResource(name + "_outline", () => Prefab(name + "_outline", "sh_outline"));
			}

			// weapons' projectiles
			Host.RegisterResource("proj_rocket_pref", () => {
				GameObject go = Prefab("proj_rocket_pref", "rocket");
				go.AddComponent<AudioSource>();
				go.AddComponent<timeTrailFX>();
				go.AddComponent<projectile>();
				return go;
			});
			Host.RegisterResource("proj_bomb_pref", () => {
				GameObject go = Prefab("proj_bomb_pref", "bomb");
				go.AddComponent<AudioSource>();
				go.AddComponent<bomb>();
				return go;
			});
			Host.RegisterResource("ion_pulse_pref", () => {
				GameObject go = Prefab("ion_pulse_pref", "ion_pulse");
				go.AddComponent<AudioSource>();
				go.AddComponent<ion_pulsar>();
				return go;
			});
			Host.RegisterResource("drone_esp_pref", () => {
				GameObject go = Prefab("drone_esp_pref", "drone");
				go.AddComponent<LensFlare>();
				go.AddComponent<remoteDrone>();
				return go;
			});

			// effects: one-shot ones end by themselves; the close-ups stay on the projectile that carries them
			foreach (string fx in new string[] { "fxExplosionProjectile", "fxBlastPlanet", "fxRangeUp", "fxLevelUp", "fxDissapear" })
			{
				string name = fx;
				Host.RegisterResource(name, () => MakeEffect(name, true));
			}
			foreach (string fx in new string[] { "fxProjectileCloseUp", "fxBombCloseUp" })
			{
				string name = fx;
				Host.RegisterResource(name, () => MakeEffect(name, false));
			}

			Host.RegisterResource("defensePlane", () => Prefab("defensePlane", "defense_plane"));
			Host.RegisterResource("background", () => Prefab("background", "starfield01"));
			Host.RegisterResource("planet_destr_pref", () => {
				GameObject go = new GameObject("planet_destr_pref");
				AddMesh(Child(go, "mesh"), "planet_destroyed");
				go.AddComponent<bodyMovement>();
				return go;
			});

			// the debris a destroyed unit leaves (statInfo): a small asteroid that drifts
			Host.RegisterResource("debris_piece", () => {
				GameObject go = new GameObject("debris_piece");
				go.tag = "debris";
				go.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
				AddMesh(Child(go, "mesh"), "asteroid");
				bodyInfo bi = go.AddComponent<bodyInfo>();
				bi.bodyType = 2;
				bi.bodyOwner = 0;
				bi.isStatic = false;
				go.AddComponent<debrisMovement>();
				return go;
			});

			// assets the scripts load without a type (an untyped load of an unregistered name is null)
			foreach (string m in new string[] { "red_trail", "blue_trail", "green_trail", "yellow_trail", "star" })
			{
				string name = m;
				Host.RegisterResource(name, () => new Material { name = name });
			}
			foreach (string t in new string[] { "icon_en_sp", "icon_en_rsp" })
			{
				string name = t;
				Host.RegisterResource(name, () => new Texture2D(1, 1) { name = name });
			}
		}

		static GameObject MakePlanetView(string name)
		{
			GameObject view = new GameObject(name);
			AddMesh(Child(view, "surface"), "planet_surface");
			for (int i = 0; i < TileOffsets.Length; i++)
			{
				Child(view, "01_b" + (i + 1), new Vector3(TileOffsets[i].x, TileOffsets[i].y, 0f));
			}
			Child(view, "root", new Vector3(0f, 0f, ViewCameraHeight));
			Child(view, "cam_lookat", Vector3.zero);
			Child(view, "lightpos", new Vector3(0.4f, 0.4f, 0.6f));
			return view;
		}

		static GameObject MakeBuilding(string name)
		{
			GameObject go = Prefab(name, name);
			// the weapons play their sounds on the building (the positron gun needs one)
			go.AddComponent<AudioSource>();
			return go;
		}

		static GameObject MakeShip(string name)
		{
			GameObject go = Prefab(name, name);
			go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			go.AddComponent<LensFlare>();   // the ship's indicator (shipInfo.setupShipType colours it)
			go.AddComponent<AudioSource>();
			go.AddComponent<timeTrailFX>();
			return go;
		}

		static GameObject MakeEffect(string name, bool oneShot)
		{
			GameObject go = Prefab(name, name);
			go.AddComponent<ParticleSystem>();
			if (oneShot)
			{
				go.AddComponent<selfDestructTimer>();
			}
			return go;
		}

		// a GameObject with a mesh of its own
		static GameObject Prefab(string name, string material)
		{
			GameObject go = new GameObject(name);
			AddMesh(go, material);
			return go;
		}

		static void AddMesh(GameObject go, string material)
		{
			MeshRenderer mr = go.AddComponent<MeshRenderer>();
			mr.sharedMaterial = new Material { name = material };
			go.AddComponent<MeshFilter>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			return Child(parent, name, Vector3.zero);
		}

		// a child at a local offset from its parent, of the parent's size
		static GameObject Child(GameObject parent, string name, Vector3 offset)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = offset;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			return go;
		}
	}
}
