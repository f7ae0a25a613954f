/*
 * Pools slash ray effects and warning dashlines. Init must run first: it creates four rays of the
 * default type and two dashlines, all inactive. The Show methods take the first inactive item that
 * fits, activate it and set it up; if none is free they create a new one and add it, so a pool
 * grows with demand and never shrinks. Items return to the pool by deactivating themselves when
 * their animations finish, as SlashRay and SlashDashline do.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlashLineController : MonoBehaviour 
{
	/// <summary>
	/// These are only starting pool sizes; more items are added when all are busy.
	/// </summary>
	private const int rayGenerateCount = 4;
	private const int dashlineGenerateCount = 2;

	[Header("Linked Objects")] 
	public Transform rootFxContainer;
	[Header("Prefabs")]
	public GameObject normalSlashPrefab;
	public GameObject powerSlashPrefab;
	public GameObject midBossPrefab;
	public GameObject hiBossPrefab;
	[Header("Materials")]
	public Material dashlineMaterial;
	
	private List<SlashRay> rays;
	private List<SlashDashline> dashlines;
	/// <summary>
	/// Depth shared by the rays and, through their own offset, the dashlines.
	/// </summary>
	private float rayZ;
	
	private Transform shapeFxContainer;
	
	public void Init(SlashType defaultSlashType, float slashRayZ, Transform fxContainerOnShape) 
	{
		rayZ = slashRayZ;
		
		shapeFxContainer = fxContainerOnShape;
				
		//Create Slash Fx
		rays = new List<SlashRay>(rayGenerateCount);
		for (int i=0; i<rayGenerateCount; i++) 
		{
			var ray = CreateSlashRay(defaultSlashType);
			var gameObject = ray.gameObject;
			gameObject.SetActive(false);	
			rays.Add(ray);
		}
		
		//Create Dashlines
		dashlines = new List<SlashDashline>(dashlineGenerateCount);
		for (int i=0	; i<dashlineGenerateCount; i++) 
		{
			var dashline = CreateDashline();
			dashline.gameObject.SetActive(false);
			dashlines.Add(dashline);
		}
	}
	
	public void ShowSlashRay(SlashType type, Vector2 point1, Vector2 point2) 
	{		
		var ray = GetSlashRay(type);
		ray.Init(point1, point2);
	}
	
	private SlashRay GetSlashRay(SlashType type) 
	{
		//find idle ray
		var countRays = rays.Count;
		for (int i=0; i<countRays; i++) 
		{
			var ray = rays[i];
			var gameObject = ray.gameObject;
			// A ray must also match the type, since each type comes from its own prefab; a type
			// not yet in the pool always builds a new ray.
			if (gameObject.activeSelf == false && ray.type == type) 
			{
				gameObject.SetActive(true);
				return ray;
			}
		}
		
		// Created when no idle ray of this type exists, then kept so later calls can reuse it.
		var newRay = CreateSlashRay(type);

		rays.Add(newRay);
		return newRay;
	}
	
	private SlashRay CreateSlashRay(SlashType type) 
	{	
		GameObject rayPrefab = null;
		// Each slash type maps to its own prefab field.
		if (type == SlashType.NormalSlash) 
		{
			rayPrefab = normalSlashPrefab;
		}
		else if (type == SlashType.PowerSlash) 
		{
			rayPrefab = powerSlashPrefab;
		}
		else if (type == SlashType.BossMid) 
		{
			rayPrefab = midBossPrefab;
		}
		else if (type == SlashType.BossHi) 
		{
			rayPrefab = hiBossPrefab;
		}
		
		var go = Instantiate(rayPrefab);
		go.name = "Slash Fx - " + type;
		// Rays hang under the root container, while dashlines go under the shape's container.
		go.transform.parent = rootFxContainer;
		
		var ray = go.GetComponent<SlashRay>();
		// The depth is set before Init, which uses it to place the ray.
		ray.z = rayZ;
		
		return ray;
	}
	
	public void ShowWarningLine(Vector2 point1, Vector2 point2) 
	{
		SlashDashline dashline = GetSlashDashline();
		dashline.Warning(point1, point2);
	}
	
	private SlashDashline GetSlashDashline() 
	{
		//find idle dashline
		var countDashlines = dashlines.Count;
		for (int i=0; i<countDashlines; i++) 
		{
			var dashline = dashlines[i];
			var gameObject = dashline.gameObject;
			// Every dashline is alike, so any inactive one will do.
			if (gameObject.activeSelf == false) 
			{
				gameObject.SetActive(true);
				return dashline;
			}
		}
		
		var newDashline = CreateDashline();
		dashlines.Add(newDashline);
		return newDashline;
	}
	
	private SlashDashline CreateDashline() 
	{
		var dashline = new SlashDashline(rayZ, dashlineMaterial);
		var gameObject = dashline.gameObject;
		gameObject.name = "Slash Dashline";
		// Parented to the shape's effects container rather than the root one.
		gameObject.transform.parent = shapeFxContainer;
		return dashline;
	}

	private void Reset() 
	{
	}

	#region MonoBehaviour Methods

	void OnEnable () 
	{
		EventManager.OnGameReset += Reset;
	}
	
	void OnDisable () 
	{
		UnregisterEvents();
	}
	
	void OnDestroy () 
	{
		UnregisterEvents();
	}
	
	private void UnregisterEvents () 
	{
		EventManager.OnGameReset -= Reset;
	}

	#endregion

	#region Dispose Pattern

	/// <summary>
	/// Drops every reference, so the Show methods need Init to be called again to rebuild the
	/// lists.
	/// </summary>
	public void Dispose() 
	{
		rays = null;
		dashlines = null;
		rayZ = 0;		
		shapeFxContainer = null;
		rootFxContainer = null;
		normalSlashPrefab = null;
		powerSlashPrefab = null;
		midBossPrefab = null;
		hiBossPrefab = null;
		dashlineMaterial = null;
	}

	#endregion
}
