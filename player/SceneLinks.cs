using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The generic part of scene building: objects with blank art, prefabs, and the links a scene file
/// stores. A scene's objects start (Awake, OnEnable) once all of them are linked, as in the engine.
/// </summary>
public static partial class Scenes
{
	const int MaxDepth = 4;

	static readonly List<GameObject> roots = new List<GameObject>();
	static readonly List<Component> built = new List<Component>();
	static readonly Sprite blank = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
	static readonly Material spriteMaterial = new Material { name = "Sprites-Default" };

	/// <summary>
	/// A root object of the scene, holding T and then the other components; inactive until Activate.
	/// </summary>
	static T Root<T>(string name, params Type[] more) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		var c = (T)Add(go, typeof(T));
		foreach (Type t in more)
		{
			Add(go, t);
		}
		return c;
	}

	/// <summary>
	/// A child object with art, at that local position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 position = default(Vector3))
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localScale = Vector3.one;
		Art(go);
		return go;
	}

	/// <summary>
	/// The art: a renderer showing a blank sprite one unit wide.
	/// </summary>
	static SpriteRenderer Art(GameObject go)
	{
		SpriteRenderer art = go.AddComponent<SpriteRenderer>();
		art.sprite = blank;
		art.sharedMaterial = spriteMaterial;
		return art;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return (T)Add(go, typeof(T));
	}

	/// <summary>
	/// Adds a component; buttons get the box collider they read in Start and that touches pick.
	/// </summary>
	static Component Add(GameObject go, Type type)
	{
		if (typeof(Button).IsAssignableFrom(type) || typeof(SpriteButton).IsAssignableFrom(type))
		{
			go.AddComponent<BoxCollider2D>();
		}
		var c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
		built.Add(c);
		return c;
	}

	/// <summary>
	/// A prefab (outside the scene, with art) holding the component, set up and linked once and reused.
	/// </summary>
	static Component Prefab(string name, Type type, Action<Component> setup = null)
	{
		GameObject go = Resources.Load<GameObject>("Prefabs/" + name);
		Component found = Get(go, type);
		if (found != null)
		{
			return found;
		}
		int from = built.Count;
		Component c = type == typeof(SpriteRenderer) ? Art(go) : Add(go, type);
		if (!(c is SpriteRenderer))
		{
			Art(go);
		}
		setup?.Invoke(c);
		LinkBuilt(from);
		return c;
	}

	static T Prefab<T>(string name, Action<T> setup = null) where T : Component
	{
		return (T)Prefab(name, typeof(T), c => setup?.Invoke((T)c));
	}

	/// <summary>
	/// Links everything added since the scene began, then starts the root objects in the order made.
	/// </summary>
	static void Activate()
	{
		LinkBuilt(0);
		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
		roots.Clear();
	}

	static void LinkBuilt(int from)
	{
		for (int i = from; i < built.Count; i++)
		{
			Link(built[i], 0);
		}
		built.RemoveRange(from, built.Count - from);
	}

	/// <summary>
	/// The button sends On_ButtonUp(button), or the given method, to the receiver.
	/// </summary>
	static void Send(Button button, string buttonName, GameObject receiver, string upMethod = null)
	{
		button.buttonName = button.name = buttonName;
		button.useBroadcast = true;
		button.receiverGameObject = receiver;
		button.useSpecificalMethod = upMethod != null;
		button.upMethodName = upMethod ?? "";
		button.downMethodName = "";
	}

	/// <summary>
	/// Runs the script's setup, then fills its unset links (public or [SerializeField] fields of a
	/// Component type, GameObject, Sprite or Material, and arrays and lists of them). A script held by an ancestor or
	/// by a root object of the scene is linked to (a prefab links only its own objects); anything else gets
	/// a fresh child holding it. Null arrays and lists get their size from `counts` (else none). Buttons
	/// made here send to the linking script and are named after their field.
	/// </summary>
	static void Link(Component c, int depth)
	{
		if (!(c is MonoBehaviour) || depth > MaxDepth)
		{
			return;
		}
		Action<Component> setup;
		if (setups.TryGetValue(c.GetType(), out setup))
		{
			setup(c);
		}
		int buttons = 0;
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly
					|| f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.StartsWith("receiver"))
				{
					continue;
				}
				Type element = f.FieldType.IsArray ? f.FieldType.GetElementType()
					: f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
				if (element != null)
				{
					var list = (IList)f.GetValue(c);
					if (list == null)
					{
						int count;
						counts.TryGetValue(c.GetType().Name + "." + f.Name, out count);
						list = (IList)Activator.CreateInstance(f.FieldType, f.FieldType.IsArray ? new object[] { count } : null);
						for (int i = 0; !f.FieldType.IsArray && i < count; i++)
						{
							list.Add(null);
						}
						f.SetValue(c, list);
					}
					for (int i = 0; Linkable(element) && i < list.Count; i++)
					{
						if (list[i] as UnityEngine.Object == null)
						{
							list[i] = Resolve(c, f.Name + " " + (i + 1), element, depth, ref buttons);
						}
					}
				}
				else if (Linkable(f.FieldType) && f.GetValue(c) as UnityEngine.Object == null)
				{
					object v = Resolve(c, f.Name, f.FieldType, depth, ref buttons);
					if (v != null)
					{
						f.SetValue(c, v);
					}
				}
			}
		}
	}

	static Component Get(GameObject go, Type type)
	{
		return (Component)typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
	}

	static bool Linkable(Type t)
	{
		return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(Material) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
	}

	static object Resolve(Component owner, string field, Type type, int depth, ref int buttons)
	{
		if (type == typeof(Sprite) || type == typeof(Material))
		{
			return type == typeof(Sprite) ? (object)blank : new Material { name = field };
		}
		bool script = typeof(MonoBehaviour).IsAssignableFrom(type) && type.Namespace == null;
		GameObject top = owner.gameObject;
		for (Transform p = owner.transform.parent; p != null; p = p.parent)
		{
			top = p.gameObject;
			Component up = script ? Get(p.gameObject, type) : null;
			if (up != null)
			{
				return up;
			}
		}
		bool inScene = roots.Contains(top);
		foreach (GameObject root in roots)
		{
			Component held = Get(root, type);
			if (held != null && script)
			{
				return inScene ? held : null;
			}
		}
		bool button = typeof(Button).IsAssignableFrom(type);
		Vector3 position = button ? new Vector3(buttons % 2 == 0 ? -1.4f : 1.4f, 3.5f - 0.8f * buttons++, 0f) : Vector3.zero;
		GameObject go = Make(field, owner.transform, position);
		if (type == typeof(GameObject))
		{
			return go;
		}
		Component c = type.IsAssignableFrom(typeof(SpriteRenderer)) ? go.GetComponent<SpriteRenderer>() : type == typeof(Transform) ? go.transform : Add(go, type);
		built.Remove(c);
		if (button)
		{
			string name;
			Send((Button)c, buttonNames.TryGetValue(owner.GetType().Name + "." + field, out name) ? name : ButtonName(field), owner.gameObject);
		}
		Link(c, depth + 1);
		return c;
	}

	/// <summary>
	/// "btnPlay" and "buttonPlay" give "Play", "CDKeyButton" gives "CDKey".
	/// </summary>
	static string ButtonName(string field)
	{
		string name = field.StartsWith("btn") ? field.Substring(3) : field.StartsWith("button") ? field.Substring(6)
			: field.EndsWith("Button") ? field.Substring(0, field.Length - 6) : field;
		return name.Length == 0 ? field : char.ToUpperInvariant(name[0]) + name.Substring(1);
	}
}
