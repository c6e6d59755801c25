using PlanetsDefense;
using UnityEngine;
using Xunit;

// Job L18 (shared/jobs.md): the tutorial of level 1, started from the program's start and played by typed commands.
public class TutorialTests : GameTest
{
	static tutorial Tut() { return GameObject.Find("AI").GetComponent<tutorial>(); }

	// From the program's start: menu, New game, the first chunk of the galaxy map, its pages, Start; the fade-in.
	void StartLevel1()
	{
		g = new Game(prefs, 1);
		foreach (string c in new[] { "wait 12", "click New game", "tap chunk01", "click menu_right_arrow", "click Start" }) Do(c);
		Assert.Equal("level01", Host.SceneName);
		Assert.Contains("Box \"Tap the planet Earth to select it.\"", Do("wait 2"));
	}

	// Plays the commands, then checks the step reached and that the screen shows its instruction.
	string Step(int expected, string shows, params string[] commands)
	{
		string screen = null;
		foreach (string c in commands) screen = Do(c);
		Assert.Equal(expected, Tut().currItemInd);
		// Only the start of the box text is matched, so shows can be a prefix; null skips the
		// check. With no commands, screen stays null.
		if (shows != null) Assert.Contains("Box \"" + shows, screen);
		return screen;
	}

	[Fact]
	public void L18_Tutorial_PlayedThroughEveryStepToFinished()
	{
		StartLevel1();
		// Starting the level already leaves the tutorial at step 1, so Step counts from 2.
		Assert.Equal(1, Tut().currItemInd);
		// The C# literal is Tap \"view\": the screen text backslash-escapes quotes inside a Box,
		// so the match must carry them.
		Step(2, "Tap \\\"view\\\"", "tap Earth");
		Step(3, "Tap a free tile", "click view", "wait 1");
		Step(4, "Build a steel factory", "tap 01_b1");
		Step(5, "The steel factory produces", "click icon_b_steelfactory", "click ok", "wait 5");
		// the game's input is held back while it is shown: time and a tap on a free tile (no buildings offered) do nothing
		Assert.DoesNotContain("icon_b_shipdock", Step(5, "The steel factory produces", "wait 10", "tap 01_b2"));
		Step(6, "Select a free tile, build a ship dock", "click ok");
		Step(7, "Select the ship dock", "tap 01_b2", "click icon_b_shipdock", "click ok", "wait 10");
		Step(8, "Touch and hold", "tap 01_b2", "click icon_sh_lr", "hold plus 0.3", "click ok", "wait 20");
		Step(9, "Close the details", "hold icon_sh_lr 1");
		Step(10, "Select Earth, then tap the ship icon", "wait 1", "click ok", "click exit", "wait 1");
		Step(11, "Tap the enemy base", "tap Earth", "click 2");
		Step(12, "Enemy bases send waves", "tap Enemy base 1");
		Step(13, "Build more ships", "click ok");
		// The last ok is played outside Step; only finished is checked, along with the box and its
		// ok button being gone.
		string end = Do("click ok");
		Assert.True(Tut().finished);
		Assert.DoesNotContain("Button \"ok\"", end);
		Assert.DoesNotContain("Good luck!", end);
	}
}
