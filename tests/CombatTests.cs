using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlanetsDefense;
using UnityEngine;
using Xunit;

// Combat and the end of a level, jobs L13-L17 (shared/jobs.md), and the rules of statInfo and the explosions
// (issues 5, 7): started as the program starts them (new Game, typed commands), in level 2 reached from the galaxy
// map with level 1 won, resources carried over and every building discovered (the saved progress).
public class CombatTests : GameTest
{
	// Level 2 started from the galaxy map. difficulty: the settings' -1 easy, 0 normal, 1 hard; more: shop upgrades.
	void Level2(int seed, int difficulty, params string[] more)
	{
		// The saved progress the level starts from, as PlayerPrefs keys and their values.
		List<(string, object)> saved = new List<(string, object)> { ("gameDifficulty", difficulty) };
		// 50000 of each of the four resources, so no build in these tests is refused for its cost.
		for (int i = 0; i < 4; i++) saved.Add(("res_" + i, 50000f));
		// Every building index up to nano_drones is marked discovered, so each icon is offered on
		// a free tile.
		for (int i = 0; i <= (int)building.nano_drones; i++) saved.Add(("building" + i, 1));
		// Shop upgrade keys are stored as 1, like the buildings.
		foreach (string key in more) saved.Add((key, 1));
		LevelFromMap(2, seed, saved.ToArray());
		Do("wait 2");
	}

	// Earth's planet view: tile i gets the i-th building (by its icon), then back to the system once all are done.
	void BuildOnEarth(params string[] icons)
	{
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		for (int i = 0; i < icons.Length; i++)
		{
			// Tiles are named 01_b1, 01_b2, ...: icon i goes to tile i + 1, so there can be no
			// more icons than Earth has tiles.
			Do("tap 01_b" + (i + 1));
			Do("click " + icons[i]);
			Do("click ok");
		}
		// Status 2 is a finished building. The count covers every owner-1 building in the scene,
		// so this assumes none was finished before.
		WaitUntil(() => Buildings(1).Count(b => b.status == 2) == icons.Length, 30, "built");
		Do("click exit");
	}

	static GameObject Find(string name) { return GameObject.Find(name); }
	/// <summary>
	/// A destroyed base tests false, so this gives null once it is gone.
	/// </summary>
	static statInfo Base() { GameObject b = Find("Enemy base 1"); return b ? b.GetComponent<statInfo>() : null; }
	static bodyInfo Earth() { return Find("Earth").GetComponent<bodyInfo>(); }
	static int Count(string name) { return Host.SceneObjects.Count(o => o.name == name); }

	static IEnumerable<bodyBuilding> Buildings(int owner)
	{
		// Components with no template are left out, so only real buildings are counted.
		return Host.SceneObjects.SelectMany(o => o.GetComponents<bodyBuilding>()).Where(b => b.bTemplate != null && b.bOwner == owner);
	}

	static List<shipInfo> EnemyShips()
	{
		// Enemy-tagged objects without a shipInfo are dropped, and so are destroyed ships.
		return Host.SceneObjects.Where(o => o.tag == "enemy").Select(o => o.GetComponent<shipInfo>()).Where(s => s).ToList();
	}

	[Fact]
	public void L13_Combat_WeaponsHitThroughShieldAndHull_UnitsExplodeIntoDebris()
	{
		// hard: the first wave comes 50 s in, the enemy base has a shield (for the drones)
		Level2(1, 1);
		BuildOnEarth("icon_b_rocket_turret", "icon_b_laser_turret", "icon_b_anti_turret", "icon_b_drones");
		statInfo enemyBase = Base();
		Assert.True(enemyBase.hasShield && enemyBase.getShield() == 1f);
		bodyWeapon rockets = Find("b_turret_pref(Clone)").GetComponent<bodyWeapon>();
		bodyWeapon laser = Find("b_laser_pref(Clone)").GetComponent<bodyWeapon>();
		bodyWeapon positron = Find("b_anti_pref(Clone)").GetComponent<bodyWeapon>();
		LineRenderer beam = positron.weaponAnti.GetComponent<LineRenderer>();
		float beamOn = 0f, longestBeam = 0f;
		// Called once per 0.1 s step. beamOn is how long the beam has stayed on without a break
		// and resets at the first step it is off; e.g. 12 steps on give 1.2 s.
		Action watchBeam = () => { beamOn = beam.enabled ? beamOn + 0.1f : 0f; longestBeam = Math.Max(longestBeam, beamOn); };
		Assert.Equal(1, Count("drone_esp_pref(Clone)"));

		HashSet<shipInfo> seen = new HashSet<shipInfo>();
		bool rocketHit = false, laserHit = false, positronHit = false, ionHit = false, turretHurt = false, exploded = false;
		// A ship in seen that now tests false was destroyed after it was seen.
		Func<bool> allSeen = () => rocketHit && laserHit && positronHit && ionHit && turretHurt && exploded
			&& seen.Any(s => !s) && Count("debris_piece(Clone)") > 0;
		// At most 1200 steps of 0.1 s, so 120 s of play, stopping as soon as everything has been
		// seen.
		for (int i = 0; i < 1200 && !allSeen(); i++)
		{
			Do("wait 0.1");
			foreach (shipInfo s in EnemyShips())
			{
				seen.Add(s);
				// weaponIP may be null, which counts as no hit.
				ionHit |= s.bWeapons[0].weaponIP != null && s.bWeapons[0].weaponIP.Any(p => p.damageDone > 0f);
			}
			rocketHit |= rockets.weaponProj.Any(p => p.damageDone > 0f);
			laserHit |= laser.weaponLaser.damageDone > 0f;
			positronHit |= positron.weaponAnti.damageDone > 0f;
			turretHurt |= Buildings(1).Any(b => b.stInfo && b.stInfo.getHp() < 1f);
			exploded |= Count("fxExplosionProjectile(Clone)") > 0;
			watchBeam();
		}
		Assert.True(rocketHit && laserHit && positronHit, "turrets hit: rockets " + rocketHit + ", laser " + laserHit + ", positron " + positronHit);
		Assert.True(ionHit && turretHurt, "the enemy ships' ion pulsars hit a turret");
		Assert.True(enemyBase.getShield() < 1f && enemyBase.getHp() == 1f, "the drones took the base's shield, not its hull");
		Assert.Contains(seen, s => !s);                          // an enemy ship destroyed ...
		Assert.True(exploded);                                   // ... explosions ...
		Assert.True(Count("debris_piece(Clone)") > 0);           // ... and debris left
		// the positron beam jumps from ship to ship at most four times: a chain lasts its 1.8 s, no more (issue 23)
		for (int i = 0; i < 25; i++) { Do("wait 0.1"); watchBeam(); }
		// The beam must have held unbroken for more than 1 s and less than 2 s, so the chain ends
		// near its 1.8 s.
		Assert.True(longestBeam > 1f && longestBeam < 2f, "the beam stayed on " + longestBeam + " s");

		// the laser turret, then the positron turret, destroyed while it fires (issue 17)
		foreach (bodyWeapon w in new[] { laser, positron })
		{
			// Only the laser turret has weaponLaser; the positron turret falls through to
			// weaponAnti.
			Func<float> now = () => w.weaponLaser ? w.weaponLaser.damageDone : w.weaponAnti.damageDone;
			// MaxValue makes the loop run at least once. It stops when damageDone grows across one
			// 0.1 s step, or after 5 s.
			float before = float.MaxValue;
			for (int i = 0; i < 50 && now() <= before; i++) { before = now(); Do("wait 0.1"); }
			Assert.True(now() > before, "it fires");
			// 1e9 damage is far beyond any turret's hull, so the turret is destroyed with its beam
			// on.
			Buildings(1).First(b => b.bWeapon == w).stInfo.addDamage(1e9f, Vector3.zero);
			Do("wait 0.1");
		}

		// a destroyer of the player's under attack, its hull and shield halved: the shield bar by the shield alone (issue 24)
		GameObject earth = Find("Earth");
		Earth().lAi.spawnShip(1, new shipTemplate((int)ship.destroyer, false), earth, earth.transform.position + 0.5f * earth.transform.localScale, 0);
		Do("wait 0.1");
		statInfo st = Host.SceneObjects.Where(o => o.tag == "Player").Select(o => o.GetComponent<shipInfo>()).First(s => s && s.shipType == ship.destroyer).stInfo;
		st.addHpDamage(0.5f, Vector3.zero);
		// getShieldF is the current shield in absolute units, full on a fresh ship, so this takes
		// half of it and getShield() reads 0.5.
		st.addDamage(0.5f * st.getShieldF(), Vector3.zero);
		List<string> lines = Do("wait 0.1").Split('\n').ToList();
		int hp = lines.FindIndex(l => l.StartsWith("Texture \"gui_hpbar_fill\""));   // the hull bar: background, fill; the shield bar above
		// The third comma field of each line is its width, read for the four lines from the hull
		// bar's background to the shield bar's fill.
		float[] width = lines.GetRange(hp - 1, 4).Select(l => float.Parse(l.TrimEnd(')').Split(',')[2])).ToArray();
		Assert.True(lines[hp + 2].StartsWith("Texture \"gui_shieldbar_fill\""), lines[hp + 2]);
		// Both bars' backgrounds are the same width.
		Assert.Equal(width[0], width[2]);
		// The shield fill follows the shield fraction alone, to within 1: a shield at 0.5 on a bar
		// 40 wide gives a fill of 20, whatever the hull.
		Assert.True(Mathf.Abs(st.getShield() * width[0] - width[3]) < 1f, st.getShield() + " of " + width[0] + ": " + width[3]);
	}

	[Fact]
	public void L14_Enemy_WavesFromTheBase_EnemyPlanetBuildsBuildingsAndShips()
	{
		// normal difficulty, the player builds nothing; with this seed Vulcan's third building comes after its dock
		Level2(6, 0);
		GameObject enemyBase = Find("Enemy base 1");
		Assert.Empty(EnemyShips());
		WaitForText("Label \"Enemy movement detected!", 100);
		WaitUntil(() => EnemyShips().Count > 0, 10, "a wave");
		shipInfo first = EnemyShips()[0];
		// The ship is within 2 units of the base when first seen.
		Assert.True((first.transform.position - enemyBase.transform.position).magnitude < 2f, "sent from the base");
		// parentStatus 0 is docked at parentBody; 1 is on the way there.
		WaitUntil(() => first.getParentBody() == Find("Earth") && first.GetComponent<bodyMovement>().parentStatus == 0, 60,
			"the wave reached the player's planet");

		WaitForText("Label \"Enemy building ships!", 200);
		GameObject vulcan = Find("Vulcan");
		// At least two of Vulcan's tiles hold a started or finished building.
		Assert.True(vulcan.GetComponent<bodyInfo>().bTiles.Count(t => t.baseB && t.baseB.bTemplate != null && t.baseB.status > 0) >= 2);
		WaitUntil(() => EnemyShips().Any(s => s.shipType == ship.light_rocket_ship), 20, "the enemy dock's ship");
	}

	[Fact]
	public void L15_Win_ScoreScreensSaveProgressThenMenu()
	{
		Level2(1, 0, "shop_7");
		GameObject enemyBase = Find("Enemy base 1");
		WaitUntil(() => EnemyShips().Count > 1, 100, "a wave");
		BuildOnEarth("icon_b_bomb_turret");                     // its bombs reach the base
		// A destroyed object tests false.
		WaitUntil(() => !enemyBase, 200, "the enemy base destroyed");
		Do("wait 0.5");
		Assert.Empty(EnemyShips());                              // its ships went with it
		string s = WaitForText("Label \"Level complete", 10);
		Assert.Contains("Box \"Comparison to previous level\"", s);
		s = WaitForText("Box \"Transfered to next level\"", 10);
		Assert.Contains("Box \"Level score \"", s);
		// The progress is not saved while the score screens show; only the confirm below saves it.
		Assert.Equal(0, PlayerPrefs.GetInt("galaxy_map2"));

		s = Do("click confirm");
		Assert.Contains("Label \"Resources and technology\"", s);
		Assert.Equal(1, PlayerPrefs.GetInt("galaxy_map2"));
		Assert.Equal(2, PlayerPrefs.GetInt("levels_finished"));
		Assert.Equal(1, PlayerPrefs.GetInt("ship" + (int)ship.scavenger));
		Assert.True(PlayerPrefs.GetFloat("score") > 0f && PlayerPrefs.GetFloat("res_0") > 0f);
		// Save has written the file, in its "kind tab key tab value" line format.
		Assert.Contains("i\tgalaxy_map2\t1", File.ReadAllText(prefs));

		Assert.Contains("Box \"Choose your next battle:\"", Do("click confirm"));
		Assert.Equal("mainmenu", Host.SceneName);
		Renderer chunk = Host.SceneObjects.First(o => o.name == MenuScene.ChunkName(2) && o.transform.parent != null
			&& o.transform.parent.name == "galaxy_map_base(Clone)").renderer;
		// The won level's chunk on the galaxy map glows green.
		Assert.Equal(Color.green, chunk.material.GetColor("_EmisColor"));
	}

	[Fact]
	public void L16_Lose_LastStandBreaksTheHaloDefeatThenMenu()
	{
		// easy: 8 waves; the turrets take the first ones (so the waves keep coming), then the base moves on Earth
		Level2(1, -1, "shop_7");
		BuildOnEarth("icon_b_rocket_turret", "icon_b_laser_turret", "icon_b_shieldgen", "icon_b_laser_turret");
		GameObject enemyBase = Find("Enemy base 1");
		WaitForText("Label \"Enemy base movement!", 1000);
		// The base has taken Earth as its parent body.
		Assert.Equal(Find("Earth"), enemyBase.GetComponent<bodyMovement>().parentBody);
		// the player gives up what is left of its defences
		Do("tap Earth");
		Do("click view");
		Do("wait 1");
		for (int i = 1; i <= 4; i++)
		{
			bodyBuilding b = Earth().bTiles[i - 1].baseB;
			// Empty tiles, and tiles whose building has no stats, are skipped, so only standing
			// buildings are tapped.
			if (!b || !b.stInfo) continue;
			Do("tap 01_b" + i);
			Do("click destroy");
			Do("click ok");
		}
		Do("click exit");
		// Read now, while Earth still stands; after the defeat Earth is gone.
		statInfo halo = Earth().haloSI;
		WaitUntil(() => halo.getHp() < 1f, 100, "the atmosphere destroyer hits Earth's halo");
		string s = WaitForText("Label \"You've been defeated!", 200);
		Assert.Contains("Box \"All planets lost, level failed!\"", s);
		Assert.Null(Find("Earth"));
		Assert.NotNull(Find("planet_destr_pref(Clone)"));
		Do("click Confirm");
		Assert.Equal("mainmenu", Host.SceneName);
	}

	[Fact]
	public void L17_LeaveLevel_EscapeOrExitButton_CancelStays_OkToMenu()
	{
		Level2(1, 0);
		string s = Do("key Escape");
		Assert.Contains("Label \"Exiting level.\\nAre you sure?\"", s);
		s = Do("click cancel");
		Assert.DoesNotContain("Exiting level.", s);
		Assert.Equal("level02", Host.SceneName);
		Assert.Contains("Label \"Exiting level.\\nAre you sure?\"", Do("click exitButton"));
		Do("click ok");
		Assert.Equal("mainmenu", Host.SceneName);
		// Leaving a level stores won as -1.
		Assert.Equal(-1, PlayerPrefs.GetInt("won"));
	}

	// statInfo's rules on the enemy base of a started level (hard: it has a shield): shield before hull, the 0..1
	// fractions, level up, and its one death (explosion, debris, destroyed, counted for the win).
	[Fact]
	public void StatInfo_ShieldBeforeHull_Fractions_LevelUp_OneDeath()
	{
		Level2(1, 1);
		statInfo st = Base();
		// The F getters give absolute amounts; the plain ones give fractions of the maximum.
		float hp = st.getHpF(), shield = st.getShieldF();
		Assert.True(hp > 0f && shield > 0f && st.getHp() == 1f && st.getShield() == 1f);

		// Half the shield comes off: 0.5 as a fraction, with the hull untouched.
		st.addDamage(0.5f * shield, Vector3.zero);
		Assert.Equal(0.5f * shield, st.getShieldF(), 2);
		Assert.Equal(0.5f, st.getShield(), 3);
		Assert.Equal(hp, st.getHpF());
		Assert.True(st.underAttack);
		// The rest of the shield plus a quarter of the hull: damage past the shield spills into
		// the hull, leaving it at 0.75.
		st.addDamage(0.5f * shield + 0.25f * hp, Vector3.zero);
		Assert.Equal(0f, st.getShield());
		Assert.Equal(0.75f, st.getHp(), 3);
		// addHpDamage takes a fraction of the maximum hull and skips the shield, so 0.75 - 0.25
		// leaves half.
		st.addHpDamage(0.25f, Vector3.zero);
		Assert.Equal(0.5f * hp, st.getHpF(), 2);

		// Levelling up adds the square root of the old maximum to both the hull and its maximum;
		// e.g. max 100 with hull 50 becomes 60 of 110, 0.545.
		st.levelUp();
		float grow = Mathf.Sqrt(hp);
		Assert.Equal(0.5f * hp + grow, st.getHpF(), 2);
		Assert.Equal((0.5f * hp + grow) / (hp + grow), st.getHp(), 3);
		// The shield, at 0 before, comes back.
		Assert.True(st.getShieldF() > 0f);

		int blasts = Count("fxBlastPlanet(Clone)"), debris = Count("debris_piece(Clone)");
		st.addDamage(1e9f, Vector3.zero);
		Assert.True(st.isDead && st.getHp() == 0f);
		// A second blow on a dead unit must add nothing: one blast and five debris pieces in all,
		// as checked below.
		st.addDamage(1e9f, Vector3.zero);
		Do("wait 0.1");
		Assert.Null(Find("Enemy base 1"));
		Assert.Equal(blasts + 1, Count("fxBlastPlanet(Clone)"));
		Assert.Equal(debris + 5, Count("debris_piece(Clone)"));
		WaitForText("Label \"Level complete", 10);
	}

	// levelAi.setExplosion with explosionMarker and debrisMovement (issue 7): an explosion damages the units in its
	// range, while levelAi's pool of markers is full a further one is dropped, and it pushes debris away from it.
	[Fact]
	public void Explosion_DamagesUnitsInRange_PoolOfMarkers_PushesDebrisAway()
	{
		Level2(1, 0);
		Do("wait 4");   // levelAi's list of the enemies
		levelAi ai = Find("AI").GetComponent<levelAi>();
		statInfo enemyBase = Base();
		Vector3 at = enemyBase.transform.position;
		float hp = enemyBase.getHpF();
		// 3 units off is outside a radius of 1.
		ai.setExplosion(at + new Vector3(3f, 0f, 0f), 1f, 10f, true);   // out of its range
		Assert.Equal(hp, enemyBase.getHpF());
		ai.setExplosion(at, 1f, 10f, true);
		// The damage comes off the absolute hull.
		Assert.Equal(hp - 10f, enemyBase.getHpF(), 2);
		// Fills every marker with blasts 5 units away, out of the base's reach.
		for (int i = 0; i < ai.explosionMarkers.Length; i++) ai.setExplosion(at + new Vector3(5f, 0f, 0f), 1f, 1f, false);
		ai.setExplosion(at, 1f, 10f, false);                             // every marker is on: dropped
		Assert.Equal(hp - 10f, enemyBase.getHpF(), 2);
		Do("wait 1.5");                                                  // they have lasted
		ai.setExplosion(at, 1f, 10f, false);
		Assert.Equal(hp - 20f, enemyBase.getHpF(), 2);

		ai.setExplosion(at, 1f, 1e6f, true);                             // the base blows up into debris
		Do("wait 3");                                                    // the debris is listed, its first push faded
		GameObject[] debris = Host.SceneObjects.Where(o => o.name == "debris_piece(Clone)").ToArray();
		Assert.Equal(5, debris.Length);
		Vector3[] before = debris.Select(d => d.transform.position).ToArray();
		// 0.3 units off the first piece, so at least that piece is in the blast.
		Vector3 blast = before[0] + new Vector3(0.3f, 0f, 0f);
		ai.setExplosion(blast, 0.5f, 2f, true);
		Do("wait 1");
		for (int i = 0; i < debris.Length; i++)
		{
			Vector3 away = before[i] - blast, moved = debris[i].transform.position - before[i];
			// A squared distance under 2 is a distance under about 1.41.
			if (away.sqrMagnitude < 2f)   // in the blast (squared distance < magnitude)
				Assert.True(Vector3.Dot(moved, away.normalized) > 0.1f, "piece " + i + " moved " + moved + " from " + away);
			else
				Assert.True(moved.magnitude < 0.1f, "piece " + i + " out of the blast moved " + moved);
		}
	}

	// enemyShipAi (issue 9): hard, this seed: a ship of the first wave is sent to Mars (neutral) and docks there, then
	// goes on to Earth; called home to defend its base (under attack at levelAi's 8 s check) it stays there.
	[Fact]
	public void EnemyShipAi_FromANeutralPlanetOnToThePlayer_CalledHomeStays()
	{
		Level2(6, 1);
		GameObject mars = Find("Mars"), earth = Find("Earth"), home = Find("Enemy base 1");
		bodyMovement m = null;
		WaitUntil(() => (m = EnemyShips().Select(s => s.GetComponent<bodyMovement>()).FirstOrDefault(b => b.parentBody == mars)) != null,
			70, "a ship of the wave sent to Mars");
		WaitUntil(() => m.parentStatus == 1, 5, "on its way");
		WaitUntil(() => m.parentStatus == 0, 40, "docked at Mars", 0.2f);
		Assert.Equal(mars, m.parentBody);
		WaitUntil(() => m.parentBody == earth, 5, "sent on to Earth");
		Assert.Equal(1, m.parentStatus);
		WaitUntil(() => m.parentStatus == 0, 40, "docked at Earth");

		// Damage on every step keeps the base under attack whenever levelAi's check comes.
		WaitUntil(() => { Base().addDamage(0.01f, Vector3.zero); return m.parentBody == home; }, 10, "called home");
		WaitUntil(() => m.parentStatus == 0, 40, "docked at its base");
		// 12 s covers at least one more 8 s check.
		for (int i = 0; i < 12; i++)
		{
			Do("wait 1");
			Assert.True(m.parentBody == home && m.parentStatus == 0, "left its base " + i + " s after docking");
		}
	}
}
