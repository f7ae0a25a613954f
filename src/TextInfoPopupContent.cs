/*
 * Shows a titled text message with one button, and any button press closes the popup.
 */
using UnityEngine;

public class TextInfoPopupContent : PopupContent
{
    /**
     * Linked Objects
     */
    [Header ("Linked Objects")]
    public TMPro.TextMeshPro titleLabel;
    public TMPro.TextMeshPro descLabel;
    public StandardButton button;

    // PUBLIC FUNCTIONS  

    public void Init (string popupTitle, string textTitle, string text, string buttonText, bool isCloceButtonVisible = true) 
    {
        // An empty popupTitle leaves the popup's existing title in place.
        if (!string.IsNullOrEmpty(popupTitle))
        {       
            popup.SetTitleText(popupTitle);
        }
        titleLabel.text = textTitle;
        descLabel.text = text;
        button.text = buttonText;
        popup.closeButtonVisible = isCloceButtonVisible;
    }

    // PRIVATE FUNCTIONS

    private void On_ButtonUp (Button button)
    {
        popup.Close (true, true);
    }
}
