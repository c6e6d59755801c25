/*
 * Drives the game's main menu with typed commands sent to a Game ("wait", "click", "tap", "key",
 * "type", "quit"). Each command returns the screen as text lines, and the asserts search those
 * lines for buttons, textures, sounds and urls. Tests that need earlier progress pass key and
 * value pairs to Saved before AtMenu starts the program again, then read PlayerPrefs back to see
 * what the menu stored. MapChunk looks at the galaxy map's renderers directly. The fade test skips
 * Game's commands and drives Host frames and Input itself.
 */
using System.Linq;
using PlanetsDefense;
using UnityEngine;
using Xunit;

// Jobs M1-M12 (shared/jobs.md): the main menu played through the example program's Game, as a player types it.
public class MenuTests : GameTest
{
	// A new start of the program, waited through the logo and the starting screen up to the main menu.
	Game AtMenu(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Game game = new Game(prefs, 7, platform);
		// Twelve seconds covers the logo and the starting screen, which M1 shows take six seconds
		// each.
		Assert.Contains("Button \"New game\"", game.Do("wait 12"));
		return game;
	}

	/// <summary>
	/// Each screen line describes one widget or one event, such as Button "New game" or a sounds
	/// line, so splitting on newlines gives one item per line.
	/// </summary>
	static string[] Lines(string screen) { return screen.Split('\n'); }

	/// <summary>
	/// This is a prefix match, so a line counts whatever follows the prefix. For example,
	/// "GUITexture \"researchDone\"" counts every done icon wherever it is placed.
	/// </summary>
	static int Count(string screen, string line) { return Lines(screen).Count(l => l.StartsWith(line)); }

	// The chunk of the tappable map copy that gameSetup colours (the galaxy_map_base copy).
	static Renderer MapChunk(int n)
	{
		// The parent check singles out the copy under galaxy_map_base(Clone) from other objects
		// that share the chunk name. The null test keeps root objects from throwing. First throws
		// if no such chunk exists.
		return Host.SceneObjects.First(g => g.name == MenuScene.ChunkName(n) && g.transform.parent != null
			&& g.transform.parent.name == "galaxy_map_base(Clone)").renderer;
	}

	[Fact]
	public void M1_StartUp_LogoThenStartingScreenThenMenu()
	{
		// A first start with nothing saved offers neither Resume game nor Hall of fame.
		Game game = new Game(prefs, 7);
		Assert.Contains("Texture \"cp_logo\"", game.Screen());
		Assert.Contains("GUITexture \"starting_screen\"", game.Do("wait 6"));
		string menu = game.Do("wait 6");
		foreach (string b in new[] { "New game", "Settings", "Credits", "Exit", "Rate app" })
			Assert.Contains("Button \"" + b + "\"", menu);
		Assert.DoesNotContain("Resume game", menu);
		Assert.DoesNotContain("Hall of fame", menu);

		// Once a chunk is won and the hall of fame is marked discovered, a fresh start offers both
		// buttons.
		Saved(("galaxy_map1", 1), ("hallOfFameDiscovered", 1));
		menu = AtMenu().Screen();
		Assert.Contains("Button \"Resume game\"", menu);
		Assert.Contains("Button \"Hall of fame\"", menu);
	}

	// cameraFade (issue 3): the menu comes in with a fade from white; a click during it is refused, after it taken.
	[Fact]
	public void M1_Fade_ClickDuringTheFadeRefused_AfterItTaken()
	{
		Game game = new Game(prefs, 7);
		Widget newGame = null;
		// Frames run until the button is drawn, with game time capped at 12 s so a button that
		// never appears ends the loop and fails at NotNull.
		while (newGame == null && Time.time < 12f)
		{
			Host.RunFrame();
			newGame = Host.Widgets.FirstOrDefault(w => w.Kind == "Button" && w.Text == "New game");
		}
		Assert.NotNull(newGame);
		Assert.False(Camera.mainCamera.GetComponent<cameraFade>().finishedFade);   // the menu is fading in
		// pressed and released on the button (one frame each), as Game's click does, while the fade runs
		Rect r = newGame.Rect;
		// Widget rects count y from the top while the mouse position counts from the bottom, so
		// the centre's y is flipped against the screen height.
		Input.hostMousePosition = new Vector3(r.x + 0.5f * r.width, Host.ScreenHeight - (r.y + 0.5f * r.height), 0f);
		Input.hostMouseButton = true;
		Host.RunFrame();
		Input.hostMouseButton = false;
		Host.RunFrame();
		// The menu is still shown after the press, so the click was ignored. Two seconds later the
		// same click is taken.
		Assert.Contains("Button \"New game\"", game.Do("wait 2"));
		Assert.Contains("Choose your next battle:", game.Do("click New game"));
	}

	[Fact]
	public void M2_NewGame_ConfirmsOnlyWithProgress()
	{
		Game game = AtMenu();
		Assert.Contains("Choose your next battle:", game.Do("click New game"));
		Assert.True(MapChunk(1).enabled);
		Assert.False(MapChunk(2).enabled);
		// On a fresh map chunk 2 is disabled, so tapping it opens no description.
		Assert.DoesNotContain("Level difficulty", game.Do("tap chunk02"));
		Assert.Contains("Level difficulty", game.Do("tap chunk01"));

		Saved(("galaxy_map1", 1), ("galaxy_map2", 1));
		game = AtMenu();
		// The expected text holds a backslash and an n, not a line break, matching how the screen
		// line prints it.
		Assert.Contains("You will loose your progress.\\nAre you sure?", game.Do("click New game"));
		Assert.Contains("Button \"Resume game\"", game.Do("click no"));
		// Answering no keeps the saved map.
		Assert.Equal(1, PlayerPrefs.GetInt("galaxy_map2"));
		game.Do("click New game");
		Assert.Contains("Choose your next battle:", game.Do("click yes"));
		Assert.Equal(0, PlayerPrefs.GetInt("galaxy_map1"));
		Assert.Equal(0, PlayerPrefs.GetInt("galaxy_map2"));
		Assert.True(MapChunk(1).enabled);
		Assert.False(MapChunk(2).enabled);
	}

	[Fact]
	public void M3_Resume_WonGreenLostRedNeighboursSelectable()
	{
		// The asserts below show a chunk saved as 1 coloured green and one saved as 2 coloured
		// red. Chunks 2 and 6 become selectable while 13 stays off.
		Saved(("galaxy_map1", 1), ("galaxy_map21", 2));
		Game game = AtMenu();
		Assert.Contains("Choose your next battle:", game.Do("click Resume game"));
		Assert.True(MapChunk(1).enabled);
		Assert.Equal(Color.green, MapChunk(1).material.GetColor("_EmisColor"));
		Assert.True(MapChunk(21).enabled);
		Assert.Equal(Color.red, MapChunk(21).material.GetColor("_EmisColor"));
		Assert.True(MapChunk(2).enabled);
		Assert.True(MapChunk(6).enabled);
		Assert.False(MapChunk(13).enabled);
		Assert.Contains("Kepler's Reach", game.Do("tap chunk02"));
	}

	[Fact]
	public void M4_GalaxyMap_DescriptionPagesReplayAndBack()
	{
		Game game = AtMenu();
		game.Do("click New game");
		string desc = game.Do("tap chunk01");
		Assert.Contains("Box \"Level difficulty 5%\"", desc);
		Assert.Contains("Sol outpost\\n\\n", desc);
		Assert.DoesNotContain("Button \"Start\"", desc);
		desc = game.Do("click menu_right_arrow");
		Assert.Contains("Sol outpost (2/2)", desc);
		Assert.Contains("Button \"Start\"", desc);
		Assert.Contains("Choose your next battle:", game.Do("click cancel"));
		// A chunk that cannot be chosen plays gui_error instead of opening a description.
		string err = game.Do("tap chunk13");
		Assert.DoesNotContain("Level difficulty", err);
		Assert.Contains("\nsounds gui_error\n", err);
		Assert.Contains("Button \"New game\"", game.Do("key Escape"));

		Saved(("galaxy_map1", 1));
		game = AtMenu();
		game.Do("click Resume game");
		// A chunk already won asks before replaying it.
		Assert.Contains("Do you want to play this level again?", game.Do("tap chunk01"));
		game.Do("key Escape");
		Assert.Contains("Choose your next battle:", game.Do("wait 1"));   // the question stays closed
		game.Do("tap chunk01");
		game.Do("click yes");
		game.Do("click menu_right_arrow");   // page 2 of 2, left by Escape
		game.Do("key Escape");
		Assert.Contains("Kepler's Reach\\n\\n", game.Do("tap chunk02"));   // its one page
		game.Do("click cancel");
		Assert.Contains("Do you want to play this level again?", game.Do("tap chunk01"));
		Assert.Contains("Choose your next battle:", game.Do("click no"));
		Assert.Contains("Button \"New game\"", game.Do("click back"));
	}

	[Fact]
	public void M5_Start_DeploysAndLoadsTheLevel()
	{
		Saved(("galaxy_map1", 1));
		Game game = AtMenu();
		game.Do("click Resume game");
		Assert.Contains("Button \"Start\"", game.Do("tap chunk02"));
		// Start loads level02, and the screen log records the scene change.
		string screen = game.Do("click Start");
		Assert.Equal("level02", Host.SceneName);
		Assert.Contains("scene level02", screen);
	}

	[Fact]
	public void M6_Research_DiscoveriesLightUp()
	{
		Saved(("galaxy_map1", 1), ("ship0", 1), ("building6", 1));
		Game game = AtMenu();
		game.Do("click Resume game");
		string research = game.Do("click Research");
		Assert.Contains("GUITexture \"icon_sh_lr\"", research);
		Assert.Contains("GUITexture \"icon_b_rocket_turret\"", research);
		// With one ship and one building saved, two slots show as done and eighteen as locked,
		// twenty icons in all.
		Assert.Equal(2, Count(research, "GUITexture \"researchDone\""));
		Assert.Equal(18, Count(research, "GUITexture \"researchLocked\""));
		Assert.Contains("how many structures and ships you can discover", game.Do("click ? ? ?"));
		game.Do("click Cancel");
		Assert.Contains("Choose your next battle:", game.Do("click back"));
		game.Do("click back");
		game.Do("click New game");
		game.Do("click yes");
		Assert.Equal(0, Count(game.Do("click Research"), "GUITexture \"researchDone\""));   // a new game has discovered none
	}

	[Fact]
	public void M7_Shop_BuyWithStarsOnlyOnce()
	{
		Saved(("galaxy_map1", 1), ("starNum", 3));
		Game game = AtMenu();
		game.Do("click Resume game");
		// Three saved stars show as three star icons.
		Assert.Equal(3, Count(game.Do("click Upgrade"), "GUITexture \"icon_bonus\""));
		string offer = game.Do("click upgrade_hulls");
		Assert.Contains(MenuScene.ShopDescriptions[5], offer);
		Assert.Equal(3, Count(offer, "Texture \"icon_bonus\""));
		// Buying the hull upgrade spends all three stars: starNum goes from 3 to 0 and shop_5
		// becomes 1.
		game.Do("click Upgrade");
		Assert.Equal(1, PlayerPrefs.GetInt("shop_5"));
		Assert.Equal(0, PlayerPrefs.GetInt("starNum"));

		game.Do("click upgrade_turret_damage");
		// With no stars left, the second purchase plays gui_error and shop_7 stays 0.
		Assert.Contains("\nsounds gui_error\n", game.Do("click Upgrade"));
		Assert.Equal(0, PlayerPrefs.GetInt("shop_7"));
		Assert.Contains("Already upgraded!", game.Do("click upgrade_hulls"));
		game.Do("click Cancel");
		Assert.Contains("Here you can buy upgrades", game.Do("click ? ? ?"));
		game.Do("click Cancel");
		Assert.Contains("Choose your next battle:", game.Do("click back"));

		game = AtMenu();   // bought for good
		Assert.Equal(1, PlayerPrefs.GetInt("shop_5"));
		game.Do("click New game");
		game.Do("click yes");
		game.Do("click Upgrade");
		Assert.DoesNotContain("Already upgraded!", game.Do("click upgrade_hulls"));   // a new game owns none
	}

	[Fact]
	public void M8_Settings_SavedAndReadAtTheNextStart()
	{
		Game game = AtMenu();
		Assert.Contains("tidal_circuit", Host.Played);
		string settings = game.Do("click Settings");
		// There are two toggles labelled "off", and the second one is taken here. Its line ends in
		// "(x,y,…)", and the first two numbers are parsed below.
		string musicOff = Lines(settings).Where(l => l.StartsWith("Toggle \"off\"")).ElementAt(1);
		string[] r = musicOff.Substring(musicOff.IndexOf('(') + 1).TrimEnd(')').Split(',');
		game.Do("click hard");
		game.Do("click off");
		// Clicking 10 pixels inside the second toggle's corner reaches it by position, which a
		// click by the name "off" would not single out.
		game.Do("click " + (int.Parse(r[0]) + 10) + " " + (int.Parse(r[1]) + 10));
		game.Do("click speed");
		Assert.Contains("View pan speed: 2.0", game.Do("click 410 437"));
		Assert.Contains("Button \"New game\"", game.Do("click confirm"));
		Assert.Equal(1, PlayerPrefs.GetInt("gameDifficulty"));
		Assert.Equal(1, PlayerPrefs.GetInt("soundsOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("musicOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("gfxQuality"));
		game.Do("quit");

		game = AtMenu();
		// The second start reads the saved settings, and the track heard at the first menu does
		// not play.
		Assert.DoesNotContain("tidal_circuit", Host.Played);
		Assert.Contains("View pan speed: 2.0", game.Do("click Settings"));
		Assert.Equal(1, PlayerPrefs.GetInt("gameDifficulty"));
		game.Do("click on");     // sounds on
		game.Do("click normal");
		game.Do("key Escape");   // leaves and saves too
		Assert.Equal(0, PlayerPrefs.GetInt("gameDifficulty"));
		Assert.Equal(0, PlayerPrefs.GetInt("soundsOn"));
	}

	[Fact]
	public void M9_Credits_AndBack()
	{
		Game game = AtMenu();
		Assert.Contains("Box \"Code / Graphics / Animation / Design", game.Do("click Credits"));
		Assert.Contains("Button \"New game\"", game.Do("click Back"));
	}

	[Fact]
	public void M10_EndOfGame_ScoreIntoHallOfFame()
	{
		Saved(("exitedFromLevel", 21), ("score", 5000f), ("gameDifficulty", 1),
			("galaxy_map1", 1), ("galaxy_map2", 1), ("galaxy_map21", 1));
		Game game = new Game(prefs, 7);
		string end = game.Do("wait 2");
		Assert.Contains("Congratulations!", end);
		Assert.Contains("conquered 12.0% of the galaxy", end);
		// gameDifficulty 1 is the value M8 stores after clicking "hard".
		Assert.Contains("on hard difficulty", end);
		Assert.Contains("Your final score is: 5.0k", end);
		Assert.Contains("TextField \"Player1\"", game.Do("click confirm"));
		// In the source each \\b is a backslash and a b, which the type command receives. Seven of
		// them match the seven characters of "Player1", clearing the field before the long name is
		// typed.
		string name = game.Do("type \\b\\b\\b\\b\\b\\b\\bAdmiral Zed of the Far Rim Fleet");
		// The field keeps only the first 25 characters: "Admiral Zed of the Far Ri".
		Assert.Contains("TextField \"Admiral Zed of the Far Ri\" (", name);
		Assert.Contains("Button \"Hall of fame\"", game.Do("click Back"));
		Assert.Equal("Admiral Zed of the Far Ri", PlayerPrefs.GetString("bestPlayerName0"));
		Assert.Equal(5000f, PlayerPrefs.GetFloat("bestPlayerScore0"));
		// The next hall of fame slot keeps its "Beat me!" default.
		Assert.Equal("Beat me!", PlayerPrefs.GetString("bestPlayerName1"));
		Assert.Equal(1, PlayerPrefs.GetInt("hallOfFameDiscovered"));
		// Entering the hall of fame also clears the galaxy map progress.
		Assert.Equal(0, PlayerPrefs.GetInt("galaxy_map1"));
	}

	[Fact]
	public void M11_HallOfFame_FromTheMenu()
	{
		Saved(("hallOfFameDiscovered", 1), ("bestPlayerName0", "Ann"), ("bestPlayerScore0", 5000f));
		Game game = AtMenu();
		string hall = game.Do("click Hall of fame");
		Assert.Contains("Box \"Hall of fame:\"", hall);
		Assert.Contains("Box \"Ann\"", hall);
		Assert.Contains("Box \"5.0k\"", hall);
		Assert.Contains("Box \"120\"", hall);
		Assert.Contains("Button \"New game\"", game.Do("click Back"));
	}

	[Fact]
	public void M12_ExitQuits_RateOpensTheStoreOnlyOnPhones()
	{
		Game game = AtMenu();
		// On the Linux player, Rate app opens no url.
		Assert.DoesNotContain("\nurl ", game.Do("click Rate app"));
		Assert.False(Host.QuitRequested);
		game.Do("click Exit");
		Assert.True(Host.QuitRequested);

		game = AtMenu(RuntimePlatform.IPhonePlayer);
		// Exactly one screen line opens the platform's store url: itms-apps on iPhone and market
		// on Android.
		Assert.Single(game.Do("click Rate app").Split('\n'), l => l.StartsWith("url itms-apps://"));
		game = AtMenu(RuntimePlatform.Android);
		Assert.Single(game.Do("click Rate app").Split('\n'), l => l.StartsWith("url market://"));
	}
}
