/*
 * Defines the serializable level model and reads and writes it as compact XML with short tag
 * names. The LevelData XmlNodeList constructor sends each child element to the matching section
 * type's XmlNodeList constructor. LevelData.GetXMLString joins each section's GetXMLString output
 * inside one <level> element. Each type has a Clone that copies its sections through their own
 * Clone methods and builds new lists. Stars, pods and obstacles share LevelObjectData for position
 * and an optional path. Obstacles also keep a cached world-space outline derived from their local
 * points, angle and position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Globalization;
using System.Xml;

using Ixtefen;
using miraTo;

/// <summary>
/// The root of a level. stars has two slots: index 0 is saved as &lt;stars&gt; and serves Casual,
/// and index 1 is saved as &lt;stars_n&gt; and serves the other modes. Either slot may be null. The
/// XML constructor leaves a section null when its element is absent.
/// </summary>
[Serializable]
public class LevelData {

	public string name;
	public int setId;

	public LevelSettings settings;
	public LevelShapeData shape;

	public LevelBossData boss;

	public List<LevelBonusData> bonuses = new List<LevelBonusData>();
	public List<LevelStarData>[] stars = new List<LevelStarData>[2];
	public List<LevelObstacleData> obstacles;
	public List<LevelElectricPodData> electricPods;

	public bool isDisabled;

	/// <summary>
	/// name, stars, obstacles and electricPods stay null here, while settings, shape and boss get
	/// fresh defaults.
	/// </summary>
	public LevelData() {
		name = null;
		settings = new LevelSettings();

		shape = new LevelShapeData();

		// A new level gets every bonus type except None, each enabled with a value of 0.25.
		foreach (BonusType bonusType in Enum.GetValues(typeof(BonusType))) {
			if (bonusType != BonusType.None) {
				bonuses.Add(new LevelBonusData(bonusType, 0.25f, true));
			}
		}

		boss = new LevelBossData();
	}

	/// <summary>
	/// Reads the children of a &lt;level&gt; element in any order and ignores unknown names. Only
	/// the field initializer runs here, so bonuses starts empty and ends up holding just the listed
	/// bonuses, each enabled. A repeated &lt;stars&gt; or &lt;stars_n&gt; appends to its list,
	/// while a repeated &lt;obs&gt; or &lt;epods&gt; replaces it.
	/// </summary>
	public LevelData(XmlNodeList xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			// Name
			if (nodeName == "name") {
				name = node.InnerText;
			}

			// Disabled
			if (nodeName == "disabled") {
				// The <disabled> element only needs to be present; its content is not read.
				isDisabled = true;

			// Simple Level Id
			} else if (nodeName == "sId") {	// Simple Id
				setId = int.Parse(node.InnerText);

			// Settings
			} else if (nodeName == "settings") {
				settings = new LevelSettings(node.ChildNodes);

			// Shape
			} else if (nodeName == "shape") {
				shape = new LevelShapeData(node.ChildNodes);

			// Stars (Standard)
			} else if (nodeName == "stars") {
				if (stars[0] == null) {
					stars[0] = new List<LevelStarData>();
				}
				// Names come from the star's position in the element, so the third child becomes
				// "Star 3"; names are never read from XML.
				int starCount = 0;
				foreach (XmlNode starNode in node.ChildNodes) {
					LevelStarData starData = new LevelStarData(starNode.ChildNodes);
					starData.name = "Star " + (++starCount);
					stars[0].Add(starData);
				}

			// Stars (Normal)
			} else if (nodeName == "stars_n") {
				if (stars[1] == null) {
					stars[1] = new List<LevelStarData>();
				}
				int starCount = 0;
				foreach (XmlNode starNode in node.ChildNodes) {
					LevelStarData starData = new LevelStarData(starNode.ChildNodes);
					starData.name = "Star " + (++starCount);
					stars[1].Add(starData);
				}

			// Obstacles
			} else if (nodeName == "obs") {
				obstacles = new List<LevelObstacleData>();
				int obsCount = 0;
				foreach (XmlNode obsNode in node.ChildNodes) {
					LevelObstacleData obsData = new LevelObstacleData(obsNode.ChildNodes);
					obsData.name = "Obstacle " + (++obsCount);
					// Builds the cached world outline now that the parsed points, angle and
					// position are all set.
					obsData.UpdateDrawPoints();
					obstacles.Add(obsData);
				}

			} else if (nodeName == "epods") {
				electricPods = new List<LevelElectricPodData>();
				int podCount = 0;
				foreach (XmlNode obsNode in node.ChildNodes) {
					LevelElectricPodData podData = new LevelElectricPodData(obsNode.ChildNodes);
					podData.name = "Pod " + (++podCount);
					electricPods.Add(podData);
				}

			// Boss
			} else if (nodeName == "boss") {
				boss = new LevelBossData(node.ChildNodes);

			// Bonus
			} else if (nodeName == "bonus") {
				// <bonus> holds flat pairs of type number and value. For example, "2,0.5,4,0.25"
				// adds type 2 at 0.5 and type 4 at 0.25. An odd number of entries makes parts[i +
				// 1] go out of range.
				string bonusStr = node.InnerText;
				string[] parts = bonusStr.Split(',');
				for (int i = 0; i < parts.Length; i += 2) {
					bonuses.Add(new LevelBonusData((BonusType)(int.Parse(parts[i])), float.Parse(parts[i + 1], CultureInfo.InvariantCulture), true));
				}
			}
		}
	}

	// Object manipulation
	public LevelData Clone() {
		// Starts from a fresh LevelData, which is why its default bonus list is cleared below
		// before copying. A name "Level 5" becomes "Level 5 Clone", and an empty name becomes
		// null.
		LevelData levelData = new LevelData();
		levelData.name = string.IsNullOrEmpty(name) ? null : name + " Clone";
		levelData.setId = setId;

		levelData.settings = settings.Clone();
		levelData.shape = shape.Clone();

		// When boss is null, the copy keeps the new LevelBossData from the parameterless
		// constructor.
		if (boss != null) {
			levelData.boss = boss.Clone();
		}

		levelData.bonuses.Clear();
		foreach (LevelBonusData bonusData in bonuses) {
			levelData.bonuses.Add(bonusData.Clone());
		}

		// A null star slot stays null on the copy, whose stars array is the fresh two-slot array
		// from the field initializer.
		for (int i = 0; i < stars.Length; i++) {
			if (stars[i] != null) {
				levelData.stars[i] = new List<LevelStarData>();
				foreach (LevelStarData starData in stars[i]) {
					levelData.stars[i].Add(starData.Clone());
				}
			}
		}

		if (obstacles != null) {
			levelData.obstacles = new List<LevelObstacleData>();
			foreach (LevelObstacleData obsData in obstacles) {
				levelData.obstacles.Add(obsData.Clone());
			}
		}

		if (electricPods != null) {
			levelData.electricPods = new List<LevelElectricPodData>();
			foreach (LevelElectricPodData obsData in electricPods) {
				levelData.electricPods.Add(obsData.Clone());
			}
		}

		return levelData;
	}

	/// <summary>
	/// Writes child elements in a fixed order ending with &lt;shape&gt;; the XML constructor does
	/// not depend on that order. With includeAll false, only the name is left out, and the name is
	/// escaped with SecurityElement.Escape.
	/// </summary>
	public string GetXMLString(bool includeAll = true) {
		string xmlStr = "<level>";

		if (includeAll && name != null && name != string.Empty) {
			xmlStr += "<name>" + System.Security.SecurityElement.Escape(name) + "</name>";
		}

		if (isDisabled) {
			xmlStr += "<disabled />";
		}

		xmlStr += "<sId>" + setId + "</sId>";
		xmlStr += settings.GetXMLString();

		// Bonus
		int bonusCount = 0;
		// Counting first avoids writing an empty <bonus></bonus> when no bonus is enabled. The
		// second pass puts commas only between enabled entries, so three enabled entries give
		// "a,b,c".
		for (int i = 0; i < bonuses.Count; i++) {
			if (bonuses[i].enabled) {
				bonusCount++;
			}
		}

		if (bonusCount > 0) {
			int addedBonusCount = 0;
			xmlStr += "<bonus>";
			for (int i = 0; i < bonuses.Count; i++) {
				if (bonuses[i].enabled) {
					if (addedBonusCount > 0) {
						xmlStr += ",";
					}
					xmlStr += bonuses[i].GetXMLString();
					addedBonusCount++;
				}
			}

			xmlStr += "</bonus>";
		}

		// Boss
		if (settings.gameMode == GameMode.Boss) {
			// Reached only in Boss mode, so a boss on a level in any other mode is not saved.
			xmlStr += boss.GetXMLString();
		}

		// Standard Stars
		if (stars[0] != null && stars[0].Count > 0) {
			// Empty lists are skipped, so an empty star, obstacle or pod list comes back null
			// after a save and reload.
			xmlStr += "<stars>";
			for (int i = 0; i < stars[0].Count; i++) {
				xmlStr += stars[0][i].GetXMLString();
			}
			xmlStr += "</stars>";
		}

		// Normal Stars
		if (stars[1] != null && stars[1].Count > 0) {
			xmlStr += "<stars_n>";
			for (int i = 0; i < stars[1].Count; i++) {
				xmlStr += stars[1][i].GetXMLString();
			}
			xmlStr += "</stars_n>";
		}

		// Obstacles
		if (obstacles != null && obstacles.Count > 0) {
			xmlStr += "<obs>";
			for (int i = 0; i < obstacles.Count; i++) {
				xmlStr += obstacles[i].GetXMLString();
			}
			xmlStr += "</obs>";
		}

		// Electric Pods
		if (electricPods != null && electricPods.Count > 0) {
			xmlStr += "<epods>";
			for (int i = 0; i < electricPods.Count; i++) {
				xmlStr += electricPods[i].GetXMLString();
			}
			xmlStr += "</epods>";
		}

		// Shape
		xmlStr += shape.GetXMLString();

		xmlStr += "</level>";

		return xmlStr;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy, so callers that modify it change the level; for
	/// Casual the result may be null.
	/// </summary>
	public List<LevelStarData> GetStars(LevelMode levelMode) {
		if (levelMode == LevelMode.Casual) {
 			return stars[0];
		} else {
			// Any mode other than Casual falls back to the Casual stars when its own list is
			// null or empty.
			return stars[1] == null || stars[1].Count == 0 ? stars[0] : stars[1];
		}
	}

	/// <summary>
	/// True when any iron-edge setting on the shape, or any obstacle's settings, has
	/// fireModeEnabled. Expects levelData and its shape to be non-null, and treats a null list as
	/// holding nothing.
	/// </summary>
	public static bool HasFireObstacle(LevelData levelData) {
		List<LevelObstacleSettings> obstacleSettings = levelData.shape.ironEdgeSettings;
		if (obstacleSettings != null) {
			if (obstacleSettings.Find(x => x.fireModeEnabled == true) != null) {
				return true;
			}
		}

		List<LevelObstacleData> obstaclesData = levelData.obstacles;
		if (obstaclesData != null) {
			if (obstaclesData.Find(x => x.settings.fireModeEnabled == true) != null) {
				return true;
			}
		}

		return false;
	}
}

// Level Section
[Serializable]
public class LevelSettings {

	// Game Mode
	public GameMode gameMode;

	// Standard
	public float[] targetPercents = new float[2];
	public int targetSlashCount;

	// Cosmetic
	public bool cloudEnabled;

	// Rotation & Speed
	public float ironObstacleSpeed = -1;
	/// <summary>
	/// These speed fields start at -1. GetXMLString writes one only when it is above zero, so both
	/// 0 and -1 are omitted and read back as -1.
	/// </summary>
	public float ironObstacleRotationSpeed = -1;
	public float flatIronObstacleSpeed = -1;
	public float flatIronObstacleRotationSpeed = -1;
	public float woodObstacleSpeed = -1;
	public float woodObstacleRotationSpeed = -1;

	public LevelSettings() {
	}

	/// <summary>
	/// gameMode holds its enum default until an &lt;m&gt; is read. &lt;p&gt; and &lt;p_n&gt; are
	/// kept only if gameMode is Standard when they are read, so they are dropped after an earlier
	/// &lt;m&gt; of "1", and their place relative to &lt;m&gt; matters. Any &lt;m&gt; text other
	/// than "0" or "1" leaves gameMode unchanged.
	/// </summary>
	public LevelSettings(XmlNodeList xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			// Game Mode
			if (nodeName == "m") {
				switch (node.InnerText) {
				case "0":
					gameMode = GameMode.Standard;
					break;
				case "1":
					gameMode = GameMode.Boss;
					break;
				}

			// Target (Standard)
			} else if (nodeName == "p" && gameMode == GameMode.Standard) {
				targetPercents[0] = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "p_n" && gameMode == GameMode.Standard) {
				targetPercents[1] = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "sc_n") {
				targetSlashCount = int.Parse(node.InnerText);
			} else if (nodeName == "os_i") {
				ironObstacleSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "ors_i") {
				ironObstacleRotationSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "os_f") {
				flatIronObstacleSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "ors_f") {
				flatIronObstacleRotationSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "os_w") {
				woodObstacleSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "ors_w") {
				woodObstacleRotationSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "cld") {
				// Any text other than "1" reads as false.
				cloudEnabled = node.InnerText == "1" ? true : false;
			}
		}
	}

	/// <summary>
	/// Always writes &lt;m&gt; and &lt;p&gt;, and writes each other field only when it is above
	/// zero or true. For example, targetPercents [0.8, 0] gives &lt;p&gt;0.8&lt;/p&gt; and no
	/// &lt;p_n&gt;. Floats use the invariant culture to match the parser.
	/// </summary>
	public string GetXMLString() {
		string xmlStr = "<settings>";

		xmlStr += "<m>" + (int)gameMode + "</m>";
		xmlStr += "<p>" + targetPercents[0].ToString(CultureInfo.InvariantCulture) + "</p>";
		if (targetPercents[1] > 0) {
			xmlStr += "<p_n>" + targetPercents[1].ToString(CultureInfo.InvariantCulture) + "</p_n>";
		}
		if (targetSlashCount > 0) {
			xmlStr += "<sc_n>" + targetSlashCount + "</sc_n>";
		}
		if (ironObstacleSpeed > 0) {
			xmlStr += "<os_i>" + ironObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_i>";
		}
		if (ironObstacleRotationSpeed > 0) {
			xmlStr += "<ors_i>" + ironObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_i>";
		}
		if (flatIronObstacleSpeed > 0) {
			xmlStr += "<os_f>" + flatIronObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_f>";
		}
		if (flatIronObstacleRotationSpeed > 0) {
			xmlStr += "<ors_f>" + flatIronObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_f>";
		}
		if (woodObstacleSpeed > 0) {
			xmlStr += "<os_w>" + woodObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_w>";
		}
		if (woodObstacleRotationSpeed > 0) {
			xmlStr += "<ors_w>" + woodObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_w>";
		}
		if (cloudEnabled) {
			xmlStr += "<cld>1</cld>";
		}

		xmlStr += "</settings>";
		return xmlStr;
	}

	public float GetTargetPercent(LevelMode levelMode) {
		if (levelMode == LevelMode.Casual) {
			return targetPercents[0];
		} else {
			// Modes other than Casual fall back to the first percent when the second is zero or
			// below.
			return targetPercents[1] > 0 ? targetPercents[1] : targetPercents[0];
		}
	}

	// Object manipulation
	public LevelSettings Clone() {
		// targetPercents gets its own array, so editing the copy's percents leaves this object's
		// values unchanged.
		return new LevelSettings() {
			gameMode = gameMode,
			targetPercents = (float[])targetPercents.Clone(),
			targetSlashCount = targetSlashCount,
			cloudEnabled = cloudEnabled,
			ironObstacleSpeed = ironObstacleSpeed,
			ironObstacleRotationSpeed = ironObstacleRotationSpeed,
			flatIronObstacleSpeed = flatIronObstacleSpeed,
			flatIronObstacleRotationSpeed = flatIronObstacleRotationSpeed,
			woodObstacleSpeed = woodObstacleSpeed,
			woodObstacleRotationSpeed = woodObstacleRotationSpeed
		};
	}
}

// ShapeSection
[Serializable]
public class LevelShapeData {

	public int presetId = -1;						// The preset ID of the mesh
	/// <summary>
	/// presetIdRaw is the value the XML reads and writes; presetId is not used by the XML or Clone
	/// code here.
	/// </summary>
	public int presetIdRaw = -1;
	public List<LevelDecalData> decals;
	public List<LevelShapePointData> points = new List<LevelShapePointData>();
	public List<LevelObstacleSettings> ironEdgeSettings = new List<LevelObstacleSettings>();
	public LevelBorderData border;

	public MeshCreatorSettings meshSettings;		// Set when creating the mesh from points
	/// <summary>
	/// meshSettingsRaw is the XML-backed mesh setting, and both constructors leave it non-null.
	/// </summary>
	public MeshCreatorSettings meshSettingsRaw;

	public LevelShapeData() {
		meshSettingsRaw = new MeshCreatorSettings();
	}

	// XML
	public LevelShapeData(XmlNodeList xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			// Mesh Preset
			if (nodeName == "pId") {
				presetIdRaw = int.Parse(node.InnerText);
			} else if (nodeName == "mesh") {
				meshSettingsRaw = new MeshCreatorSettings(node.ChildNodes);
			} else if (nodeName == "ps") {
				// <ps> holds x,y,type triples. For example, "1.5,2,0,3,4,1" gives (1.5,2) Normal
				// and (3,4) Circular, and any type number other than 0 reads as Circular.
				string pointsStr = node.InnerText;
				if (!String.IsNullOrEmpty(pointsStr)) {
					string[] parts = pointsStr.Split(',');
					for (int i = 0; i < parts.Length; i += 3) {
						Vector2 point = new Vector2(float.Parse(parts[i], CultureInfo.InvariantCulture), float.Parse(parts[i + 1], CultureInfo.InvariantCulture));
						ShapePointType type = int.Parse(parts[i + 2]) == 0 ? ShapePointType.Normal : ShapePointType.Circular;
						points.Add(new LevelShapePointData(point, type));
					}
				}
			} else if (nodeName == "ie") {
				foreach (XmlNode obsNode in node.ChildNodes) {
					ironEdgeSettings.Add(new LevelObstacleSettings(obsNode.ChildNodes));
				}
			} else if (nodeName == "dcls") {
				decals = new List<LevelDecalData>();
				int decalCount = 0;
				foreach (XmlNode decalNode in node.ChildNodes) {
					LevelDecalData decalData = new LevelDecalData(decalNode.ChildNodes);
					decalData.name = "Decal " + (++decalCount);
					decals.Add(decalData);
				}
			} else if (nodeName == "brd") {
				border = new LevelBorderData(node.ChildNodes);
			}
		}
		// Covers a <shape> with no <mesh>, so Clone can call meshSettingsRaw.Clone() without a
		// null check.
		if (meshSettingsRaw == null) {
			meshSettingsRaw = new MeshCreatorSettings();
		}
	}

	/// <summary>
	/// Writes elements in a fixed order. The iron-edge and decal lists are skipped when empty, and
	/// the border is skipped when its id is -1, so a border with id -1 is not saved.
	/// </summary>
	public string GetXMLString() {
		string xmlStr = "<shape>";

		// Preset
		if (presetIdRaw != -1) {
			xmlStr += "<pId>" + presetIdRaw + "</pId>";
		}

		// Mesh settings are written only when they produce a non-empty string.
		string meshSettingsStr = meshSettingsRaw == null ? null : meshSettingsRaw.GetXMLString();
		if (!String.IsNullOrEmpty(meshSettingsStr)) {
			xmlStr += meshSettingsStr;
		}

		// Points
		if (points.Count > 0) {
			xmlStr += "<ps>";
			// Each point writes its own x,y,type triple and commas go only between points, which
			// matches the triples parsed above.
			for (int i = 0; i < points.Count; i++) {
				if (i > 0) {
					xmlStr += ",";
				}
				xmlStr += points[i].GetXMLString();
			}
			xmlStr += "</ps>";
		}

		if (ironEdgeSettings != null && ironEdgeSettings.Count > 0) {
			xmlStr += "<ie>";
			for (int i = 0; i < ironEdgeSettings.Count; i++) {
				xmlStr += ironEdgeSettings[i].GetXMLString();
			}
			xmlStr += "</ie>";
		}

		// Decals
		if (decals != null && decals.Count > 0) {
			xmlStr += "<dcls>";
			foreach (LevelDecalData decalData in decals) {
				xmlStr += decalData.GetXMLString();
			}
			xmlStr += "</dcls>";
		}

		// Border
		if (border != null && border.id != -1) {
			xmlStr += border.GetXMLString();
		}

		xmlStr += "</shape>";

		return xmlStr;
	}

	// Object manipulation
	public LevelShapeData Clone() {
		// Only presetIdRaw and meshSettingsRaw are carried over; presetId and meshSettings keep
		// their defaults on the copy.
		LevelShapeData shapeData = new LevelShapeData();

		// Preset
		shapeData.presetIdRaw = presetIdRaw;
		shapeData.meshSettingsRaw = meshSettingsRaw.Clone();

		// Points
		int count = points.Count;
		// With no points, the copy keeps the empty list from its field initializer, and the same
		// holds for iron-edge settings, while an empty decals list stays null on the copy.
		if (count > 0) {
			shapeData.points = new List<LevelShapePointData>(count);
			for (int i = 0; i < count; i++) {
				shapeData.points.Add(points[i].Clone());
			}
		}

		if (ironEdgeSettings != null) {
			count = ironEdgeSettings.Count;
			if (count > 0) {
				shapeData.ironEdgeSettings = new List<LevelObstacleSettings>(count);
				for (int i = 0; i < count; i++) {
					shapeData.ironEdgeSettings.Add(ironEdgeSettings[i].Clone());
				}
			}
		}

		// Decals
		if (decals != null) {
			count = decals.Count;
			if (count > 0) {
				shapeData.decals = new List<LevelDecalData>();
				for (int i = 0; i < count; i++) {
					shapeData.decals.Add(decals[i].Clone());
				}
			}
		}

		// Border
		if (border != null) {
			shapeData.border = border.Clone();
		}

		return shapeData;
	}
}

// SHAPE SECTION
[Serializable]
public class LevelShapePointData {
	public Vector2 point;
	public ShapePointType type;

	/// <summary>
	/// Defaults the type to Normal.
	/// </summary>
	public LevelShapePointData(Vector2 aPoint) {
		point = aPoint;
		type = ShapePointType.Normal;
	}

	public LevelShapePointData(Vector2 aPoint, ShapePointType aType) {
		point = aPoint;
		type = aType;
	}

	/// <summary>
	/// Writes x,y,type with no tag; the caller adds the commas between points and the &lt;ps&gt;
	/// element.
	/// </summary>
	public string GetXMLString() {
		return point.x.ToString(CultureInfo.InvariantCulture) + "," + point.y.ToString(CultureInfo.InvariantCulture) + "," + (int)type;
	}

	public LevelShapePointData Clone() {
		return new LevelShapePointData(point, type);
	}
}

// Base Object Section
[Serializable]
public class LevelObjectData {
	/// <summary>
	/// Backing fields shared by stars, pods and obstacles; the subclass Clone methods read them
	/// directly.
	/// </summary>
	[SerializeField] protected string _name;
	[SerializeField] protected Vector2 _position;
	[SerializeField] protected PathData _pathData;

	public LevelObjectData() {
	}

	public LevelObjectData(string name, Vector2 position) {
		_name = name;
		_position = position;
	}

	/// <summary>
	/// Reads only &lt;p&gt; and &lt;path&gt;. Subclass XML constructors then run over the same node
	/// list and pick out their own elements.
	/// </summary>
	public LevelObjectData(XmlNodeList xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			if (nodeName == "p") {
				_position = Utils.ParseVector2(node.InnerText);
			} else if (nodeName == "path") {
				_pathData = new PathData(node.ChildNodes);
			}
		}
	}

	// Properties
	public virtual string name {
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>
	/// Virtual so that LevelObstacleData can route position changes through SetPosition.
	/// </summary>
	public virtual Vector2 position {
		get { return _position; }
		set { _position = value; }
	}

	public virtual PathData pathData {
		get { return _pathData; }
		set { _pathData = value; }
	}

	// Methods
	public virtual void UpdatePositionOnPath() {
		// Moves the object to the point at positionOnPath along the path points via iTween, and
		// does nothing without a path or points. It assigns through the virtual position setter,
		// so an obstacle also rebuilds its draw points.
		if (_pathData == null) {
			return;
		}
		List<Vector3> points = _pathData.points;
		if (points == null || points.Count == 0) {
			return;
		}
		position = (Vector2)iTween.PointOnPath(_pathData.points.ToArray(), _pathData.positionOnPath);
	}

	/// <summary>
	/// Writes the position as "x,y" in &lt;p&gt;, then the path only when it has more than one
	/// point, so a one-point path is not saved. Subclasses pass false to embed these elements in
	/// their own tag; true wraps them in &lt;obj&gt;.
	/// </summary>
	protected string GetXMLString(bool withNodeTag = true) {
		string xmlStr = "<p>" + _position.x.ToString(CultureInfo.InvariantCulture) + "," + _position.y.ToString(CultureInfo.InvariantCulture) + "</p>";

		if (_pathData != null && _pathData.points.Count > 1) {
			xmlStr += _pathData.GetXMLString();
		}

		if (withNodeTag) {
			xmlStr = "<obj>" + xmlStr + "</obj>";
		}

		return xmlStr;
	}

	// Object manipulation
	protected LevelObjectData Clone() {
		// Copies the name, the position and a cloned path. The subclasses repeat these steps in
		// their own Clone methods instead of calling this one.
		LevelObjectData levelData = new LevelObjectData();
		levelData.name = _name;
		levelData.position = _position;
		if (_pathData != null) {
			levelData.pathData = _pathData.Clone();
		}
		return levelData;
	}
}

[Serializable]
public class LevelElectricPodData : LevelObjectData {

	/// <summary>
	/// id is the key that Find searches on; connectId controls whether GetXMLString writes the
	/// electricity fields.
	/// </summary>
	public int id;
	public int connectId;
	public int color;
	public bool electricityOn;
	public float electricityDelay;
	public float electricityDurationOn;
	public float electricityDurationOff;

	public LevelElectricPodData() {
	}

	public LevelElectricPodData(string name, int anId, int anConnectId, int anColor, Vector2 aPosition
		, bool anElectricityOn, float anElectricityDelay, float anElectricityDurationOn, float anElectricityDurationOff
	)	: base( name, aPosition) {
		id = anId;
		connectId = anConnectId;
		color = anColor;
		electricityOn = anElectricityOn;
		electricityDelay = anElectricityDelay;
		electricityDurationOn = anElectricityDurationOn;
		electricityDurationOff = anElectricityDurationOff;
	}

	/// <summary>
	/// The base constructor has already read &lt;p&gt; and &lt;path&gt;, so only the pod's own
	/// elements are handled here; &lt;eon&gt; is true only for the text "1".
	/// </summary>
	public LevelElectricPodData(XmlNodeList xmlNodes) : base(xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			if (nodeName == "id") {
				id = int.Parse(node.InnerText);
			} else if (nodeName == "cId") {
				connectId = int.Parse(node.InnerText);
			} else if (nodeName == "c") {
				color = int.Parse(node.InnerText);
			} else if (nodeName == "eon") {
				electricityOn = node.InnerText == "1";
			} else if (nodeName == "ed") {
				electricityDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "edon") {
				electricityDurationOn = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "edoff") {
				electricityDurationOff = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>
	/// id, cId and c are always written, followed by the position and path.
	/// </summary>
	public string GetXMLString() {
		string xmlStr = "<epod>";

		xmlStr += "<id>" + id + "</id>";
		xmlStr += "<cId>" + connectId + "</cId>";
		xmlStr += "<c>" + color + "</c>";

		xmlStr += GetXMLString(false);

		// The electricity fields are written only when connectId is 0 or more, and each only when
		// set. For example, with connectId -1 none are saved, and they read back as false and 0.
		if (connectId > -1) {
			if (electricityOn) {
				xmlStr += "<eon>1</eon>";
			}
			if (electricityDelay > 0) {
				xmlStr += "<ed>" + electricityDelay.ToString(CultureInfo.InvariantCulture) + "</ed>";
			}
			if (electricityDurationOn > 0) {
				xmlStr += "<edon>" + electricityDurationOn.ToString(CultureInfo.InvariantCulture) + "</edon>";
			}
			if (electricityDurationOff > 0) {
				xmlStr += "<edoff>" + electricityDurationOff.ToString(CultureInfo.InvariantCulture) + "</edoff>";
			}
		}

		xmlStr += "</epod>";

		return xmlStr;
	}

	// Object manipulation
	public LevelElectricPodData Clone() {
		LevelElectricPodData levelData = new LevelElectricPodData();
		levelData.name = _name;
		levelData.position = _position;
		if (_pathData != null) {
			levelData.pathData = _pathData.Clone();
		}
		levelData.id = id;
		levelData.connectId = connectId;
		levelData.color = color;
		levelData.electricityOn = electricityOn;
		levelData.electricityDelay = electricityDelay;
		levelData.electricityDurationOn = electricityDurationOn;
		levelData.electricityDurationOff = electricityDurationOff;
		return levelData;
	}

	/// <summary>
	/// A linear search that returns the first pod whose id matches, or null when the list is null
	/// or has no match.
	/// </summary>
	public static LevelElectricPodData Find(List<LevelElectricPodData> pods, int id) {
		if (pods == null) {
			return null;
		}

		foreach (LevelElectricPodData pod in pods) {
			if (pod.id == id) {
				return pod;
			}
		}

		return null;
	}
}

[Serializable]
public class LevelStarData : LevelObjectData {

	public StarType type;
	public StarAngleType angleType;
	public float angleStart;
	public float angle;

	public LevelStarData() {
	}

	public LevelStarData(string name, StarType aType, Vector2 position) : base (name, position) {
		type = aType;
	}

	/// <summary>
	/// a1 holds angle and a2 holds angleStart, the reverse of their field order.
	/// </summary>
	public LevelStarData(XmlNodeList xmlNodes) : base(xmlNodes) {
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;

			if (nodeName == "t") {
				type = (StarType)(int.Parse(node.InnerText));
			} else if (nodeName == "at") {
				angleType = (StarAngleType)(int.Parse(node.InnerText));
			} else if (nodeName == "a1") {
				angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "a2") {
				angleStart = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>
	/// Unlike the pod and obstacle writers, it writes every angle field even when the value is
	/// zero.
	/// </summary>
	public string GetXMLString() {
		string xmlStr = "<str>";

		xmlStr += "<t>" + (int)type + "</t>";

		xmlStr += GetXMLString(false);

		xmlStr += "<at>" + (int)angleType + "</at>";
		xmlStr += "<a1>" + angle.ToString(CultureInfo.InvariantCulture) + "</a1>";
		xmlStr += "<a2>" + angleStart.ToString(CultureInfo.InvariantCulture) + "</a2>";
		xmlStr += "</str>";

		return xmlStr;
	}

	// Object manipulation
	public LevelStarData Clone() {
		LevelStarData levelData = new LevelStarData();
		levelData.name = _name;
		levelData.position = _position;
		if (_pathData != null) {
			levelData.pathData = _pathData.Clone();
		}
		levelData.type = type;
		levelData.angleType = angleType;
		levelData.angleStart = angleStart;
		levelData.angle = angle;
		return levelData;
	}

	/// <summary>
	/// Compares type, exact float position and angle type. The angle is compared only for
	/// Particular, and angleStart only for Range. Random ignores both.
	/// </summary>
	public bool IsEqual(LevelStarData starData) {
		return starData.type == type &&
			starData.position.x == position.x && starData.position.y == position.y &&
			starData.angleType == angleType && (angleType == StarAngleType.Random || (angleType == StarAngleType.Particular && starData.angle == angle) || (angleType == StarAngleType.Range && starData.angle == angle && starData.angleStart == angleStart));
	}
}

// OBSTACLE SECTION
[Serializable]
public class LevelObstacleData : LevelObjectData {

	public ObstacleType type;		// Ironedge or wood
	/// <summary>
	/// Degrees around the z axis, as passed to Quaternion.AngleAxis; set it through angle so the
	/// draw points stay in step.
	/// </summary>
	[SerializeField] private float _angle;
	public MoveableRotateType rotateType;
	public List<Vector3> points;	// The points describing the body. The center is the position, so the values can be negative.
	/// <summary>
	/// A cache of the world outline: each local point rotated by angle and offset by position, plus
	/// a copy of the first point at the end to close the shape. It is null when there are no
	/// points.
	/// </summary>
	private Vector3[] _drawPoints;
	public LevelObstacleSettings settings = new LevelObstacleSettings();

	public LevelObstacleData() {
	}

	/// <summary>
	/// Copies aPoints into a new list and builds the draw points. The base constructor narrows
	/// aPosition to Vector2, dropping z.
	/// </summary>
	public LevelObstacleData(string aName, ObstacleType aType, Vector3 aPosition, Vector3[] aPoints, float anAngle)
		: base(aName, aPosition) {
		type = aType;
		_angle = anAngle;
		if (points == null) {
			points = new List<Vector3>();
		} else {
			points.Clear();
		}
		foreach (Vector3 point in aPoints) {
			points.Add(point);
		}
		UpdateDrawPoints();
	}

	/// <summary>
	/// Reads obstacle elements after the base constructor. Draw points are not built here, so the
	/// caller calls UpdateDrawPoints (as LevelData does) or relies on the lazy drawPoints getter.
	/// </summary>
	public LevelObstacleData(XmlNodeList nodeList) : base (nodeList) {
		foreach (XmlNode node in nodeList) {
			string nodeName = node.Name;

			if (nodeName == "t") {
				type = (ObstacleType)(int.Parse(node.InnerText));
			} else if (nodeName == "a") {
				_angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			} else if (nodeName == "rt") {
				rotateType = (MoveableRotateType)(int.Parse(node.InnerText));
			} else if (nodeName == "ps") {
				// <ps> holds x,y pairs with z set to 0, so "1,0,0,1" gives (1,0,0) and (0,1,0); an
				// empty string leaves points null.
				string pointsStr = node.InnerText;
				if (pointsStr != string.Empty) {
					points = new List<Vector3>();
					string[] parts = pointsStr.Split(',');
					for (int i = 0; i < parts.Length; i += 2) {
						points.Add(new Vector3(float.Parse(parts[i], CultureInfo.InvariantCulture), float.Parse(parts[i + 1], CultureInfo.InvariantCulture), 0));
					}
				} else {
					points = null;
				}
			} else if (nodeName == "set") {
				settings = new LevelObstacleSettings(node.ChildNodes);
			}
		}
	}

	// Properties
	public override Vector2 position {
		get {
			return _position;
		}
		// Calls SetPosition with the pivot locked, so the whole outline moves with the position.
		set {
			SetPosition(value);
		}
	}

	public float angle {
		get { return _angle; }
		// Rebuilds the draw points only when the value actually changes.
		set {
			if (_angle != value) {
				_angle = value;
				UpdateDrawPoints();
			}
		}
	}

	public Vector3[] drawPoints {
		// Builds the cache on first access; it is still null when there are no points.
		get {
			if (_drawPoints == null) {
				UpdateDrawPoints();
			}
			return _drawPoints;
		}
	}

	// Methods
	public string GetXMLString() {
		// Points are written as x,y pairs only, dropping z, in the pair format the XML constructor
		// reads.
		string xmlStr = "<ob>";
		xmlStr += "<t>" + (int)type + "</t>";
		xmlStr += GetXMLString(false);	// Position and Path Data (only path if it is animated)
		xmlStr += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>";
		xmlStr += "<rt>" + (int)rotateType + "</rt>";

		// Points
		xmlStr += "<ps>";
		for (int i = 0; i < points.Count; i++) {
			if (i > 0) {
				xmlStr += ",";
			}
			xmlStr += points[i].x.ToString(CultureInfo.InvariantCulture) + "," + points[i].y.ToString(CultureInfo.InvariantCulture);
		}
		xmlStr += "</ps>";

		// Settings
		xmlStr += settings.GetXMLString();

		xmlStr += "</ob>";
		return xmlStr;
	}

	/// <summary>
	/// Both edits rebuild the whole draw array, because its length depends on the point count.
	/// </summary>
	public void InsertPoint(int index, Vector3 point) {
		points.Insert(index, point);
		UpdateDrawPoints();
	}

	public void RemovePoint(int index) {
		points.RemoveAt(index);
		UpdateDrawPoints();
	}

	/// <summary>
	/// For example, points (1,0) and (0,1) with angle 90 and position (2,2) rotate to (0,1) and
	/// (-1,0), giving draw points (2,3), (1,2) and the closing (2,3).
	/// </summary>
	public void UpdateDrawPoints() {
		if (points == null || points.Count == 0) {
			_drawPoints = null;
			return;
		}

		int pointCount = points.Count;
		_drawPoints = new Vector3[pointCount + 1];		// The last point will be the first one

		Quaternion zrotation = Quaternion.AngleAxis(angle, Vector3.forward);

		for (int i = 0; i < points.Count; i++) {
			_drawPoints[i] = zrotation * points[i] + (Vector3)_position;
		}

		_drawPoints[pointCount] = _drawPoints[0];
	}

	/// <summary>
	/// Moves one world point, then writes the matching local point back by removing the position
	/// offset and rotating by -angle, the inverse of UpdateDrawPoints. Index 0 also updates the
	/// closing copy, and valid indices run from 0 to points.Count - 1.
	/// </summary>
	public void SetDrawPoint(int index, Vector2 newPoint) {
		drawPoints[index] = newPoint;
		if (index == 0) {
			drawPoints[drawPoints.Length - 1] = newPoint;
		}

		Quaternion zrotation = Quaternion.AngleAxis(-angle, Vector3.forward);
		points[index] = zrotation * (newPoint - _position);
	}

	private void _SetDrawPoints(Vector3[] drawPoints) {
		_drawPoints = drawPoints;
	}

	/// <summary>
	/// With pivotLocked true, the local points stay and the outline moves with the position. With
	/// false, each world point is re-expressed relative to the new position first, so the outline
	/// stays put and only the pivot moves. For example, at angle 0, moving from (0,0) to (1,0)
	/// turns local (2,0) into (1,0), which still draws at (2,0). That branch reads _drawPoints
	/// directly, so they must already be built.
	/// </summary>
	public void SetPosition(Vector2 position, bool pivotLocked = true) {
		if (_position == position) {
			return;
		}

		if (!pivotLocked) {
			Vector3 diff = position - _position;
			// Stops before the last element because it is the closing copy of the first.
			for (int i = 0; i < _drawPoints.Length - 1; i++) {
				SetDrawPoint(i, _drawPoints[i] - diff);
			}
		}

		_position = position;
		UpdateDrawPoints();
	}

	// Object manipulation
	public new LevelObstacleData Clone() {
		// new hides the protected base Clone. The copy still has no points when its position and
		// angle are assigned, so its draw cache stays null. The cache is then copied from this
		// object's drawPoints, which may build it here first.
		LevelObstacleData obstacleData = new LevelObstacleData();
		obstacleData.name = _name;
		obstacleData.position = _position;
		if (_pathData != null) {
			obstacleData.pathData = _pathData.Clone();
		}
		obstacleData.type = type;
		obstacleData.angle = _angle;
		obstacleData.rotateType = rotateType;

		if (points != null) {
			obstacleData.points = new List<Vector3>(points.Count);
			for (int i = 0; i < points.Count; i++) {
				obstacleData.points.Add(points[i]);
			}
		}
		if (drawPoints != null) {
			Vector3[] newDrawPoints = new Vector3[drawPoints.Length];
			for (int i = 0; i < drawPoints.Length; i++) {
				newDrawPoints[i] = drawPoints[i];
			}
			obstacleData._SetDrawPoints(newDrawPoints);
		}
		if (settings != null) {
			obstacleData.settings = settings.Clone();	
		}
		return obstacleData;
	}
}
