/*
 * Static helpers for reading and writing XML values. Keys are XPath expressions for
 * SelectSingleNode and tag names for GetElementsByTagName. A missing node reads as empty text,
 * which the typed getters turn into 0 or false.
 */
using System.Xml;

public class XmlDataHelper
{
	public static XmlNode GetChildNode(XmlNode root, string key){
		return root.SelectSingleNode (key);
	}

	public static XmlNodeList GetNodesFromDoc(XmlDocument doc, string key){
		return doc.GetElementsByTagName (key);
	}

	public static XmlNode GetSingleNodeFromDoc(XmlDocument doc, string key){
		XmlNodeList returnList = GetNodesFromDoc (doc, key);

		if (returnList != null && returnList.Count > 0) {
            
			// Returns the first matching element in document order, searched across the whole
			// document.
			return returnList[0];
		}

		return null;
	}

	public static string GetStringFromChild(XmlNode node, string key){
        if (node == null)
        {
            return string.Empty;
        }
		XmlNode childNode = GetChildNode (node,key);
        if (childNode == null)
        {
            return string.Empty;
        }
		return childNode.InnerText;
	}

	public static int GetIntFromChild(XmlNode node, string key){
		string strValue = GetStringFromChild (node, key);
		if (string.IsNullOrEmpty (strValue)) {
			return 0;
		}
		// int.Parse uses the current culture and throws on text that is not a number, while the
		// double and float readers use the invariant culture.
		return int.Parse (strValue);
	}

	public static double GetDoubleFromChild(XmlNode node, string key){
		string strValue = GetStringFromChild (node, key);
		if (string.IsNullOrEmpty (strValue)) {
			return 0;
		}
		return double.Parse (strValue, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static float GetFloatFromChild(XmlNode node, string key){
		string strValue = GetStringFromChild (node, key);
		if (string.IsNullOrEmpty (strValue)) {
			return 0;
		}
		return float.Parse (strValue, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static bool GetBoolFromChild(XmlNode node, string key){
		return ParseBool (GetStringFromChild (node, key));
	}

	public static string GetAtrribiute(XmlNode node, string key){
		// The attribute must exist; for an absent name the indexer returns null.
		return node.Attributes [key].Value;
	}

	public static bool ParseBool(string value)
	{
		if (string.IsNullOrEmpty (value))
				return false;
		// The match ignores case: only "true" and "1" give true, so "yes" gives false.
		switch(value.ToLower())
		{
		case "true":
		case "1":
			return true;
		default :
			return false;
		}
	}


	public static XmlNodeList GetNodeListFromChild(XmlNode node, string key){
		XmlNode childNode =	node.SelectSingleNode(key);
		if(childNode != null)
			return childNode.ChildNodes;
		else
			return null;
	}

    public static bool SetNodeInnerText(XmlNode node, string value)
    {
        if (node != null)
        {
            node.InnerText = value;
            return true;
        }
        return false;
    }

    public static bool SetNodeValueByPath(XmlNode node, string path, object value)
    {
        // Returns false when the path matches no node; the value is written through ToString.
        return SetNodeInnerText (GetChildNode (node, path), value.ToString ());
    }
		
	public static int[] GetIntArrayFromChild(XmlNodeList nodeList)
	{
		if (nodeList != null && nodeList.Count > 0)
		{
			int len =nodeList.Count;
			int[] valueArray = new int [len];
			for (int i = 0; i < len; i++) 
			{
				int temp = 0;
				// Text that does not parse becomes 0, e.g. "4", "x", "7" gives [4, 0, 7]; an empty
				// or null list gives null.
				int.TryParse (nodeList [i].InnerText, out temp);
				valueArray [i] = temp;
			}
			return valueArray;
		}
		return null;
	}
}
