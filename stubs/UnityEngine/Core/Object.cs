// Stand-in for the Unity engine's runtime: the base engine object (name, null once destroyed, Instantiate, Destroy, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) => (object)o == null || o.destroyed;

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) => (object)a == null || (object)b == null ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, false, default(Vector3), default(Quaternion));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, true, position, rotation);

		// Destroyed at the end of the frame (or once `t` seconds of scaled time have passed).
		public static void Destroy(Object obj, float t = 0f) { if (!Dead(obj)) Host.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) obj.Kill(); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			go.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Host.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Host.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components) if (c is T t) found.Add(t);
			return found.ToArray();
		}

		internal virtual void Kill() { destroyed = true; }

		// Copies a GameObject (or a component's GameObject) with its children and components; fields that point
		// inside the copied hierarchy are pointed at the matching copy. Other objects are copied field by field.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				// Here an object that is neither a GameObject nor a component is a shallow
				// memberwise copy, so its reference fields still point at the original's objects;
				// Unity copies such an object through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			if (place) { root.transform.localPosition = position; root.transform.localRotation = rotation; }
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			if (root.activeInHierarchy) Host.Propagate(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var c = new GameObject(g.name) { tag = g.tag, layer = g.layer };
			c.activeSelfField = g.activeSelf;
			Transform from = g.transform, to = c.transform;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			if (parent != null) to.Link(parent);
			map[g] = c; map[from] = to;
			foreach (Component comp in g.components) {
				if (comp is Transform) continue;
				var nc = (Component)New(comp.GetType());
				if (comp is Behaviour b) ((Behaviour)nc).enabledField = b.enabled;
				c.Attach(nc);
				map[comp] = nc;
			}
			foreach (Transform child in from.children) CopyTree(child.gameObject, to, map);
			return c;
		}

		// Engine-side holders (namespace UnityEngine...) copy all their fields; scripts copy their serialized fields
		// (public or [SerializeField], of a serializable type), the rest keeps the constructor's values.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((t.Namespace ?? "").StartsWith("UnityEngine") || Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static bool Serialized(FieldInfo f) =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType);

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy here, whereas Unity's serializer gives a null
			// field of a serializable class a new instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a) {
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType) {
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			if (v.GetType().IsValueType || depth >= 7 || !Serializable(v.GetType())) return v;
			object copy = New(v.GetType());
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// A new instance through its parameterless constructor, or a blank one when it has none.
		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
		}
	}
}
