// status value projectile.cs compares bodyMovement.parentStatus with (1, as the twin line in ion_pulsar.cs)
public static class buildStatus {
	public const int built=1;
}
