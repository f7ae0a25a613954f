/*
 * Shows the contact-us popup. Awake fills the title and body with localized text, and Init aims
 * the scroller at the main camera and sets its scrollable content size.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class CNContactUsContent : PopupContent
{
    #region Inspector Variables
    [Header("Linked Objects")]
    public Scroller scroller;
    public TextMeshPro labelTitle;
    public TextMeshPro labelContent;
    #endregion

    #region Init

    public void Init()
    {

        scroller.SetScrollCamera(Camera.main);


        scroller.contentSize = 6.5f;
    }

    void Awake()
    {
        labelTitle.text = LocalizationManager.GetTermTranslation("ABOUT/CONTACT_US");
        labelContent.text = LocalizationManager.GetTermTranslation("ABOUT/TEL");
    }

}

    #endregion
