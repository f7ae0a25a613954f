/*
 * Shows the power-slash tutorial text at a fixed spot and checks once a second. When the
 * controller's slash type is no longer power slash, it hides the label, which then fades out and
 * destroys itself.
 */
using System.Collections;
using UnityEngine;

public class PowerSlashInfo : GameHudInfo
{

    public void Init(GameController controller)
    {
		Init(I2.Loc.LocalizationManager.GetTermTranslation("TUTORIAL/POWER_SLASH"), controller,
            new Vector3(0, 4.39f, 0));

        StartCoroutine(_CheckSlashType());
    }

    private IEnumerator _CheckSlashType()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (gameController.slashType != SlashType.PowerSlash)
            {
                Hide();
                break;
            }
        }
    }
}
