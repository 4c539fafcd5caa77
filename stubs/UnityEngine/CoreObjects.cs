// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform. A plain object tree with the engine's lifecycle
// (Awake/OnEnable/OnDisable/OnDestroy, driven by Core), coroutines, SendMessage and Instantiate
// (a copy of the tree with its fields, references inside the tree remapped). No rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Models the engine's objects as plain C# objects in a tree: each GameObject owns a component
	/// list headed by its Transform, every lifecycle change (enable, activate, add, destroy, clone)
	/// is passed on to Core, and component lookups skip anything marked destroyed.
	/// </summary>
	public class Object
	{
		static int lastId;
		int instanceId = ++lastId;
		string objectName;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
		}

		/// <summary>A destroyed object equals null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other == null ? this == null : ReferenceEquals(this, other); }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroyed at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj, float t = 0f) { Core.DestroyLater(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { Core.DestroyLater(obj, t); }
		public static void DestroyImmediate(Object obj) { Core.DestroyNow(obj, true); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) Core.SetKept(go.transform.root.gameObject, true);
		}

		public static Object Instantiate(Object original) { return Core.Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Core.Clone(original, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Core.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Core.Clone(original, parent); }

		internal Object ShallowCopy()
		{
			var o = (Object)MemberwiseClone();
			o.instanceId = ++lastId;
			o.destroyed = false;
			return o;
		}
	}

	public class Component : Object
	{
		internal bool awoken, started, live;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; Core.Refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Core.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			var method = Core.FindMethod(GetType(), methodName, 0);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Core.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) { Core.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Core.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Core.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Core.StopCoroutines(this, c => true); }

		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		internal bool kept;    // in the DontDestroyOnLoad scene
		internal bool asset;   // a Resources asset put there by the host: outside every scene

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			t.gameObject = this;
			transform = t;
			this.components.Add(t);
			Core.objects.Add(this);
			foreach (var type in components)
				if (type != typeof(Transform) && type != typeof(RectTransform))
					AddComponent(type);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return ActiveChain && !transform.root.gameObject.asset && !destroyed; } }

		internal bool ActiveChain
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.ActiveChain); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Core.RefreshTree(this);
		}

		internal void ActivateQuiet() { active = true; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
				return transform;
			}
			var c = AddComponentQuiet(componentType);
			Core.Refresh(c);
			return c;
		}

		internal Component AddComponentQuiet(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal void ReplaceTransform(Transform t)
		{
			var old = transform;
			t.gameObject = this;
			t.CopyFrom(old);
			components[components.IndexOf(old)] = t;
			transform = t;
			old.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
				if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var go in Core.Tree(this))
				if (includeInactive || go.ActiveChain)
					foreach (var c in go.components)
						if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public void SendMessage(string methodName) { Core.SendMessage(this, methodName, false, null); }
		public void SendMessage(string methodName, object value) { Core.SendMessage(this, methodName, true, value); }
	}

	/// <summary>Plain stored local values; the world position is the sum of the local positions
	/// up the tree (no rotation or scale is applied).</summary>
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		internal void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localScale = other.localScale;
			localRotation = other.localRotation;
			parentTransform = other.parentTransform;
			children.AddRange(other.children);
			foreach (var child in children) child.parentTransform = this;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add(this);
				Core.SetKept(gameObject, parent.root.gameObject.kept);
			}
			if (worldPositionStays) position = world;
			Core.RefreshTree(gameObject);
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			// The stub stores the given value as the local rotation even under a rotated parent,
			// unlike Unity, which converts a world rotation into the parent's space.
			set { localRotation = value; }
		}

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Only direct children are matched, by exact name; Unity also accepts a path such as "a/b"
		/// that descends through several levels.
		/// </summary>
		public Transform Find(string n)
		{
			foreach (var child in children)
				if (child.name == n) return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// These two are stored values only, tied to neither localPosition nor any layout, whereas
		/// in Unity setting anchoredPosition moves the rect's local position.
		/// </summary>
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
