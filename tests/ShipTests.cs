using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PlanetsDefense;
using UnityEngine;
using Xunit;

// Ships, jobs L8-L12 (shared/jobs.md): started as the program starts them (new Game, typed commands), in level 2
// reached from the galaxy map with level 1 won and the ships of earlier levels discovered (the saved progress).
public class ShipTests : GameTest
{
	/// <summary>
	/// This matches only the start of the label, so a repeated log line ending in " | Nx" still
	/// counts.
	/// </summary>
	string WaitForLog(string message, float maxSeconds) { return WaitForText("Label \"" + message, maxSeconds); }

	// "click X Y" at the centre of the n-th widget of that kind and text (several ship icons read "1").
	string ClickNth(string screen, string kind, string text, int n)
	{
		// ElementAt is zero-based and throws when fewer than n+1 matching widgets are shown.
		// LastIndexOf finds the rect's bracket even when the text itself holds a "(".
		string line = screen.Split('\n').Where(l => l.StartsWith(kind + " \"" + text + "\" (")).ElementAt(n);
		float[] r = line.Substring(line.LastIndexOf('(') + 1).TrimEnd(')').Split(',')
			.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
		// Clicks at the centre: x + w/2 and y + h/2.
		return Do("click " + (r[0] + 0.5f * r[2]) + " " + (r[1] + 0.5f * r[3]));
	}

	// Level 2 from the galaxy map on easy (the first enemy wave comes 90 s in), with resources carried over;
	// Earth's planet view with a ship dock built on tile 1, finished and selected: its ship icons are shown.
	string AtShipDock(params (string key, object value)[] more)
	{
		// gameDifficulty -1 is easy. Each of the four resources starts at 50000 on Earth.
		List<(string, object)> saved = new List<(string, object)> { ("gameDifficulty", -1) };
		for (int i = 0; i < 4; i++) saved.Add(("res_" + i, 50000f));
		// The bound is inclusive, so every ship type up to and including the module carrier counts
		// as discovered.
		for (int i = 0; i <= (int)ship.module_carrier; i++) saved.Add(("ship" + i, 1));
		saved.AddRange(more);
		LevelFromMap(2, 1, saved.ToArray());
		Do("wait 3");
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		Do("tap 01_b1");
		Do("click icon_b_shipdock");
		Do("click ok");
		string s = Do("wait 11");
		// The screen is passed as the message, so a failed setup shows what was on screen instead.
		Assert.True(Has(s, "Texture", "icon_sh_lr") && Has(s, "Box", "Ship dock"), s);
		return s;
	}

	// An order at the selected dock: the ship's icon, "+" (held a moment, as a finger does) until count, ok.
	string Order(string icon, int count)
	{
		Do("click " + icon);
		// The loop starts at 1 because the icon click already orders one ship. A count of 1
		// presses "+" never.
		for (int i = 1; i < count; i++) Do("hold plus 0.3");
		return Do("click ok");
	}

	// Out of the planet view, its fade waited out.
	void LeaveView()
	{
		Do("click exit");
		Do("wait 1");
	}

	static bodyInfo Body(string name) { return GameObject.Find(name).GetComponent<bodyInfo>(); }

	static int Docked(string body, ship type)
	{
		return Body(body).bodyDockedShips.Count(s => s != null && s.shipType == type);
	}

	static float Res(string body, int i) { return Body(body).bResources[i].resValue; }

	[Fact]
	public void L8_ShipDock_BuildsWithMultiplier_DocksInOrbit_FullOrbitRefused()
	{
		// achiv_0 puts two light rocket ships at Earth before any order.
		AtShipDock(("achiv_0", 1));   // back from a double-resources win: two light rocket ships wait at Earth
		string s = Do("click icon_sh_lr");
		Assert.True(Has(s, "Label", "Light rocket ship\nresources required") && Has(s, "Box", "30") && Has(s, "Box", "10"), s);
		Do("hold plus 0.3");
		s = Do("hold plus 0.3");
		// One ship costs 30 and 10, so 3x shows 90. After "-", 2x costs 60 and 20, which is what
		// the ok takes from Earth.
		Assert.True(Has(s, "Label", "Light rocket ship | 3x\nresources required") && Has(s, "Box", "90") && Has(s, "Button", "minus"), s);
		s = Do("hold minus 0.3");
		Assert.True(Has(s, "Label", "Light rocket ship | 2x\nresources required") && Has(s, "Box", "60") && Has(s, "Box", "20"), s);
		float steel = Res("Earth", 0), silicon = Res("Earth", 2);
		s = Do("click ok");
		Assert.True(Has(s, "Box", "Ship dock\nworking..."), s);
		// Precision 1 compares to one decimal place.
		Assert.Equal(steel - 60f, Res("Earth", 0), 1);
		Assert.Equal(silicon - 20f, Res("Earth", 2), 1);

		WaitForLog("Light rocket ship completed.", 16);
		// The 2 ships from achiv_0 plus the 2 built make 4.
		WaitUntil(() => Docked("Earth", ship.light_rocket_ship) == 4, 12, "2 + 2 light rocket ships docked at Earth");

		// ten in orbit (six transporters more), ten more come: the full orbit refuses an order (issue 17)
		Order("icon_sh_tr", 6);
		// The 4 ships already docked plus 6 transporters make 10.
		WaitUntil(() => Body("Earth").bodyDockedShips.Count(d => d != null) >= 10, 55, "ten ships docked at Earth");
		Transform earth = GameObject.Find("Earth").transform;
		for (int i = 0; i < 10; i++)
			Body("Earth").lAi.spawnShip(1, new shipTemplate((int)ship.transporter, false), earth.gameObject, earth.position + 0.5f * earth.localScale, 0);
		// The docked-ship array has no empty slot left once every entry is non-null.
		WaitUntil(() => Body("Earth").bodyDockedShips.All(d => d != null), 5, "twenty ships docked at Earth");
		Order("icon_sh_lr", 10);
		WaitForLog("Orbit space available: 20", 5);
		Assert.False(Has(Do("wait 5"), "Box", "Ship dock\nworking..."));
		// The refused order is not kept, so the dialog starts again at 1x, 30.
		Assert.True(Has(Do("click icon_sh_lr"), "Box", "30"));   // the next order: one ship at its price
	}

	[Fact]
	public void L9_ShipDetails_TouchAndHoldTheIcon()
	{
		AtShipDock();
		// A 0.6 s hold on the icon opens the details, where a click would place an order.
		string s = Do("hold icon_sh_lr 0.6");
		Assert.True(Has(s, "Label", "Light rocket ship lvl [1]  |  15 HP") && Has(s, "Box", "Damage: 80 GJ")
			&& Has(s, "Box", "Range: 1400 km") && s.Contains("Box \"Speed: ") && Has(s, "Box", "Projectiles: 1x"), s);
		s = Do("click ok");
		Assert.False(s.Contains("lvl [1]  |"), s);
		s = Do("hold icon_sh_tr 0.6");
		Assert.True(Has(s, "Label", "Transporter lvl [1]  |  193 HP") && Has(s, "Box", "Capacity: 40000 cargo")
			&& !s.Contains("Damage: "), s);
	}

	[Fact]
	public void L10_SendShips_TapOrHoldThenDestination_Cancel_NuclearBombIntoSpace()
	{
		AtShipDock(("achiv_0", 1));   // two light rocket ships wait at Earth: the transporters' icon comes second
		Order("icon_sh_pd", 1);
		WaitForLog("Nuclear bomb completed.", 26);
		Order("icon_sh_tr", 3);
		LeaveView();

		// Earth tapped with the bomb beside it: Earth is selected (issue 24); a tap in empty space lets go of it
		Assert.True(Has(Do("tap Earth"), "Box", "Earth"));
		Do("click 120 600");

		// the bomb: tapped, the selector drawn around it (issue 24), then a tap in empty space; it flies there and
		// blows up, leaving debris
		GameObject bomb = GameObject.FindGameObjectsWithTag("Player")
			.First(p => p.GetComponent<shipInfo>() != null && p.GetComponent<shipInfo>().shipType == ship.nuclear_bomb);
		// 0.1 damage is enough to bring up the hull bar while the bomb is being selected.
		bomb.GetComponent<shipInfo>().stInfo.addHpDamage(0.1f, Vector3.zero);   // under fire: its hull bar is shown too
		string tapped = Do("tap " + bomb.name), look = Do("look " + bomb.name);
		Assert.True(Has(tapped, "Box", "select\ndestination"), tapped);
		string selector = tapped.Split('\n').First(l => l.StartsWith("Texture \"ship_selector\" ("));
		float[] r = selector.Substring(selector.LastIndexOf('(') + 1).TrimEnd(')').Split(',')
			.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
		// The look output reads "name" (x,y...), and the bomb's screen point is parsed from those
		// first two numbers.
		float[] at = look.Substring(look.IndexOf("\" (") + 3).Split(')')[0].Split(',')
			.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
		// The selector's centre must lie within 1.5 px of the bomb on screen.
		Assert.True(Mathf.Abs(r[0] + 0.5f * r[2] - at[0]) < 1.5f && Mathf.Abs(r[1] + 0.5f * r[3] - at[1]) < 1.5f, selector + "\n" + look);
		Do("click 150 500");
		Do("wait 8");
		// Unity's overloaded == makes a destroyed object equal null; Assert.Null would not see it
		// as null.
		Assert.True(bomb == null);
		Assert.NotEmpty(Host.SceneObjects.Where(o => o.name.StartsWith("debris_piece")));
		Do("wait 10");   // meanwhile the three transporters are built

		// a tap on the icon selects all three; cancel keeps them
		WaitUntil(() => Docked("Earth", ship.transporter) == 3, 6, "3 transporters docked at Earth");
		string s = Do("tap Earth");
		Assert.True(Has(s, "Button", "3"), s);
		s = Do("click 3");
		Assert.True(Has(s, "Box", "select\ndestination") && Has(s, "Button", "cancel"), s);
		s = Do("click cancel");
		Assert.False(Has(s, "Box", "select\ndestination"), s);

		// a hold selects several (the dialog's cancel, opened under the finger, takes no release): 1x, "+" 2x, ok, destination
		Do("tap Earth");
		Do("wait 1");   // the camera settles on Earth: the icon lies under the dialog's cancel
		s = Do("hold 3 0.6");
		Assert.True(Has(s, "Label", "Select Transporter, 1x"), s);
		s = Do("hold plus 0.3");
		Assert.True(Has(s, "Label", "Select Transporter, 2x"), s);
		s = Do("click ok");
		Assert.True(Has(s, "Box", "select\ndestination"), s);
		Do("tap Mercury");
		WaitUntil(() => Docked("Mercury", ship.transporter) == 2, 20, "2 transporters docked at Mercury");
		// Of the three transporters, two left, so one stays at Earth.
		Assert.Equal(1, Docked("Earth", ship.transporter));
	}

	// timeTrailFX (issues 8, 17): with graphics quality on, a sent ship's destination pointer flies ahead and leaves a
	// trail, hidden when it arrives.
	[Fact]
	public void L10_DestinationPointer_TrailAlongItsWay_HiddenWhenItArrives()
	{
		AtShipDock(("gfxQuality", 0));   // 0: the settings' graphics "quality"
		Order("icon_sh_lr", 1);
		Do("wait 8");
		LeaveView();
		Do("tap Earth");
		Do("click 1");
		Vector3 start = Body("Earth").bodyDockedShips.First(d => d != null).transform.position;
		// "New Game Object" is the name Unity gives an unnamed new GameObject. Single fails unless
		// exactly one such object carries a timeTrailFX.
		timeTrailFX pointer = Host.SceneObjects.Where(o => o.name == "New Game Object")
			.Select(o => o.GetComponent<timeTrailFX>()).Single(t => t != null);
		Do("tap Mercury");
		// under way: the newest point at the pointer, the oldest where the ship was, all on the line between
		LineRenderer line = pointer.GetComponent<LineRenderer>();
		Assert.True(pointer.enabled && line.positionCount > 2, "points: " + line.positionCount);
		// Point 0 is the newest and sits at the pointer; the last point is the oldest.
		Vector3 head = pointer.transform.position, first = line.GetPosition(line.positionCount - 1);
		Vector3 way = (head - first).normalized;
		Assert.Equal(head, line.GetPosition(0));
		Assert.True((first - start).magnitude < 0.5f && (head - first).magnitude > 1f, "from " + first + " to " + head);
		for (int i = 0; i < line.positionCount; i++)
		{
			Vector3 p = line.GetPosition(i) - first;
			// Subtracting the projection on the way leaves the distance off the line, which must
			// stay below 0.1.
			Assert.True((p - Vector3.Dot(p, way) * way).magnitude < 0.1f, "point " + i + " off the way");
		}
		WaitUntil(() => !pointer.enabled, 3, "the pointer arrived");
		int points = line.positionCount;
		Vector3 end = line.GetPosition(0);
		// More than 10 points must be laid, and the trail must end within 2 units of Mercury.
		Assert.True(points > 10 && (end - GameObject.Find("Mercury").transform.position).magnitude < 2f, points + " points, end " + end);
		Assert.False(line.enabled);   // hidden once it arrived
	}

	[Fact]
	public void L11_TransferResources_LoadedThenUnloadedWhereItDocks()
	{
		AtShipDock();
		// a remote bio-lab makes Mars a planet of the player first
		Order("icon_sh_bl", 1);
		Do("wait 10");
		Order("icon_sh_tr", 1);
		WaitForText("Button \"transfer\"", 12);   // once the transporter is docked
		LeaveView();
		string s = Do("tap Earth");
		// Index 1 is the second "1" icon, the remote bio-lab; index 0 is the transporter.
		ClickNth(s, "Button", "1", 1);   // the icons beside Earth: transporter, remote bio-lab
		Do("tap Mars");
		WaitForLog("Atmosphere formation done", 30);

		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		s = Do("click transfer");
		Assert.True(Has(s, "Label", "Transfer resources") && Has(s, "Toggle", "icon_res_hydrogen") && Has(s, "Box", "40.0k"), s);
		s = Do("click icon_res_hydrogen");   // hydrogen stays
		string toggle = s.Split('\n').First(l => l.StartsWith("Toggle \"icon_res_hydrogen\""));
		// Only hydrogen is off; the other three toggles stay on and hydrogen's amount reads 0.
		Assert.True(!toggle.EndsWith(" on") && Has(s, "Box", "0") && s.Split('\n').Count(l => l.EndsWith(") on")) == 3, s);
		float[] earth = Enumerable.Range(0, 4).Select(i => Res("Earth", i)).ToArray();
		float[] mars = Enumerable.Range(0, 4).Select(i => Res("Mars", i)).ToArray();
		shipInfo transporter = Body("Earth").currTransferShip;
		s = Do("click ok");
		Assert.True(Has(s, "Box", "select\ndestination"), s);
		// Hydrogen is cargo slot 1, left at 0. The other three slots are filled to the 40000
		// capacity from Earth's stock.
		Assert.Equal(new float[] { 40000f, 0f, 40000f, 40000f }, transporter.shipTempl.cargo.Select(c => c.resValue).ToArray());
		Assert.Equal(earth[0] - 40000f, Res("Earth", 0), 1);
		Assert.Equal(earth[1], Res("Earth", 1), 1);
		Do("wait 1");
		Do("tap Mars");
		WaitForLog("Resources transfered to Mars", 30);
		Assert.Equal(mars[0] + 40000f, Res("Mars", 0), 1);
		Assert.Equal(mars[1], Res("Mars", 1), 1);
		Assert.Equal(0f, transporter.shipTempl.cargo.Sum(c => c.resValue));
	}

	[Theory]
	[InlineData("scavenger")]
	[InlineData("module carrier")]
	[InlineData("remote bio-lab")]
	[InlineData("squadron")]
	[InlineData("energy source")]
	public void L12_SpecialShips(string which)
	{
		AtShipDock();
		if (which == "scavenger")
		{
			// docked at Earth it goes mining by itself and brings the cargo home
			float[] earth = Enumerable.Range(0, 4).Select(i => Res("Earth", i)).ToArray();
			Order("icon_sh_sc", 1);
			WaitForLog("Resources transfered to Earth", 60);
			Assert.True(Res("Earth", 1) > earth[1] + 100f, Res("Earth", 1) + " " + earth[1]);
		}
		else if (which == "module carrier")
		{
			// Earth starts with 4 discovered tiles. The carrier adds one and is used up doing so.
			Assert.Equal(4, Body("Earth").discoveredTiles.Count(t => t));
			Order("icon_sh_mc", 1);
			WaitForLog("New tile completed", 45);
			Assert.Equal(5, Body("Earth").discoveredTiles.Count(t => t));
			Assert.Equal(0, Docked("Earth", ship.module_carrier));
			LeaveView();
			Assert.True(Has(Do("tap Earth"), "Box", "Tiles: 5/8"));
		}
		else if (which == "remote bio-lab")
		{
			Order("icon_sh_bl", 1);
			Do("wait 12");
			LeaveView();
			Do("tap Earth");
			Do("click 1");
			Do("tap Mars");
			Assert.Equal(0, Body("Mars").atmosphereReady);
			WaitForLog("Atmosphere formation done", 30);
			Assert.Equal(1, Body("Mars").atmosphereReady);
			Do("click 120 600");
			string s = Do("tap Mars");
			Assert.True(Has(s, "Box", "Mars") && Has(s, "Box", "Habitable") && Has(s, "Button", "view"), s);
		}
		else if (which == "squadron")
		{
			Order("icon_sh_lr", 5);
			WaitForLog("Created squadron lvl [1]", 60);
			Do("wait 3");
			// The five light rocket ships merge into one squadron.
			Assert.Equal(0, Docked("Earth", ship.light_rocket_ship));
			Assert.Equal(1, Docked("Earth", ship.squadron_light_rocket_ship));
		}
		else if (which == "energy source")
		{
			Order("icon_sh_lr", 1);
			Do("wait 8");
			LeaveView();
			Do("tap Earth");
			Do("click 1");
			Do("tap Asteroid 1");
			WaitForLog("Energy source aquired!", 20);
			Assert.Equal(1, PlayerPrefs.GetInt("starNum"));
			// Ints are stored in the prefs file as "i", key, value separated by tabs, so the star
			// is already on disk.
			Assert.Contains("i\tstarNum\t1", File.ReadAllText(prefs));

			// the star is there to spend in the shop
			Assert.True(Has(Do("key Escape"), "Label", "Exiting level.\nAre you sure?"));
			Do("click ok");
			Assert.Equal("mainmenu", Host.SceneName);
			Do("wait 12");
			Do("click Resume game");
			string s = Do("click Upgrade");
			// One star gives one bonus icon in the shop.
			Assert.Equal(1, s.Split('\n').Count(l => l.StartsWith("GUITexture \"icon_bonus\"")));
		}
	}
}
