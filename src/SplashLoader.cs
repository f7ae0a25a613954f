/*
 * On start, refreshes game data and then loads the Menu scene asynchronously.
 */
using UnityEngine;

public class SplashLoader : MonoBehaviour
{
	void Start () 
    {
        DataManager.Instance.CheckAndUpdateGameData();
        SceneManager.LoadSceneAsync("Menu");
	}
}
