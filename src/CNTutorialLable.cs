#if UNITY_ANDROID
#define MM_UNITY
#endif


using UnityEngine;
using I2.Loc;
using TMPro;


public class CNTutorialLable : MonoBehaviour
{

    public TextMeshPro text;

    public void Show(string str)
    {

        text.text = str;


        gameObject.SetActive(true);


    }

    public void Init(Vector2 point,string textID,string sortingLayerName=null)
    {
        transform.position = new Vector3(point.x, point.y, transform.position.z);

        if (!string.IsNullOrEmpty(sortingLayerName))
        {

            foreach (Transform t in transform)
            {
                SpriteRenderer s = t.GetComponent<SpriteRenderer>();
                if (s != null)
                {

                    s.sortingLayerName = sortingLayerName;

                }
            }
        }
        print(textID);
        print(LocalizationManager.GetTermTranslation(textID, false, 0));
        Show(LocalizationManager.GetTermTranslation(textID, false, 0));
        if (Screen.width / Screen.height == 1)
        {
            print("yes");
        }
        print(Screen.width / Screen.height - 1);
    }

    public void InDestroy()
    {
        Destroy(gameObject);
         
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }


}
