using System.IO;
using miraTo;

/// <summary>
/// Makes the encrypted game data that the game reads from Resources (Data/LevelData and
/// Data/GameSettings) out of the plain XML in Config.rawDataPath, with the game-data public key.
/// </summary>
public static class DataTool
{
	public static void EncryptGameData(string projectRoot)
	{
		foreach (string name in new[] { Config.levelDataFilename, Config.gameSettingsFilename })
		{
			string plain = Path.Combine(projectRoot, Config.rawDataPath + name + ".xml");
			string encrypted = Path.Combine(projectRoot, "Assets/Resources/Data/" + name + ".bytes");
			Crypto.EncryptFile(plain, encrypted, UserDData.GP21());
		}
	}
}
