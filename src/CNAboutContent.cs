/*
 * Fills and shows the About popup. Awake reads the app version from the Yodo1 SDK and sets the
 * localized app name. Init later points the scroller at the main camera, chooses which info label
 * is visible for the publish channel, and writes text into both labels. Both info texts start from
 * the localized ABOUT/INFO template formatted with the stored version, and the CT text adds the
 * ABOUT/INTRO term.
 */
using UnityEngine;
using Yodo1;
using I2.Loc;
using TMPro;
/// <summary>
/// Class using interact with content of About Popup.
/// </summary>
public class CNAboutContent : PopupContent {

	#region Public Variables
	[Header("Linked Objects")]
	public Scroller scroller;
	public TextMeshPro labelAppName;
    public TextMeshPro labelVersion;
    public TextMeshPro labelInfoNormal;
    public TextMeshPro labelInfoCT;
    public string appVersion;
	public string appName;
    public string bundleVersion;
	#endregion

	#region Public Functions
	/// <summary>
	/// Init the content
	/// </summary>
	public void Init()
	{
		scroller.SetScrollCamera(Camera.main);
        scroller.contentSize = 1f;

        // Visibility is chosen before the text is set, and both labels are filled either way.
        ShowLabelInfoWithChannel();

        SetAboutLabelContent();
    }
	#endregion

	#region Private Functions
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		appVersion = Yodo1SDK.BundleVersion;
		appName = Application.productName;

        // set app Name and version name
        labelAppName.text 	= LocalizationManager.GetTermTranslation("ABOUT/APP_NAME");
        // Combines the SDK bundle version with BundleInfo.buildNumber, e.g. 1.2.0 (45), but the
        // label is hidden right after, so this text is not shown from here.
        labelVersion.text = appVersion + " (" + BundleInfo.buildNumber + ")";

        //设置版本号隐藏
        labelVersion.gameObject.SetActive(false);
    }

    void ShowLabelInfoWithChannel()
    {
        labelInfoNormal.gameObject.SetActive(true);
        labelInfoCT.gameObject.SetActive(false);

        // The CT channel swaps the defaults and shows only labelInfoCT; every other channel keeps
        // labelInfoNormal.
        if(Yodo1SDK.publishChannelCode == PublishChannelCode.CT)
        {
            labelInfoNormal.gameObject.SetActive(false);
            labelInfoCT.gameObject.SetActive(true);
        }
    }

    void SetAboutLabelContent()
    {
        // 常规渠道
        labelInfoNormal.text = InfoString;

        // CT渠道
        labelInfoCT.text = InfoStringCT;
    }
	#endregion

	#region Properties
	public string InfoString
	{
		get
		{
			// appVersion fills the {0} slot of the translated template, so this getter relies on
			// Awake having already stored it.
			string infoText = string.Format(LocalizationManager.GetTermTranslation("ABOUT/INFO"), appVersion);
			return infoText;
		}
	}

    public string InfoStringCT
    {
        get
        {
            // info about this game and social channel introduction
            string infoText = InfoString + "\n" + LocalizationManager.GetTermTranslation("ABOUT/INTRO");

            return infoText;
        }
    }
	#endregion
}
