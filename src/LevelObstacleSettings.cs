/*
 * Fire-mode settings for an obstacle that round-trip through a set XML element. GetXMLString
 * always writes fe as 1 or 0, and writes fi, fd and fo only when fire mode is enabled. The
 * XmlNodeList constructor reads whichever of these tags are present.
 */
using System;
using System.Globalization;
using System.Xml;

[Serializable]
public class LevelObstacleSettings
{
    public bool fireModeEnabled;
    public float fireModeInterval;
    public float fireModeDelay;
    /// <summary>
    /// Defaults to true; because fo is only written when fire mode is enabled, a disabled setting
    /// read back from XML keeps this at true.
    /// </summary>
    public bool fireModeOn = true;

    public LevelObstacleSettings()
    {
        
    }

    public LevelObstacleSettings(bool aFireModeEnabled, float aFireModeInterval, float aFireModeDelay, bool aFireModeOn)
    {
        fireModeEnabled = aFireModeEnabled;
        fireModeInterval = aFireModeInterval;
        fireModeDelay = aFireModeDelay;
        fireModeOn = aFireModeOn;
    }

    /// <summary>
    /// Unknown tags are skipped and missing ones keep the field defaults. Floats are parsed with
    /// the invariant culture, so the writer must use the same culture.
    /// </summary>
    public LevelObstacleSettings(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "fe":
                    // Only the exact text "1" counts as true; any other text, even "true", gives
                    // false.
                    fireModeEnabled = node.InnerText == "1";
                    break;
                case "fi":
                    fireModeInterval = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
                case "fd":
                    fireModeDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
                case "fo":
                    fireModeOn = node.InnerText == "1";
                    break;
            }
        }
    }

    public string GetXMLString()
    {
        string xml = @"<set>";
        // e.g. enabled with interval 2, delay 0.5 and on gives
        // <set><fe>1</fe><fi>2</fi><fd>0.5</fd><fo>1</fo></set>; disabled gives
        // <set><fe>0</fe></set>.
        xml += @"<fe>" + (fireModeEnabled ? @"1" : @"0") + @"</fe>";

        if (fireModeEnabled)
        {
            xml += @"<fi>" + fireModeInterval.ToString(CultureInfo.InvariantCulture) + @"</fi>";
            xml += @"<fd>" + fireModeDelay.ToString(CultureInfo.InvariantCulture) + @"</fd>";
            xml += @"<fo>" + (fireModeOn ? @"1" : @"0") + @"</fo>";
        }

        xml += @"</set>";

        return xml;
    }

    public LevelObstacleSettings Clone()
    {
        return new LevelObstacleSettings(fireModeEnabled, fireModeInterval, fireModeDelay, fireModeOn);
    }
}
