/*
 * Routes scene changes through a loader scene, keeping the target scene name and a Hashtable of
 * arguments in static fields that outlive the scene load and are read back through the getters.
 * Each load passes through ChangeCurrentSceneName, which records the name and raises
 * EventManager.SceneChanged only when the name differs from the current one.
 */
using System.Collections;
using UnityEngine;

public static class SceneManager
{
    private static Hashtable sceneArguments;
	
	private static string _currentSceneName;
	public static string currentSceneName 
	{
		get
		{
			return _currentSceneName;
		}
	}

	private static string sceneNameToLoad = null;
	
    public static void LoadSceneWithLoader(string sceneName, Hashtable arguments)
    {
        sceneNameToLoad = sceneName;
        sceneArguments = arguments;
        // Only Loader is recorded as current here; the target becomes current when it is later
        // loaded through LoadScene or LoadSceneAsync.
        LoadScene("Loader");
    }

    public static void LoadGame(int level, int bossBoosterLevel = -1)
    {
        if (KTManager.IsIOSDeviceRuntime)
            KTPlay.SetNotificationEnabled(false);

        // The entry cost is charged before the load starts.
        DataManager.Instance.CostEnterGame();
		EventManager.LevelLoadStart(level);

        LoadSceneWithLoader("Game", Hash("level", level, "boss_booster", bossBoosterLevel));
    }

    public static void LoadMap(int levelToShow, bool openNewLevel, MapMenu.ShowReason showReason)
    {
        LoadSceneWithLoader("Menu", Hash("show", "map",
                                "level_to_show", levelToShow,
                                "open_new_level", openNewLevel,
                                "show_reason", showReason));
    }

    public static void LoadScene(string sceneName)
	{
		ChangeCurrentSceneName(sceneName);
        Application.LoadLevel(sceneName);
    }

	public static void LoadSceneAsync(string sceneName)
	{
		ChangeCurrentSceneName(sceneName);
        Application.LoadLevelAsync(sceneName);
    }

    public static Hashtable GetSceneArguments()
    {
        return sceneArguments;
    }

    public static string GetSceneNameToLoad()
    {
        return sceneNameToLoad;
    }
	

    /// <summary>
    /// Pairs arguments as key then value: Hash("level", 3, "boss_booster", -1) gives two entries.
    /// An odd count logs an error and returns null, and a repeated key throws in Hashtable.Add.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Scene Manager Error: Hash requires an even number of arguments!");
            return null;
        }
        else
        {
            for (int i = 0; i < args.Length - 1; i += 2)
                hashTable.Add(args[i], args[i + 1]);
        }

        return hashTable;
    }

	private static void ChangeCurrentSceneName(string sceneName)
	{
        if (_currentSceneName == sceneName)
        {
            return;
        }

        _currentSceneName = sceneName;
		EventManager.SceneChanged(sceneName);
	}
}
