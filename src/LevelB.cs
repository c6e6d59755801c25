// level constants
public static class LevelB {
	public const int numResTypes=4; //steel, hydrogen, silicon, uranium
}
