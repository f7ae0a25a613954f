/*
 * A per-user record of a special event that serialises to and from a compact XML element. The list
 * constructor reads the short child tags n, v, u, st and et, and GetXMLNode writes them back under
 * an element named after the event.
 */
using UnityEngine;
using System.Xml;


public class SpecialEventUserData
{
    private string _eventName;
    private string _url;
    private int _version;
    private long _startTime;
	private long _endTime;
	
	/// <summary>
	/// This constructor leaves url null; it can be set later through the property.
	/// </summary>
	public SpecialEventUserData(string eventName, int version, long startTime, long endTime) {
		_eventName = eventName;
		_version = version;
		_startTime = startTime;
		_endTime = endTime;
	}

    public SpecialEventUserData(XmlNodeList nodeList)
    {
        // Unknown tags are ignored and missing ones keep their defaults of null or 0. Non-numeric
        // v, st or et text makes Parse throw.
        foreach (XmlNode node in nodeList)
        {
            switch (node.Name)
            {
                case "n":
                    _eventName = node.InnerText;
                    break;
                case "v":
                    _version = int.Parse(node.InnerText);
                    break;
                case  "u":
                    _url = node.InnerText;
                    break;
                case "st":
                    _startTime = long.Parse(node.InnerText);
                    break;
                case "et":
                    _endTime = long.Parse(node.InnerText);
                    break;
            }
        }
    }
    
    public string eventName {
    	get {
    		return _eventName;
    	}
    }
    
    public long startTime {
    	get {
    		return _startTime;
    	}
    }
    
    public long endTime {
    	get {
    		return _endTime;
    	}
    }
    
    public string url {
        get {
            return _url;
        }
        set {
            _url = value;
        }
    }
    
    public int version {
        get {
            return _version;
        }
        set {
            _version = value;
        }
    }

    public XmlNode GetXMLNode(XmlDocument xmlDoc)
    {
        // The event name becomes the element name, so it must be a valid XML name or CreateNode
        // throws.
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, _eventName, string.Empty);
        XmlNode nameNode = xmlDoc.CreateNode(XmlNodeType.Element, "n", string.Empty);
        nameNode.InnerText = _eventName;
        node.AppendChild(nameNode);
        XmlNode versionNode = xmlDoc.CreateNode(XmlNodeType.Element, "v", string.Empty);
        versionNode.InnerText = _version.ToString();
        node.AppendChild(versionNode);
        
        // Optional parts are left out: an empty url and times of zero or less are not written, so
        // reading such a node back gives a null url and times of 0.
        if (!string.IsNullOrEmpty(_url)) {
        	XmlNode urlNode = xmlDoc.CreateNode(XmlNodeType.Element, "u", string.Empty);
        	urlNode.InnerText = _url;
        	node.AppendChild(urlNode);
        }
        
        if (_startTime > 0) {
        	XmlNode startTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "st", string.Empty);
        	startTimeNode.InnerText = _startTime.ToString();
        	node.AppendChild(startTimeNode);
        }
        
        if (_endTime > 0) {
        	XmlNode endTimeNode = xmlDoc.CreateNode(XmlNodeType.Element, "et", string.Empty);
        	endTimeNode.InnerText = _endTime.ToString();
        	node.AppendChild(endTimeNode);
        }
        return node;
    }
}
