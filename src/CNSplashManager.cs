/*
 * Decides at startup whether to play the opening comic, using a PlayerPrefs flag. Awake chooses
 * the path, and Start either runs the comic or loads the Menu scene right away. When the comic
 * finishes, the Menu scene loads one second later.
 */
using UnityEngine;

public class CNSplashManager : MonoBehaviour
{
    private const string KEY_COMIC_DID_SHOW = "comic_did_show";
    private bool isShowOpening;
    public OpeningComic m_comic;
    public TMPro.TextMeshPro loadingLabel;
	
	void Awake ()
	{
	    isShowOpening = true;
	    // Any stored value above zero means the comic was already shown, so it is hidden and
	    // skipped.
	    int didShowComic = PlayerPrefs.GetInt(KEY_COMIC_DID_SHOW, 0);
	    if (didShowComic > 0) {
	        isShowOpening = false;
            Debug.Log(">>> Did show once, auto skip comic !!");
	        if (m_comic != null) {
	            m_comic.gameObject.SetActive(false);
	        }
	    } else {
	        if (m_comic != null) {
	            m_comic.gameObject.SetActive(true);
	        }
	        // The flag is saved before the comic plays. Because of this, a later launch skips the
	        // comic even if this run is closed partway through it.
	        PlayerPrefs.SetInt(KEY_COMIC_DID_SHOW, 1);
	    }
		
		loadingLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/LOADING");
	}
	
	void Start ()
	{
		if (isShowOpening) {
            ShowOpening();
        } else {
            LoadNextScene();
        }
	}
	
	public void ShowOpening()
	{
		if (m_comic != null) {
			m_comic.StartComic(OnComicComplete);
		}
	}
	
	private void OnComicComplete()
	{
		m_comic.gameObject.SetActive(false);
		// Invoke looks the method up by name, so renaming LoadNextScene would quietly stop the
		// delayed load.
		Invoke("LoadNextScene", 1.0f);
	}
	
	public void LoadNextScene()
	{
		SceneManager.LoadSceneAsync("Menu");
	}
}
