using System;
using System.IO;
using System.Xml;
using Xunit;

public class LevelDataTests
{
	/// <summary>
	/// Each level as the game reads it, written back by the level editor's GetXMLString, is the shipped raw
	/// level XML, and reads back the same: shape, stars, obstacles with their paths, pods, bonuses, bosses.
	/// </summary>
	[Fact]
	public void ShippedLevelsWrittenByTheEditorReadBackTheSame()
	{
		LevelData[] levels = TestSetup.NewGame().GetLevels("Main");
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, miraTo.Config.rawDataPath, "LevelData.xml")))
			dir = Path.GetDirectoryName(dir.TrimEnd('/'));
		XmlNodeList shipped = Load(File.ReadAllText(Path.Combine(dir, miraTo.Config.rawDataPath, "LevelData.xml"))).GetElementsByTagName("level");
		Assert.Equal(shipped.Count, levels.Length);
		for (int i = 0; i < levels.Length; i++)
		{
			string written = levels[i].GetXMLString();
			Assert.Equal(shipped[i].OuterXml, written);
			Assert.Equal(written, new LevelData(Load(written).DocumentElement.ChildNodes).GetXMLString());
		}

		LevelData level13 = new LevelData(Load(levels[12].GetXMLString()).DocumentElement.ChildNodes);
		Assert.Equal(levels[12].obstacles[0].points, level13.obstacles[0].points);
		Assert.Equal(2, level13.electricPods[0].connectId);
		Assert.Equal(levels[27].obstacles[0].pathData.points, new LevelData(shipped[27].ChildNodes).obstacles[0].pathData.points);
	}

	static XmlDocument Load(string xml)
	{
		var doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc;
	}
}
