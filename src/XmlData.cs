/*
 * Wraps one XML node, and its getters read the text of the child selected by key through
 * XmlDataHelper, so missing children read as empty, 0 or false. GetIntArray splits that text, e.g.
 * "3_5_8" gives [3, 5, 8]; empty text gives null, and a part that is not a number throws.
 */
using System.Xml;
	
public class XmlData{
	public XmlNode node;

	public XmlData(XmlNode node){
		this.node = node;
	}

    protected virtual string GetString(string key)
    {
        return XmlDataHelper.GetStringFromChild (node, key);
    }

    protected virtual int GetInt(string key)
    {
        return XmlDataHelper.GetIntFromChild (node, key);
    }

    protected virtual bool GetBool(string key)
    {
        return XmlDataHelper.GetBoolFromChild (node, key);
    }

	protected virtual int[] GetIntArray(string key, char spliter = '_')
	{
		int[] ret = null;
		string str = GetString (key);
		if (!string.IsNullOrEmpty (str)) {
			string[] strarray = str.Split (spliter);
			int i = 0;
			int len = strarray.Length;
			ret = new int[len];
			for (; i < len; ++i) {
				ret [i] = int.Parse (strarray [i]);
			}
		}
		return ret;
	}
}
