// value of bodyMovement.parentStatus while a body travels to its parent (0: it orbits it)
public static class buildStatus {
	/// <summary>
	/// Compared by name so callers need not repeat the literal 1.
	/// </summary>
	public const int built=1;
}
