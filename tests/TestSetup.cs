using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started as the program starts it (new Game, typed commands), with a prefs file of its own.
public abstract class GameTest : System.IDisposable
{
	protected readonly string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pd_" + System.Guid.NewGuid().ToString("N"));
	protected PlanetsDefense.Game g;

	public void Dispose()
	{
		UnityEngine.Host.Reset();
		System.IO.File.Delete(prefs);
	}

	// The screen shows a widget of that kind and text.
	protected static bool Has(string screen, string kind, string text)
	{
		return screen.Contains(kind + " \"" + text.Replace("\n", "\\n") + "\"");
	}

	// A command as typed; it must find what it names on the screen, and no script may throw.
	protected string Do(string command)
	{
		string screen = g.Do(command);
		Assert.False(screen.StartsWith("nothing on the screen") || screen.StartsWith("no object"), command + " -> " + screen);
		Assert.True(UnityEngine.Host.Errors.Count == 0, command + " -> " + (UnityEngine.Host.Errors.Count > 0 ? UnityEngine.Host.Errors[0].ToString() : ""));
		return screen;
	}
}
