// Stand-in for the Unity engine's runtime: game objects, their components, activity and messages sent by method name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true, asset, keep;

		public GameObject(string name) : this(name, false) { }

		// An asset (a loaded prefab) lives outside the scene: never active, found or unloaded.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			Attach(new Transform());
			if (!asset) Host.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
		/// is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any number is kept as the layer here, whereas Unity accepts only layers 0 to 31 and logs
		/// an error for other values.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !asset && !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool before = activeInHierarchy;
			activeSelfField = value;
			if (activeInHierarchy != before) Host.Propagate(this, !before);
		}

		public static GameObject Find(string name)
		{
			// Only each object's own name is compared, so a name with slashes never matches here,
			// unlike Unity, where such a name is read as a path through the hierarchy.
			foreach (GameObject go in Host.objects) if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in r.types) if (GetComponent(needed) == null) AddComponent(needed);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b) Host.Activate(b);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is Transform t) transform = t;
			if (c is MonoBehaviour b) Host.behaviours.Add(b);
		}

		Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			foreach (Component c in components) if (c is T t) return t;
			foreach (Transform child in transform.children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// Calls the named method on every script of the object (inactive objects get nothing).
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (Deliver(methodName, value) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			int n = 0;
			for (Transform t = transform; t != null; t = t.parent) n += t.gameObject.Deliver(methodName, value);
			if (n == 0 && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (Broadcast(methodName, value) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		int Broadcast(string methodName, object value)
		{
			int n = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray()) n += child.gameObject.Broadcast(methodName, value);
			return n;
		}

		int Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return 0;
			int n = 0;
			foreach (Component c in components.ToArray()) {
				var mi = c is MonoBehaviour ? Host.FindMethod(c.GetType(), methodName, 1) : null;
				if (mi == null) continue;
				n++;
				Host.Run(mi, c, mi.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return n;
		}

		internal override void Kill()
		{
			if (destroyed) return;
			foreach (Component c in components.ToArray()) if (!(c is Transform)) c.Kill();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
			transform.Link(null);
			destroyed = transform.destroyed = true;
			Host.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

		internal override void Kill()
		{
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour b) { if (value) Host.Activate(b); else Host.Deactivate(b, false); }
			}
		}
	}
}
