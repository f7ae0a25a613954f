/*
 * Holds one raw configuration string, splits it into fields when constructed, and offers helpers
 * that turn fields into strings, ints, bools and int arrays. A field that is missing or unparsable
 * reads as empty, zero, false or null instead of throwing. Subclasses override Parse to choose a
 * split level or read the fields. A separate XML node, given through UpdateNode, is where
 * SetNodeValue writes through XmlDataHelper.
 */
using UnityEngine;
using System;
using System.Xml;
/// <summary>
/// 基础的线上配置参数 基类
/// </summary>
public class BaseOnlineParams {

    /// <summary>
    /// Separator for level 0; GetSpliter maps levels 0, 1 and 2 to these three characters in turn.
    /// </summary>
    public const char RootSpliter = ',';
    public const char SubSpliter_1 = '|';
    public const char SubSpliter_2='_';

    public string source;
    protected XmlNode keyNode;
    protected string[] raws;

    public BaseOnlineParams(string raw)
    {
        // Parse is virtual and runs from the base constructor, so an override runs before the
        // derived constructor body has set that class's fields.
        this.Parse(raw);
    }

    protected virtual void Parse(string raw,int level=1)
    {
        // Default level 1 splits on '|', so "a|b|c" gives three fields.
        raws = SplitString(raw,level);
    }

    #region 数据类型转换

    public static char GetSpliter(int level){
        switch(level){
            case 0:return RootSpliter;
            case 1:return SubSpliter_1;
            case 2:return SubSpliter_2;
        }
        // Any other level, such as 3 or -1, falls back to the ',' separator.
        return RootSpliter;
    }

    public static string[] SplitString(string raw,int level=1){
        return raw.Split(GetSpliter(level));
    }

    protected virtual string GetSubString(string[] raw, int index)
    {
        string ret=string.Empty;

        // Only the upper bound is checked; an index at or past the end yields an empty string.
        if (index < raw.Length)
        {
            ret= raw[index];
        }

        return ret;
    }

    protected virtual int GetSubInt(string[] raw, int index)
    {
        return GetInt(GetSubString(raw, index));
    }

    protected virtual bool GetSubBool(string[] raw,int index){
        string raw_value=GetSubString(raw,index).ToLower();
        return GetBool(raw_value);
    }

    protected virtual int[] GetSubIntArray(string[] raw,int index,char spliter='_'){
        return GetIntArray(GetSubString(raw, index), spliter);
    }

    public static int GetInt(string str)
    {
        int intValue = 0;
        // A failed parse leaves 0, so "abc" and "" both read as 0.
        int.TryParse(str, out intValue);
        return intValue;
    }

    public static bool GetBool(string str){
        // Only "1" or "true" in any letter case count as true; "0", "yes" or " true" give false.
        if(string.Equals(str,"1") || string.Equals(str.ToLower(),"true")){
            return true;
        }
        return false;
    }

    public static int[] GetIntArray(string str,char spliter='_'){
        int[] ret =null;

        // Null or empty input returns null rather than an empty array; "3_x_5" with '_' gives [3,
        // 0, 5].
        if(!string.IsNullOrEmpty(str)){
            string[] strs=str.Split(spliter);
            int tIndex=0;
            int leg=strs.Length;
            if(leg>0){
                ret=new int[leg];
                for(;tIndex<leg;tIndex++){
                    ret[tIndex]=GetInt(strs[tIndex]);
                }
            }
        }
        return ret;
    }

    public static int BoolToInt(bool value){
        if(value){
            return 1;
        }
       return 0;
    }

    #endregion


    #region 修改数据

    public virtual void UpdateNode(XmlNode node){
        keyNode = node;
    }

    /// <summary>
    /// Returns false without writing until UpdateNode has supplied a node.
    /// </summary>
    public bool SetNodeValue(string path, object value){
        if(keyNode==null){
            return false;
        }
        return SetNodeValue(keyNode, path,value);
    }

    public bool SetNodeValue(XmlNode node, string path,object value)
    {
        return XmlDataHelper.SetNodeValueByPath(node,path,value);
    }

    #endregion

}
