/*
 * Scene component that serves assets assigned in the inspector, looked up by name or by a type
 * enum through linear scans of serialized lists. Awake publishes the component as a static
 * instance and, for every entry marked cache, instantiates and destroys one copy. Lookups return
 * the first matching entry or null; materials come back as new copies, while the other assets are
 * returned as the shared objects. Dispose, which also runs on destroy, clears the instance and
 * sets every list to null, so no lookup may run after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AssetManager : MonoBehaviour
{
	[Serializable]
	public class GameObjectAsset
	{
		public string name;
		public GameObject obj;
		public bool cache;
	}
	
	[Serializable]
	public class SpriteAsset
	{
		public string name;
		public Sprite obj;
	}
	
	[Serializable]
	public class Texture2DAsset
	{
		public string name;
		public Texture2D obj;
	}
	
	[Serializable]
	public class MaterialAsset
	{
		public string name;
		public Material obj;
	}
	
	[Serializable]
	public class StarAsset
	{
		public StarType type;
		public GameObject obj;
		public bool cache;
	}
	
	[Serializable]
	public class ObstacleAsset
	{
		public ObstacleType type;
		public GameObject obj;
	}
	
	[Serializable]
	public class BonusAsset
	{
		public BonusType type;
		public GameObject obj;
	}
	
	[Serializable]
	public class BossAsset
	{
		public BossType type;
		public GameObject obj;
	}
	
	/// <summary>
	/// Set in Awake and cleared in Dispose; the public setter lets other code replace it.
	/// </summary>
	private static AssetManager _instance;
	public static AssetManager Instance {
		get {
			return _instance;
		}
		set {
			_instance = value;
		}
	}
	
	[SerializeField]
	private List<GameObjectAsset> gameObjects;
	[SerializeField]
	private List<SpriteAsset> sprites;
	[SerializeField]
	private List<Texture2DAsset> textures;
	[SerializeField]
	private List<MaterialAsset> materials;
	[SerializeField]
	private List<StarAsset> stars;
	[SerializeField]
	private List<ObstacleAsset> obstacles;
	[SerializeField]
	private List<BonusAsset> bonuses;
	[SerializeField]
	private List<BossAsset> bosses;
	
	/// <summary>
	/// Only the gameObjects and stars lists have a cache flag; each flagged entry gets one copy
	/// created and then destroyed.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		
		foreach (GameObjectAsset item in gameObjects) {
			if (item.cache) {
				CacheGameObject(item.obj);
			}
		}
		foreach (StarAsset item in stars) {
			if (item.cache) {
				CacheGameObject(item.obj);
			}
		}
	}
	
	public GameObject GetGameObject(string name)
	{
		return FindGameObject(name);
	}
	
	private GameObject FindGameObject(string name)
	{
		foreach (GameObjectAsset item in gameObjects) {
			if (item.name == name) {
				return item.obj;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Looks up by name; an unknown name is logged as an error and nothing is instantiated.
	/// </summary>
	public void CacheGameObject(string name)
	{
		GameObject gameObject = FindGameObject(name);
		if (gameObject != null) {
			CacheGameObject(gameObject);
		} else {
			Debug.LogError("Cache: Object not found - " + name);
		}
	}
	
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the copy exists in the scene until
	/// then.
	/// </summary>
	private void CacheGameObject(GameObject gameObject)
	{
		GameObject tempObject = Instantiate(gameObject);
		Destroy(tempObject);
	}
	
	public Sprite GetSprite(string name)
	{
		foreach (SpriteAsset item in sprites) {
			if (item.name == name) {
				return item.obj;
			}
		}
		return null;
	}
	
	public Texture2D GetTexture2D(string name)
	{
		foreach (Texture2DAsset item in textures) {
			if (item.name == name) {
				return item.obj;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Each call returns a new Material instance, so changes to it leave the shared asset untouched
	/// and the caller owns the copy.
	/// </summary>
	public Material GetMaterial(string name)
	{
		foreach (MaterialAsset item in materials) {
			if (item.name == name) {
				return Instantiate(item.obj);
			}
		}
		return null;
	}
	
	public GameObject GetStarPrefab(StarType type)
	{
		return FindStar(type);
	}
	
	private GameObject FindStar(StarType type)
	{
		foreach (StarAsset item in stars) {
			if (item.type == type) {
				return item.obj;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same as the by-name variant, but finds the prefab by star type and logs the type name when
	/// it is missing.
	/// </summary>
	public void CacheStar(StarType type)
	{
		GameObject gameObject = FindStar(type);
		if (gameObject != null) {
			CacheGameObject(gameObject);
		} else {
			Debug.LogError("Cache: Object not found - " + type.ToString());
		}
	}
	
	public GameObject GetObstaclePrefab(ObstacleType type)
	{
		foreach (ObstacleAsset item in obstacles) {
			if (item.type == type) {
				return item.obj;
			}
		}
		return null;
	}
	
	public GameObject GetBonusPrefab(BonusType type)
	{
		foreach (BonusAsset item in bonuses) {
			if (item.type == type) {
				return item.obj;
			}
		}
		return null;
	}
	
	public GameObject GetBossPrefab(BossType type)
	{
		foreach (BossAsset item in bosses) {
			if (item.type == type) {
				return item.obj;
			}
		}
		return null;
	}
	
	void OnDestroy()
	{
		Dispose();
	}

	public void Dispose()
	{
		_instance = null;
	
		gameObjects = null;
		sprites = null;
		textures = null;
		materials = null;
		stars = null;
		obstacles = null;
		bonuses = null;
		bosses = null;
	}
}
