using System;
using System.Collections.Generic;
using PlanetsDefense;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started as the program starts it (new Game, typed commands), with a prefs file of its own.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each test instance gets its own prefs file, so saved values never carry over between tests.
	/// </summary>
	protected readonly string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pd_" + Guid.NewGuid().ToString("N"));
	protected Game g;
	protected RuntimePlatform platform = RuntimePlatform.LinuxPlayer;   // what the levels of LevelFromMap run on

	public void Dispose()
	{
		// The host is one static world, so it is reset after every test.
		Host.Reset();
		System.IO.File.Delete(prefs);
	}

	// Progress left by an earlier session (what the levels write when they end), saved in the prefs file.
	protected void Saved(params (string key, object value)[] entries)
	{
		// The reset clears what an earlier game left. Pointing the host at this file makes the
		// values below land in it.
		Host.Reset();
		Host.PrefsFile = prefs;
		foreach (var e in entries)
		{
			// The store call follows the runtime type, so 5000 written without f would be saved as
			// an int.
			if (e.value is int) PlayerPrefs.SetInt(e.key, (int)e.value);
			else if (e.value is float) PlayerPrefs.SetFloat(e.key, (float)e.value);
			else PlayerPrefs.SetString(e.key, (string)e.value);
		}
		// The values are written to disk so that the next Game reads them at start.
		PlayerPrefs.Save();
	}

	// Saved progress (levels 1..n-1 won, just back from a level) and more: the menu opens on the galaxy map; chunk n, Start.
	protected string LevelFromMap(int n, int seed, params (string key, object value)[] more)
	{
		List<(string, object)> saved = new List<(string, object)> { ("levels_finished", n - 1), ("exitedFromLevel", n - 1) };
		for (int i = 1; i < n; i++) saved.Add(("galaxy_map" + i, 1));
		saved.AddRange(more);
		Saved(saved.ToArray());
		g = new Game(prefs, seed, platform);
		Do("wait 8");
		Do("tap chunk" + n.ToString("00"));
		string atStart = Do("click Start");
		Assert.Equal(LevelScenes.SceneName(n), Host.SceneName);
		return atStart;
	}

	// Waits (at most maxSeconds) until the game is so.
	protected void WaitUntil(Func<bool> isSo, float maxSeconds, string what, float step = 0.5f)
	{
		// The state is checked before each wait, so the total waited can pass maxSeconds by less
		// than one step.
		for (float t = 0f; t < maxSeconds && !isSo(); t += step) Do("wait " + step);
		Assert.True(isSo(), what);
	}

	// Waits (at most maxSeconds) until the screen shows the text; a repeated log line ends in " | Nx".
	protected string WaitForText(string text, float maxSeconds)
	{
		string s = g.Screen();
		for (float t = 0f; t < maxSeconds && !s.Contains(text); t += 0.5f) s = Do("wait 0.5");
		Assert.True(s.Contains(text), text + " not shown by " + Time.time + ":\n" + s);
		return s;
	}

	// The screen shows a widget of that kind and text.
	protected static bool Has(string screen, string kind, string text)
	{
		// Newlines are escaped the same way the screen text shows them.
		return screen.Contains(kind + " \"" + text.Replace("\n", "\\n") + "\"");
	}

	// A command as typed; it must find what it names on the screen, and no script may throw.
	protected string Do(string command)
	{
		string screen = g.Do(command);
		// These prefixes are the game's reply when a command names nothing shown.
		Assert.False(screen.StartsWith("nothing on the screen") || screen.StartsWith("no object"), command + " -> " + screen);
		Assert.True(Host.Errors.Count == 0, command + " -> " + (Host.Errors.Count > 0 ? Host.Errors[0].ToString() : ""));
		return screen;
	}
}
