using System;
using UnityEngine;

namespace PlanetsDefense
{
	// The "mainmenu" scene, built in code with what gameSetup reads: the Main Camera (with cameraFade), the object
	// carrying gameSetup and its serialized fields, the galaxy map of 25 chunks (galaxy_map_base) and the two level
	// icons; plus the galaxy_map_base copy the menu loads by name (fxLevelUp comes with the level prefabs).
	public static class MenuScene
	{
		public const int MapSize = 5;   // the galaxy map is a plain 5 x 5 grid; chunk n (1-based) is row (n-1)/5, column (n-1)%5
		public const float ChunkSpacing = 1.6f;
		public const float ChunkSize = 1.4f;
		static readonly Vector3 MapPosition = new Vector3(0f, -0.5f, 0f);   // in front of the camera, a little low (the title is on top)

		// Ship and building icons of the research screen, in the order of PlayerPrefs "ship<i>" / "building<i>"
		// (the ship and building enums).
		static readonly string[] ShipIcons = { "icon_sh_lr", "icon_sh_hr", "icon_sh_sc", "icon_sh_ls", "icon_sh_tr",
			"icon_sh_pd", "icon_sh_bl", "icon_sh_mc", "icon_sh_ewf" };
		static readonly string[] BuildingIcons = { "icon_b_steelfactory", "icon_b_hydroplant", "icon_b_uraniumplant",
			"icon_b_shipdock", "icon_b_shieldgen", "icon_b_outpost", "icon_b_rocket_turret", "icon_b_laser_turret",
			"icon_b_bomb_turret", "icon_b_anti_turret", "icon_b_drones" };

		// The upgrade shop: PlayerPrefs "shop_<i>" = 1 once bought. Each description says what the level scripts do
		// with that key; the cost is in stars (energy sources, at most 10 can be held).
		public static readonly string[] ShopIcons = { "upgrade_mining", "upgrade_rich_debris", "upgrade_medal",
			"upgrade_refinery", "upgrade_mining_2", "upgrade_hulls", "upgrade_ship_range", "upgrade_turret_damage",
			"upgrade_ship_shields", "upgrade_turret_range" };
		public static readonly int[] ShopCosts = { 2, 2, 1, 4, 2, 3, 3, 3, 4, 3 };
		public static readonly string[] ShopDescriptions = {
			// shop_0: buildingTemplate gets x2 for steel and silicon (bodyControl, bodyBuilding, bodyInfo)
			"Mining drills: your production buildings make twice as much steel and silicon.",
			// shop_1: bodyInfo doubles the resources a debris body or asteroid starts with
			"Deep scanners: asteroids and debris fields hold twice as many resources.",
			// shop_2: no level script reads it
			"Commander's medal: a token of your rank. It changes nothing in battle.",
			// shop_3: buildingTemplate(..., addExtraProduction = true): production buildings make all four resources
			"Full refinery: every production building also makes the other resources - steel, hydrogen, silicon and uranium.",
			// shop_4: the same x2 as shop_0 (they do not add up)
			"Mining drills II: your production buildings make twice as much steel and silicon (the same bonus as Mining drills; the two do not add up).",
			// shop_5: shipInfo gives the player's ships twice their hull points
			"Reinforced hulls: your ships are built with twice the hull points.",
			// shop_6: weaponTemplate: rockets, lasers and the destroyer's bombs of ships reach twice as far
			"Long-range targeting: your ships' rockets and lasers reach twice as far.",
			// shop_7: weaponTemplate: turret damage x2
			"Heavy warheads: your defense turrets deal twice the damage.",
			// shop_8: shipInfo gives the player's warships a shield
			"Deflector shields: your warships leave the dock with an energy shield.",
			// shop_9: weaponTemplate: turret range x2
			"Turret radar: your defense turrets reach twice as far."
		};

		// One page or two for each level: name, text.
		static readonly string[][] Pages = {
			new[] { "Sol outpost", "Your home system. A few planets to build on and a small enemy base to clear out.",
				"Tap a planet to select it, look inside with view and build on its free tiles. Ships are built at a ship dock." },
			new[] { "Kepler's Reach", "Rich in steel. Enemy scouts have been seen near its outer asteroid belt." },
			new[] { "Vega Drift", "A wide system with a lonely gas giant. Mine its moons for hydrogen." },
			new[] { "Altair Gate", "The way to the eastern arm. Hold it before the enemy fortifies it.",
				"Altair's star is young and hot: planets close to it have little atmosphere." },
			new[] { "Rigel Cross", "An enemy stronghold at the edge of the map." },
			new[] { "Proxima Dust", "Clouds of debris left by an old war. Scavengers will find plenty here." },
			new[] { "Tau Shallows", "Frozen worlds under enemy control. Uranium lies under the ice." },
			new[] { "Sirius Forge", "The enemy's shipyards. Expect waves of warfighters.",
				"Destroy every enemy base to free the system." },
			new[] { "Deneb Spire", "A fortified enemy system guarding the eastern routes." },
			new[] { "Lyra Haven", "Calm space between two enemy fronts. A good place to build up." },
			new[] { "Castor Twins", "Two suns, two enemy bases. Split your fleet carefully." },
			new[] { "Pollux Rim", "Iron planets close to the star. Strong turrets will pay off here.",
				"Enemy bombers come in from the rim: keep shields up." },
			new[] { "Orion's Heart", "The centre of the galaxy map. Whoever holds it can strike anywhere." },
			new[] { "Mira Veil", "A variable star hides the enemy's movements." },
			new[] { "Antares Deep", "A red giant with scattered asteroids full of energy sources." },
			new[] { "Spica Fields", "Liquid-water worlds, rare and precious. The enemy wants them too.",
				"Remote bio-labs can give barren planets an atmosphere." },
			new[] { "Arcturus Line", "The enemy's supply line. Cut it and their waves will thin out." },
			new[] { "Fomalhaut Ring", "A dusty ring system. Slow going for big fleets." },
			new[] { "Capella Watch", "An old listening post of the enemy. Heavy resistance." },
			new[] { "Aldebaran Pass", "A narrow pass between nebulae guarded by enemy destroyers." },
			new[] { "Enemy homeworld", "The heart of the enemy. Win here and the galaxy is yours.",
				"Every enemy ship left in the galaxy will defend it. Bring everything you have." },
			new[] { "Bellatrix Bastion", "The last fortress before the enemy homeworld." },
			new[] { "Canopus Trail", "Long orbits and a distant sun. Plan your transports well." },
			new[] { "Achernar Fall", "A fast-spinning star with unstable planets.",
				"Planet-killing atmosphere destroyers have been reported here." },
			new[] { "Regulus Crown", "The farthest corner of the map, held by a strong enemy fleet." }
		};

		public static void Register()
		{
			Host.RegisterScene("mainmenu", Build);
			// the copy of the map that gameSetup colours and makes tappable (it gets the MeshColliders)
			Host.RegisterResource("galaxy_map_base", () => MakeMap(false));
		}

		public static string ChunkName(int n)
		{
			return "chunk" + n.ToString("00");
		}

		static Texture Tex(string name)
		{
			return new Texture2D(1, 1) { name = name };
		}

		static void Build()
		{
			GameObject camGO = new GameObject("Main Camera");
			camGO.tag = "MainCamera";
			camGO.transform.position = new Vector3(0f, 0f, -10f);
			Camera cam = camGO.AddComponent<Camera>();
			cam.fieldOfView = 60f;
			camGO.AddComponent<cameraFade>();

			MakeMap(true);

			GameObject finalIcon = new GameObject("final_level_icon");
			finalIcon.transform.position = ChunkWorldPosition(21) + new Vector3(0f, 0f, -0.5f);
			GameObject playerIcon = new GameObject("player_level_icon");
			playerIcon.transform.position = ChunkWorldPosition(1) + new Vector3(0f, 0f, -0.5f);

			GameObject setupGO = new GameObject("gameSetup");
			gameSetup gs = setupGO.AddComponent<gameSetup>();
			gs.mySkin = Skins.Make();
			gs.finishedEasyBackgroundScreen = Tex("finished_easy_background");
			gs.finishedNormalBackgroundScreen = Tex("finished_normal_background");
			gs.finishedHardBackgroundScreen = Tex("finished_hard_background");
			gs.gameFinishedBackgroundScreen = Tex("game_finished_background");
			gs.circleTexture = Tex("page_circle");
			gs.circleInsTexture = Tex("page_circle_current");
			gs.menuRightArrow = Tex("menu_right_arrow");
			gs.menuLeftArrow = Tex("menu_left_arrow");

			gs.discoverShipsTex = new Texture[ShipIcons.Length];
			for (int i = 0; i < ShipIcons.Length; i++)
			{
				gs.discoverShipsTex[i] = Tex(ShipIcons[i]);
			}
			gs.discoverBuildingsTex = new Texture[BuildingIcons.Length];
			for (int i = 0; i < BuildingIcons.Length; i++)
			{
				gs.discoverBuildingsTex[i] = Tex(BuildingIcons[i]);
			}

			// research screen: 9 ships in two rows on top, 11 buildings in two rows below (0..1 of the screen, y down)
			int research = ShipIcons.Length + BuildingIcons.Length;
			gs.researchDone = new bool[research];
			gs.researchDonePos = new Vector2[research];
			for (int i = 0; i < research; i++)
			{
				int row, col, perRow;
				if (i < 9)
				{
					row = i < 5 ? 0 : 1;
					col = i < 5 ? i : i - 5;
					perRow = i < 5 ? 5 : 4;
				}
				else
				{
					int b = i - 9;
					row = b < 6 ? 2 : 3;
					col = b < 6 ? b : b - 6;
					perRow = b < 6 ? 6 : 5;
				}
				float spacing = i < 9 ? 0.15f : 0.12f;
				gs.researchDonePos[i] = new Vector2(0.5f + (col - 0.5f * (perRow - 1)) * spacing, 0.28f + 0.155f * row);
			}

			// upgrade shop: two rows of five, far enough apart for the shop's tap test (0.08 of the screen width
			// around each) and clear of the back and "? ? ?" buttons on the left
			int shop = ShopIcons.Length;
			gs.shopUpgrades = new bool[shop];
			gs.shopUpgradesPos = new Vector2[shop];
			gs.shopIconsTex = new Texture[shop];
			gs.shopUpgradesCost = new int[shop];
			gs.shopUpgradesDesc = new string[shop];
			for (int i = 0; i < shop; i++)
			{
				gs.shopUpgradesPos[i] = new Vector2(0.24f + 0.17f * (i % 5), i < 5 ? 0.3f : 0.62f);
				gs.shopIconsTex[i] = Tex(ShopIcons[i]);
				gs.shopUpgradesCost[i] = ShopCosts[i];
				gs.shopUpgradesDesc[i] = ShopDescriptions[i];
			}
		}

		public static Vector3 ChunkWorldPosition(int n)
		{
			return MapPosition + ChunkLocalPosition(n);
		}

		static Vector3 ChunkLocalPosition(int n)
		{
			int row = (n - 1) / MapSize, col = (n - 1) % MapSize;
			return new Vector3((col - 2) * ChunkSpacing, (2 - row) * ChunkSpacing, 0f);
		}

		// galaxy_map_base: no renderer of its own, 25 children chunk01..chunk25 in order, each a flat tile with a
		// MeshRenderer; the scene's map carries the level data (mapNeighborhood) on each chunk.
		static GameObject MakeMap(bool withLevels)
		{
			GameObject map = new GameObject("galaxy_map_base");
			map.transform.position = MapPosition;
			for (int n = 1; n <= MapSize * MapSize; n++)
			{
				GameObject chunk = new GameObject(ChunkName(n));
				chunk.transform.parent = map.transform;
				chunk.transform.localPosition = ChunkLocalPosition(n);
				chunk.transform.localScale = new Vector3(ChunkSize, ChunkSize, 0.2f);
				MeshRenderer mr = chunk.AddComponent<MeshRenderer>();
				mr.sharedMaterial = new Material { name = withLevels ? "galaxy_map" : "galaxy_map_selection" };
				chunk.AddComponent<MeshFilter>();
				if (withLevels)
				{
					SetupLevel(chunk.AddComponent<mapNeighborhood>(), n);
				}
			}
			return map;
		}

		static void SetupLevel(mapNeighborhood level, int n)
		{
			int row = (n - 1) / MapSize, col = (n - 1) % MapSize;
			System.Collections.Generic.List<int> near = new System.Collections.Generic.List<int>();
			if (row > 0) near.Add(n - MapSize);
			if (col > 0) near.Add(n - 1);
			if (col < MapSize - 1) near.Add(n + 1);
			if (row < MapSize - 1) near.Add(n + MapSize);
			level.mapChunksNeighborhood = near.ToArray();

			// grows with the level number: 3 .. 65 (gameSetup shows levelDifficulty/65 as a %)
			level.levelDifficulty = (int)Math.Round(n * 2.6);

			string[] pages = Pages[n - 1];
			int count = pages.Length - 1;
			level.currentLevelPageName = new string[count];
			level.currentLevelPageDescription = new string[count];
			level.currentLevelPageTexture = new Texture[count];
			for (int p = 0; p < count; p++)
			{
				level.currentLevelPageName[p] = p == 0 ? pages[0] : pages[0] + " (" + (p + 1) + "/" + count + ")";
				level.currentLevelPageDescription[p] = pages[p + 1];
				level.currentLevelPageTexture[p] = Tex("level" + n.ToString("00") + "_page" + (p + 1));
			}
		}
	}
}
