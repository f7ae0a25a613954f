/*
 * Level border settings (id, alpha, size) that round-trip through a small brd XML fragment. The
 * XmlNodeList constructor reads the child tags id, a and s that GetXMLString writes; it ignores
 * tags it does not know, and missing tags keep their defaults. An id of -1 marks no border, so
 * nothing is written for it.
 */
using System;
using System.Globalization;
using System.Xml;

[Serializable]
public class LevelBorderData
{
    public string name;
    public int id = -1;
    public float alpha = 1;
    public float size = 50;

    public LevelBorderData()
    {

    }


    public LevelBorderData(string aName, int anId, float aSize, float anAlpha)
    {
        name = aName;
        id = anId;
        size = aSize;
        alpha = anAlpha;
    }

    public LevelBorderData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "id":
                    // int.Parse throws on malformed or empty text, so a bad id tag stops the whole
                    // load.
                    id = int.Parse(node.InnerText);
                    break;
                case "a":
                    alpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
                case "s":
                    size = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public string GetXMLString()
    {
        if (id == -1)
        {
            return string.Empty;
        }

        // e.g. id 3, alpha 0.5, size 50 gives <brd><id>3</id><a>0.5</a><s>50</s></brd>.
        string xml = @"<brd>";
        xml += @"<id>" + id + @"</id>";
        xml += @"<a>" + alpha.ToString(CultureInfo.InvariantCulture) + @"</a>";
        xml += @"<s>" + size.ToString(CultureInfo.InvariantCulture) + @"</s>";
        xml += @"</brd>";

        return xml;
    }

    public LevelBorderData Clone()
    {
        return new LevelBorderData(name, id, size, alpha);
    }
}
