// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public Renderer renderer { get { return go == null ? null : go.GetComponent<Renderer>(); } }
		public Animation animation { get { return go == null ? null : go.GetComponent<Animation>(); } }

		// A component's name is its GameObject's name.
		public override string name
		{
			get { return go == null ? base.name : go.name; }
			set { if (go == null) base.name = value; else go.name = value; }
		}

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool on = true;

		// Turned off, a script of the scene gets OnDisable.
		public bool enabled
		{
			get { return on; }
			set { bool was = on; on = value; if (was && !value) Host.Disabled(this); }
		}
	}

	// Base of the game's scripts. Awake, Start, Update, OnGUI, OnDisable and OnDestroy are called by name (see Host).
	public class MonoBehaviour : Behaviour
	{
	}
}
