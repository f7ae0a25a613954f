/*
 * Previews a level in the level-start popup. Ballistics levels get a miniature, slowly swaying
 * shape with its static obstacles and iron edges on the GUI sorting layer. Every other mode shows
 * the boss avatar instead, with the shape and shadow hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using miraTo;

public class LevelStartShowcase : MonoBehaviour {
	
	[Header("Linked Objects")]
	public BoundaryShape shape;
	public SpriteRenderer avatar;
	public GameObject shadow;
	
	public void Init (LevelData levelData, AssetManager assetManager) {
		// Every game mode other than Ballistics takes the boss branch below.
		if (levelData.settings.gameMode == GameMode.Ballistics) {
			// branch for general modes
			
			// hide boss avatar
			avatar.gameObject.SetActive(false);
			
			shape.gameObject.SetActive(true);
			shape.Init(null, assetManager, levelData, true);
			shape.shape.GetComponent<MeshRenderer>().sortingLayerName = Config.sortingLayerNameGUI;
			
			// obstacles -----------------------------------------------------------
			List<LevelObstacleData> obstacles = levelData.obstacles;
			if (obstacles != null) {
				for (int i=0; i<obstacles.Count; i++) {
					LevelObstacleData data = obstacles[i];
					// Obstacles that have path points move along a path, and are left out of the
					// preview; static ones whose prefab cannot be found are skipped too.
					if (data.pathData == null || data.pathData.points == null || data.pathData.points.Count == 0) {
						// static barrier
						GameObject prefab = assetManager.GetObstaclePrefab(data.type);
						if (prefab == null) {
							continue;
						}
						
						GameObject obsObj = Instantiate(prefab);
						Obstacle obs = obsObj.GetComponent<Obstacle>();
						// Receives the shape's obstacle container and fixed rotation; the null and
						// -1 arguments are passed as they stand.
						obs.Init(null, shape, shape.obstacleContainer, data.points.ToArray(), data.position, data.angle, MoveableRotateType.DoNotRotate, null, -1, -1);
						obs.shape.shape.GetComponent<MeshRenderer>().sortingLayerName = Config.sortingLayerNameGUI;
					}
				}
			}
			
			// init iron edges ---------------------------------------------------
			var points = levelData.shape.points;
			int pointCount = points.Count;
			for (int i=0; i<pointCount; i++) {
				// Each point of the Iron type creates an edge starting at that point's index.
				if (points[i].type == ShapePointType.Iron) {
					// create an iron edge
					GameObject prefab = assetManager.GetGameObject("Iron Edge");
					GameObject edgeObj = Instantiate(prefab);
					IronEdge edge = edgeObj.GetComponent<IronEdge>();
					edge.Init(null, shape, shape.ironEdgeContainer, i);
				}
			}
	        

			// Shrinks the shape to 20% of its current scale to fit the popup. It multiplies the
			// existing scale, so running Init twice on the same object would shrink it again.
			shape.transform.localScale *= 0.2f;
	        shape.transform.localRotation = Quaternion.Euler(0, -15, 0);

	        TweenParms p = new TweenParms();
	        // Swings between -15 and +15 degrees around Y every 3 s, endlessly, because Yoyo
	        // reverses direction on each loop.
	        HOTween.To(shape.transform, 3, p.Prop("localRotation", Quaternion.Euler(0, 15, 0)).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));

	        shadow.SetActive(true);
	    } else {
	        // branch for boss mode
	        avatar.gameObject.SetActive(true);
	        // The sprite is looked up by name, built from the boss type's string form.
	        avatar.sprite = assetManager.GetSprite("Boss Avatar - " + levelData.boss.type);
	        
	        shape.gameObject.SetActive(false);

	        shadow.SetActive(false);
	    }
	}
}
