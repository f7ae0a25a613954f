/*
 * A placed decal in a level, extending LevelObjectData with an id, a 2D scale and a rotation. The
 * XML constructor lets the base read the node list first, then picks out the id, s and r tags from
 * the same list. GetXMLString wraps the id, the GetXMLString(false) output, the scale and the
 * rotation in one dcl element.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

[Serializable]
public class LevelDecalData : LevelObjectData
{
    public int id;
    public Vector2 scale;
    public float rotation;

    public LevelDecalData() : base(){
        
    }

    public LevelDecalData(string aName, int anId, Vector3 aPosition, Vector2 aScale, float aRotation) : base(aName, aPosition)
    {
        id = anId;
        scale = aScale;
        rotation = aRotation;
    }

    public LevelDecalData(XmlNodeList xmlNodes) : base(xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "id":
                    id = int.Parse(node.InnerText);
                    break;   
                case "s":
                    scale = Ixtefen.Utils.ParseVector2(node.InnerText);
                    break;
                case "r":
                    rotation = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public string GetXMLString()
    {
        string xml = @"<dcl>";
        xml += @"<id>" + id + @"</id>";
        xml += GetXMLString(false);
        // Scale is written as x,y in the invariant culture, e.g. "1.5,2", the text the s case
        // parses back.
        xml += @"<s>" + scale.x.ToString(CultureInfo.InvariantCulture) + @"," + scale.y.ToString(CultureInfo.InvariantCulture) + @"</s>";
        xml += @"<r>" + rotation.ToString(CultureInfo.InvariantCulture) + @"</r>";
        xml += @"</dcl>";

        return xml;
    }

    public LevelDecalData Clone()
    {
        // Copies the base's _name and _position fields through the initializer, so the copy needs
        // no XML round trip.
        return new LevelDecalData()
        {
            name = this._name,
            position = this._position,
            id = this.id,
            scale = this.scale,
            rotation = this.rotation,
        };
    }
}
