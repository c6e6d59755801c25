using System.Linq;
using PlanetsDefense;
using UnityEngine;
using Xunit;

// Level scenes, jobs L1-L7, L19, L20 (shared/jobs.md): started as the program starts them (new Game, typed commands).
public class LevelTests : GameTest
{
	// New game from the main menu: chunk 1 of the galaxy map, its two pages, Start: level01 with the tutorial.
	void NewGameLevel01()
	{
		g = new Game(prefs, 1);
		Do("wait 8");
		Do("click 480 320");
		Do("click New game");
		Do("tap chunk01");
		Do("click menu_right_arrow");
		Do("click Start");
		Do("wait 3");
		Assert.Equal("level01", Host.SceneName);
	}

	static bodyInfo Body(string name) { return GameObject.Find(name).GetComponent<bodyInfo>(); }
	static float Res(int i) { return Body("Earth").bResources[i].resValue; }
	static Camera Cam(string name) { return GameObject.Find(name).GetComponent<Camera>(); }

	// Earth's planet view, tile 1 selected, the steel factory built on it and completed.
	void BuildSteelFactory()
	{
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		Do("tap 01_b1");
		Do("click icon_b_steelfactory");
		Do("click ok");
		Do("wait 6");
	}

	[Fact]
	public void L1_LevelStart_EnemyBasesArmed_ResourcesCarried_Reinforcements_CameraOnEarth()
	{
		// Level 3, with 1000 steel and achiv_0 saved.
		string atStart = LevelFromMap(3, 2, ("res_0", 1000f), ("achiv_0", 1));
		Assert.True(Has(atStart, "Label", "Reinforcements arrived!"), atStart);

		levelAi lAi = GameObject.Find("AI").GetComponent<levelAi>();
		Assert.Equal(LevelScenes.Difficulty(3), lAi.levelDifficulty);
		GameObject enemyBase = GameObject.Find("Enemy base 1");
		statInfo hull = enemyBase.GetComponent<statInfo>();
		Assert.True(hull.getHpF() > 0f && hull.hasShield && hull.getShieldF() == hull.getHpF());   // difficulty 8 > 5: shield, by the hull
		Assert.NotNull(enemyBase.GetComponentInChildren<atmosphereDestroyer>());
		// One queued wave, of 15 ships.
		Assert.Single(lAi.spawnQ);
		Assert.Equal(15, lAi.spawnQ[0].qType.Length);
		// The saved 1000 is carried over; production may already have added to it.
		Assert.True(Res(0) >= 1000f);
		// The three reinforcement ships.
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Player").Count(p => p.GetComponent<shipInfo>() != null));
		// achiv_0 reads 0 once the level has started, although it was saved as 1.
		Assert.Equal(0, PlayerPrefs.GetInt("achiv_0"));

		string later = Do("wait 3");
		// The texture with the empty name is the fade (see L19), and after 3 s it is gone.
		Assert.False(Has(later, "Texture", ""), later);
		Vector3 cam = Cam("Main Camera").transform.position, earth = GameObject.Find("Earth").transform.position;
		Assert.True(Mathf.Abs(cam.x - earth.x) < 0.2f && Mathf.Abs(cam.y - earth.y) < 0.2f, cam + " " + earth);
		Assert.Equal(25f, Cam("Main Camera").fieldOfView, 3);   // zoomed in on it
	}

	[Fact]
	public void L2_SelectPlanet_EnemyBase_EmptySpace()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		string s = Do("tap Earth");
		Assert.True(Has(s, "Box", "Earth") && Has(s, "Box", "Habitable") && Has(s, "Box", "Liquid-water")
			&& Has(s, "Box", "Tiles: 4/8") && Has(s, "Button", "view"), s);
		s = Do("tap Enemy base 1");
		Assert.True(Has(s, "Box", "Enemy base #1") && s.Contains("Box \"Hp ") && Has(s, "Texture", "icon_en_sp"), s);
		Assert.False(Has(s, "Box", "Earth"), s);
		// A click on empty space clears the selection.
		s = Do("click 120 600");
		Assert.False(Has(s, "Box", "Enemy base #1") || Has(s, "Button", "view"), s);
	}

	[Fact]
	public void L3_PlanetView_ResourcesAndTiles_Exit()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		Do("tap Earth");
		Do("click view");
		string s = Do("wait 1");
		foreach (string r in new[] { "icon_res_steel", "icon_res_hydrogen", "icon_res_silicon", "icon_res_uranium" })
			Assert.True(Has(s, "Texture", r), s);
		Assert.True(Has(s, "Button", "exit"), s);
		Assert.True(Cam("viewCamera").enabled && !Cam("Main Camera").enabled);
		Assert.Equal(8, Body("Earth").bTiles.Length);
		s = Do("tap 01_b1");
		Assert.True(Has(s, "Texture", "icon_b_steelfactory"), s);   // a free tile: the buildings to choose from
		Do("click exit");
		s = Do("wait 1");
		Assert.False(Has(s, "Button", "exit") || Has(s, "Texture", "icon_res_steel"), s);
		Assert.True(Cam("Main Camera").enabled && !Cam("viewCamera").enabled && !Body("Earth").isFullScrn);
	}

	[Fact]
	public void L4_Build_PaysAndCompletes_TooFewResourcesRefused()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		Do("tap 01_b1");
		string s = Do("click icon_b_steelfactory");
		// 15 steel and 5 silicon, paid at once as checked below.
		Assert.True(Has(s, "Label", "Steel factory\nresources required") && Has(s, "Box", "15") && Has(s, "Box", "5"), s);
		float steel = Res(0), silicon = Res(2);
		s = Do("click ok");
		Assert.True(Has(s, "Label", "Building: Steel factory lvl [1] "), s);
		Assert.Equal(steel - 15f, Res(0));
		Assert.Equal(silicon - 5f, Res(2));
		// 6 s is enough to finish a level 1 steel factory.
		s = Do("wait 6");
		bodyBuilding b = Body("Earth").bTiles[0].baseB;
		Assert.True(b.status == 2 && b.level == 1);
		Assert.True(Has(s, "Box", "level 1") && Has(s, "Box", "Steel factory") && Has(s, "Button", "upgrade"), s);

		// a missle turret needs hydrogen, Earth has none
		Do("tap 01_b2");   // the first tap only lets go of the finished building
		Do("tap 01_b2");
		Do("click icon_b_rocket_turret");
		steel = Res(0);
		s = Do("click ok");
		Assert.True(Has(s, "Label", "Not enough resources!") && Has(s, "Texture", "gui_res_warn"), s);
		// A refused build costs nothing and leaves the tile empty.
		Assert.Equal(steel, Res(0));
		Assert.Null(Body("Earth").bTiles[1].baseB);
	}

	[Fact]
	public void L5_Production_AddsEveryTick_WithPlanetBonus()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		BuildSteelFactory();
		buildingTemplate t = Body("Earth").bTiles[0].baseB.bTemplate;
		float perTick = t.product[0].resValue + 4f;   // Earth (liquid-water) adds 4 steel to each tick
		float steel = Res(0);
		string s = Do("wait 8.5");
		// One production tick in 8.5 s; e.g. a template product of 5 gives +9.
		Assert.Equal(steel + perTick, Res(0));
		Assert.Contains("Box \"" + Res(0).ToString("#0"), s);   // the steel box
	}

	[Fact]
	public void L6_Upgrade_LevelsUpWithItsEffect()
	{
		NewGameLevel01();
		BuildSteelFactory();
		Do("click ok");   // the tutorial's explanation step
		string s = Do("tap 01_b1");
		Assert.True(Has(s, "Box", "level 1") && Has(s, "Button", "upgrade") && Has(s, "Button", "destroy"), s);
		bodyBuilding b = Body("Earth").bTiles[0].baseB;
		float production = b.bTemplate.product[0].resValue;
		s = Do("click upgrade");
		// The upgrade costs 30.
		Assert.True(Has(s, "Label", "Steel factory\nresources required") && Has(s, "Box", "30"), s);
		float steel = Res(0);
		s = Do("click ok");
		Assert.True(Has(s, "Label", "Building: Steel factory lvl [2] "), s);
		Assert.Equal(steel - 30f, Res(0));
		// 13 s completes the upgrade to level 2, which has a larger product.
		Do("wait 13");
		Assert.Equal(2, b.level);
		Assert.True(b.bTemplate.product[0].resValue > production);
	}

	[Fact]
	public void L7_Destroy_AsksThenRemoves()
	{
		NewGameLevel01();
		BuildSteelFactory();
		Do("click ok");   // the tutorial's explanation step
		Do("tap 01_b1");
		string s = Do("click destroy");
		Assert.True(Has(s, "Label", "Are you sure you want to destroy\nSteel factory ?"), s);
		Do("click ok");
		// Removed at once, with no build time.
		Assert.Null(Body("Earth").bTiles[0].baseB);
		s = Do("tap 01_b1");
		// The freed tile offers new buildings again, not an upgrade.
		Assert.True(Has(s, "Texture", "icon_b_steelfactory") && !Has(s, "Button", "upgrade"), s);

		// with an outpost standing, destroying another building keeps the outpost's lower costs (issue 24)
		LevelFromMap(2, 2, ("building5", 1), ("res_0", 50000f), ("res_1", 50000f), ("res_2", 50000f), ("res_3", 50000f));
		Do("wait 3");
		BuildSteelFactory();
		Do("tap 01_b2");   // the first tap only lets go of the finished building
		Do("tap 01_b2");
		Do("click icon_b_outpost");
		Do("click ok");
		// 17 s for the outpost to finish.
		Do("wait 17");
		// Tapped twice, as with 01_b2: the first tap lets go of the outpost.
		Do("tap 01_b1");
		Do("tap 01_b1");
		Do("click destroy");
		Do("click ok");
		Do("tap 01_b1");
		s = Do("click icon_b_steelfactory");
		Assert.True(Has(s, "Box", "8") && !Has(s, "Box", "15"), s);   // 15 steel at half the cost
	}

	[Fact]
	public void L19_Camera_FollowsZoomsFades()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		Camera cam = Cam("Main Camera");
		float fov = cam.fieldOfView;
		// Each scroll step widens the field of view by 1.
		Do("scroll 1");
		Do("scroll 1");
		Assert.Equal(fov + 2f, cam.fieldOfView, 3);
		Do("scroll -1");
		Assert.Equal(fov + 1f, cam.fieldOfView, 3);

		Do("tap Vulcan");
		// 4 s for the camera to centre on the selected planet.
		Do("wait 4");
		Vector3 c = cam.transform.position, v = GameObject.Find("Vulcan").transform.position;
		Assert.True(Mathf.Abs(c.x - v.x) < 0.2f && Mathf.Abs(c.y - v.y) < 0.2f, c + " " + v);

		string s = Do("click view");
		Assert.True(Has(s, "Texture", ""), s);   // fades to black ...
		s = Do("wait 1");
		Assert.False(Has(s, "Texture", ""), s);  // ... and back, in the planet view
		Assert.True(Cam("viewCamera").enabled && !cam.enabled);
	}

	[Fact]
	public void L19_TouchDragPans_PinchZooms_OnPhones()
	{
		// Set before the level starts, so the level takes touch input.
		platform = RuntimePlatform.IPhonePlayer;
		LevelFromMap(2, 2);
		Do("wait 3");
		Transform cam = Cam("Main Camera").transform;
		Vector3 before = cam.position;
		// A horizontal drag, so the camera moves in x only.
		Do("drag 200 320 800 320");
		Do("wait 1");   // no target to follow back to
		Assert.True(Mathf.Abs(cam.position.x - before.x) > 0.5f && Mathf.Abs(cam.position.y - before.y) < 0.01f, before + " " + cam.position);

		float fov = Cam("Main Camera").fieldOfView;   // a pinch: two fingers move closer, the view zooms out
		// The fingers go from 360 apart to 160 apart.
		Do("pinch 300 320 660 320 400 320 560 320");
		Assert.True(Cam("Main Camera").fieldOfView > fov + 1f, fov + " " + Cam("Main Camera").fieldOfView);
	}

	[Fact]
	public void L20_LevelLog_Repeats_Score_Fades()
	{
		LevelFromMap(2, 2);
		Do("wait 3");
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		string s = "";
		for (int i = 0; i < 3; i++)
		{
			Do("tap 01_b2");
			Do("click icon_b_rocket_turret");
			s = Do("click ok");
		}
		Assert.True(Has(s, "Label", "Not enough resources! | 3x"), s);   // counted afresh since levelAi cleared the queue

		Do("wait 3.5");   // past a status tick (every 8 s), which flushes the queue
		Do("tap 01_b1");
		Do("click icon_b_steelfactory");
		Do("click ok");
		Do("tap 01_b3");
		Do("click icon_b_shipdock");
		Do("click ok");
		// the message queued behind "Building: Steel factory ..." comes up once that one has held the log about 5 s;
		// the score after the first build
		s = Do("wait 4");
		levelAi lAi = GameObject.Find("AI").GetComponent<levelAi>();
		// The score line is read from levelAi itself.
		Assert.True(Has(s, "Label", "Building: Ship dock lvl [1] ") && Has(s, "Label", lAi.getFinalScore(false)), s);

		s = Do("wait 30");
		Assert.DoesNotContain("Label \"", s);   // everything faded
	}
}
