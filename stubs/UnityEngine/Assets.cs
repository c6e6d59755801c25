// Stand-in for the Unity engine: assets (Texture, Texture2D, Font, Flare, Material, AudioClip).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture
	{
		readonly int w, h;
		Color[] pixels;

		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height)
		{
			w = width > 0 ? width : 1;
			h = height > 0 ? height : 1;
			pixels = new Color[w * h];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			Color[] p = (Color[])pixels.Clone();   // copy on write: clones never share pixels
			p[y * w + x] = color;
			pixels = p;
		}

		public void Apply() { }
	}

	public class Font : Object { }

	public class Flare : Object { }

	public class AudioClip : Object
	{
		public float length { get; } = 1f;   // seconds
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }

		// Replaced, never edited in place, so a copied Material never shares colours with its source.
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string propertyName, Color color)
		{
			Dictionary<string, Color> c = new Dictionary<string, Color>(colors);
			c[propertyName] = color;
			colors = c;
		}

		// Host/test side: the colour last set for that property (default: clear black).
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : default(Color);
		}

		// A copy of this material (the per-renderer instance of Renderer.material).
		internal Material Copy(string newName)
		{
			return new Material { name = newName, mainTexture = mainTexture, colors = colors };
		}
	}
}
