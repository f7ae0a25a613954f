/*
 * Boss setup for a level: boss type, level, and one hit-point value per LevelMode, indexed by the
 * mode's int (Casual 0, Ninja 1). It round-trips through the XML tags t, l, hp and hp_n. When
 * writing, hit points of zero or less, including the -1 default, are left out, so they read back
 * as -1.
 */
using System.Xml;

[System.Serializable]
public class LevelBossData
{
    public BossType type;
    public int level = 1;
	/// <summary>
	/// Two slots, because LevelMode has exactly Casual and Ninja; -1 means unset.
	/// </summary>
	public int[] hps = new int[] { -1, -1 };

    public LevelBossData()
    {

    }

    public LevelBossData(BossType aType, int aLevel, int hpInCasual, int hpInNinjaMode)
    {
        type = aType;
        level = aLevel;
		hps [(int)LevelMode.Casual] = hpInCasual;
		hps [(int)LevelMode.Ninja] = hpInNinjaMode;

    }

    public LevelBossData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "t":
                    type = (BossType)int.Parse(node.InnerText);
                    break;
                case "l":
                    level = int.Parse(node.InnerText);
                    break;
                case "hp":
				hps [(int)LevelMode.Casual] = int.Parse (node.InnerText);
                    break;
			case "hp_n":
				hps [(int)LevelMode.Ninja] = int.Parse (node.InnerText);
				break;
            }
        }
    }

    public string GetXMLString()
    {
        string xml = @"<boss>";
        xml += @"<t>" + (int)type + @"</t>";
        xml += @"<l>" + level + @"</l>";
		if (hps [(int)LevelMode.Casual] > 0) {
			xml += @"<hp>" + hps [(int)LevelMode.Casual] + @"</hp>";
		}
		if (hps [(int)LevelMode.Ninja] > 0) {
			xml += @"<hp_n>" + hps [(int)LevelMode.Ninja] + @"</hp_n>";
		}
        xml += @"</boss>";

        return xml;
    }

    public LevelBossData Clone()
    {
        return new LevelBossData(type, level, hps[(int)LevelMode.Casual], hps[(int)LevelMode.Ninja]);
    }

	/// <summary>
	/// Ninja falls back to the Casual value when its own is not positive, e.g. hps {300, -1} gives
	/// 300 for Ninja; Casual returns its slot as is, even -1.
	/// </summary>
	public float GetBossHp(LevelMode levelMode) {
		if (levelMode == LevelMode.Casual) {
			return hps [(int)LevelMode.Casual];
		} else {
			return hps [(int)LevelMode.Ninja] > 0 ? hps [(int)LevelMode.Ninja] : hps [(int)LevelMode.Casual];
		}
	}
}
