// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// A plain replacement with only the members that the game's scripts call; it is not Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; } = "";

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		public override int GetHashCode() => base.GetHashCode();

		internal Object Copy() => (Object)MemberwiseClone();

		public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

		/// <summary>
		/// This marks the root of whatever object it is given. Unity works only on root objects and
		/// logs a warning for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject.dontDestroy = true;

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, dontDestroy, asset;

		public Transform transform { get; }

		public GameObject(string name = "New Game Object") : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new RectTransform { gameObject = this };
			components.Add(transform);
			if (!asset) Engine.roots.Add(this);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal bool IsAsset => transform.root.gameObject.asset;

		public void SetActive(bool value)
		{
			active = value;
			if (value) Engine.Wake(this);
			else foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) b.onEnabled = false;
		}

		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T), true);

		internal Component Find(System.Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

		// Without asset files, a component that a prefab or scene would have held is added when first asked for.
		public T GetComponent<T>() where T : Component => (T)(Find(typeof(T)) ?? Engine.AddMissing(this, typeof(T)));

		/// <summary>
		/// If nothing is found, this adds the component to this object instead of returning null as
		/// Unity does.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault() ?? (T)Engine.AddMissing(this, typeof(T));

		/// <summary>
		/// Inactive descendants are searched too, where Unity's overload without includeInactive
		/// skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component => Descendants().SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToArray();

		internal IEnumerable<GameObject> Descendants()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
				foreach (GameObject d in child.gameObject.Descendants())
					yield return d;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

		public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 eulerAngles { get; set; }

		public Transform parent { get => parentTransform; set => SetParent(value); }

		public Transform root => parentTransform == null ? this : parentTransform.root;

		/// <summary>
		/// Only the parents' positions are added up. Unlike Unity, the parents' rotation and scale
		/// do not affect the world position.
		/// </summary>
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			Detach();
			parentTransform = newParent;
			if (newParent == null)
			{
				if (!gameObject.asset) Engine.roots.Add(gameObject);
			}
			else newParent.children.Add(this);
			position = world;
			if (gameObject.activeInHierarchy && !gameObject.IsAsset) Engine.Wake(gameObject);
		}

		internal void Detach()
		{
			if (parentTransform == null) Engine.roots.Remove(gameObject);
			else parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
