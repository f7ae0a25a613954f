/*
 * Describes a time-limited special event whose content lives in an encrypted asset bundle.
 * InitAssets fetches the bundle for the current url and version from AssetBundleManager and
 * decrypts its LevelData and MapPoints text assets. It then parses both as XML and builds the map
 * point list, and only full success marks the assets ready. isActive requires the event to be
 * enabled, the assets to be ready and the current GMT second to fall inside the optional time
 * window. Changing url or version unloads the bundle, so InitAssets must run again before the
 * event can be active.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using Ixtefen;

public class SpecialEventData
{
    public enum MapPointType {
        Level,
		Chest = 1
    }
    
    public struct MapPoint {
        public MapPointType type;
        public string id;
        public Vector2 position;
        
        /// <summary>
        /// Missing child elements leave type as Level, id as null and position as zero. The type is
        /// parsed as an integer and cast, so 1 means Chest.
        /// </summary>
        public MapPoint(XmlNode node) {
            type = MapPointType.Level;
            id = null;
            position = Vector2.zero;
            
            foreach (XmlNode n in node.ChildNodes) {
                switch (n.Name) {
                    case "type":
                    	type = (MapPointType)int.Parse(n.InnerText);
                    break;
                    case "id":
                        id = n.InnerText;
                    break;
                    case "pos":
                        position = Utils.ParseVector2(n.InnerText);
                    break;
                }
            }
        }
    }
    private string _eventName;
    private string _url;
    private int _version;
    private bool _isEnabled = true;
    private long _startTime;
    private long _endTime;
    
    public string downloadingUrl;
    public int downloadingVersion;
    
    public SpecialEventData(string eventName, string url, int version, long startTime = -1, long endTime = -1) {
    	_eventName = eventName;
        _url = url;
        _version = version;
        _startTime = startTime;
        _endTime = endTime;
    }
    
	public string eventName {
		get {
			return _eventName;
		}
	}
    
    public string url {
        get {
            return _url;
        }
        set {
            // A real change unloads the bundle and clears readiness; assigning the same value
            // keeps the loaded assets.
            if (_url != value) {
                _url = value;
                UnloadAssetBundle();
            }
        }
    }
    
    public int version {
        get {
            return _version;
        }
        set {
            if (_version != value) {
                _version = value;
                UnloadAssetBundle();
            }
        }
    }
    
    public bool isActive {
        get {
            if (_isEnabled == false || _isAssetsReady == false) {
                return false;
            }
            
            
            // A time of zero or less leaves that side of the window open. Both bounds are strict:
            // with a start of 100 and an end of 200, second 150 is active, but seconds 100 and 200
            // are not.
            if (_startTime <= 0 && _endTime <= 0) {
                return true;
            }
            
            long currentTime = Utils.GetGMTInSeconds();
            return (_startTime <= 0 || _startTime < currentTime)
                    && (_endTime <= 0 || _endTime > currentTime);
        }
    }
    
    public void SetEnabled(bool enabled) {
        _isEnabled = enabled;
    }
    
    public long startTime {
    	get { return _startTime; }
    }
    
    public long endTime {
    	get { return _endTime; }
    }

    public void UpdateTime(long startTime, long endTime) {
        _startTime = startTime;
        _endTime = endTime;
    }
    
    private List<MapPoint> _mapPoints;
    public List<MapPoint> mapPoints {
        get {
            return _mapPoints;
        }
    }
    
    private AssetBundle _assetBundle;
    private bool _isAssetsReady;
    /// <summary>
    /// Returns false on any failure, with both outputs null; _mapPoints and readiness are updated
    /// only after every step succeeds.
    /// </summary>
    public bool InitAssets(out XmlNodeList levels, out XmlNodeList rewards) {
    	levels = null;
    	rewards = null;

        if (string.IsNullOrEmpty(_url)) {
            return false;
        }
        
        AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(_url, _version);
        if (assetBundle == null) {
            return false;
        }

        // The bundle is kept from this point even if parsing fails later, while readiness stays
        // false.
        _assetBundle = assetBundle;
		
		string levelXmlText = GetDecrtyptedTextFromBundle("LevelData");
		if (levelXmlText == null) {
			return false;
		}
        XmlDocument levelXmlDoc = CreateXMLDocument(levelXmlText);
        if (levelXmlDoc == null) {
            return false;
        }
		XmlNodeList levelNodes = levelXmlDoc.GetElementsByTagName("level");
	    // The rewards list may be empty; only the level and map point lists must be non-empty.
	    XmlNodeList rewardNodes = levelXmlDoc.GetElementsByTagName("levelReward");

        if (levelNodes == null || levelNodes.Count == 0) {
            return false;
        }
		
        string mapPointXmlText = GetDecrtyptedTextFromBundle("MapPoints");
		if (mapPointXmlText == null) {
			return false;
		}
        XmlDocument mapPointXmlDoc = CreateXMLDocument(mapPointXmlText);
        if (mapPointXmlDoc == null) {
            return false;
        }
        XmlNodeList points = mapPointXmlDoc.GetElementsByTagName("point");

        if (points == null || points.Count == 0) {
            return false;
        }

        // Each successful run replaces the list rather than appending to it.
        _mapPoints = new List<MapPoint>();
        foreach (XmlNode n in points) {
            _mapPoints.Add(new MapPoint(n));
        }
        levels = levelNodes;
        rewards = rewardNodes;
        _isAssetsReady = true;
        return true;
    }

	private	void UnloadAssetBundle() {
		if (_assetBundle == null) {
			return;
		}
		
		// Unload(true) also destroys the objects already loaded from the bundle.
		_assetBundle.Unload(true);
		_assetBundle = null;
		_isAssetsReady = false;
	}
	
	public AssetBundle assetBundle {
		get {
			return _assetBundle;
		}
	}
	
	private	string GetDecrtyptedTextFromBundle(string assetName) {
		if (_assetBundle == null) {
			return null;
		}
		
		TextAsset asset = (TextAsset)_assetBundle.LoadAsset(assetName,
		typeof(TextAsset));
		if (asset == null) {
			return null;
		}
		// The bytes are decrypted with the key from UserDData.GP22. A missing asset yields null,
		// which InitAssets treats as a failure.
		return Crypto.Decrypt(asset.bytes, UserDData.GP22());
	}
	
	private XmlDocument CreateXMLDocument(string xmlText) {
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities. Malformed text
		// is logged and returns null.
		xmlDocument.XmlResolver = null;
		try {
			xmlDocument.LoadXml(xmlText);
		} catch (Exception e) {
			Debug.LogWarning("XML Parse Error: " + e);
			return null;
		}
		return xmlDocument;
	}
}
