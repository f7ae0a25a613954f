/*
 * Shows a loading screen, optionally starts screen recording, then asynchronously loads the scene
 * that SceneManager reports as next. Start first picks the artwork from the level mode. If
 * recording is requested, Start then polls UpdateRecordingStatus every 0.1 seconds until recording
 * is confirmed or timeOut passes; otherwise it goes straight to LoadScene. LoadScene clears the
 * recording flag and, for the Menu scene only, refreshes game and user data before loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class Loader : MonoBehaviour 
{
    [Header("Linked Objects")]
    public LoaderAnimation loaderAnimation;
    public SpriteRenderer imageRenderer;
    public TextMeshPro loaderLabel;
    [Header("Sprites")]
    public Sprite spriteMaster;
    public Sprite spriteNinja;

    private bool isRecodingStart;
    private float timeStart;

    private bool isLoadingEndStart = true;
    /// <summary>
    /// Seconds UpdateRecordingStatus waits for recording to begin before giving up and loading
    /// anyway.
    /// </summary>
    private float timeOut = 10f;
    #region UNITY
    private void Start () 
    {
        PlayerPrefs.Save();
        isLoadingEndStart = true;
        Resources.UnloadUnusedAssets();
        loaderLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/LOADING");
        imageRenderer.sprite = DataManager.Instance.currentLevelMode == LevelMode.Casual ? spriteMaster : spriteNinja;
        loaderAnimation.Show ();
        GameAPI.Instance.OnLoadingScene();

        if (DataManager.Instance.isUseScreenRecording)
        {
            Yodo1SDK.CustomEvent("Replay_Start");
            UReplayKit.StartRecording(true);
            // Loading is deferred so the next scene starts only once recording is actually
            // running.
            Invoke("UpdateRecordingStatus",0.1f);
            timeStart = Time.time;
        }
        else
        {
            if(UReplayKit.IsReplayKitSupported)
            {
                Yodo1SDK.CustomEvent("Replay_Null");
            }
            StartCoroutine (LoadScene (0f));
        }
	}

    private void UpdateRecordingStatus()
    {
        if(DataManager.Instance.isUseScreenRecording)
        {
            if(UReplayKit.IsRecording)
            {
                StartCoroutine (LoadScene (0f));
            }
            else 
            {
                // With timeOut 10 and a 0.1 s poll, up to about 100 checks run; after that the
                // half-started recording is stopped and discarded so loading is not blocked.
                if(Time.time - timeStart > timeOut)
                {
                    UReplayKit.StopRecording();
                    UReplayKit.Discard();
                    StartCoroutine (LoadScene (0f));
                }
                else
                {
                    Invoke("UpdateRecordingStatus",0.1f);
                }
            }
        }
        else
        {
            StartCoroutine (LoadScene (0f));
        }
    }
    #endregion

    private IEnumerator LoadScene(float delay) 
    {
        // Reset before loading, so a later Start records only if the flag is set again.
        DataManager.Instance.isUseScreenRecording = false;
        yield return new WaitForSeconds(delay);
        string sceneName = SceneManager.GetSceneNameToLoad();

        // Only the Menu scene gets a game and user data refresh before it loads.
        if (sceneName == "Menu")
        {
            DataManager dataManager = DataManager.Instance;
            dataManager.CheckAndUpdateGameData();
            dataManager.CheckAndUpdateUserData();
        }

        // An empty name means there is nothing to load, so an error is logged and no scene is
        // loaded.
        if(sceneName != string.Empty)
        {
            SceneManager.LoadSceneAsync(sceneName);
        }
        else
        {
            Debug.LogError("Scene name is wrong!");
        }
    }
}
