// Stand-in for the Unity engine: lights and effects (Light, LensFlare, ParticleSystem, GUITexture).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public Flare flare { get; set; }
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public void Play() { }
		public void Stop() { }
	}

	// Legacy screen overlay: transform.position is in viewport units (0..1, z = draw order), localScale the size.
	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
	}
}
