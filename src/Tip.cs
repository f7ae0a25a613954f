#if UNITY_ANDROID
#define MM_UNITY
#endif


using UnityEngine;
using Flush;
using TMPro;

using System.Collections.Generic;

public class Tip : MonoBehaviour
{
    
    public GameObject tipObj;
    public GameObject label ;
    public GameObject labelModle;
    public GameObject spriteModle;
    public GameObject bgBar;
    public float bgBorder=1;
    public float tipLenght;
    public TextMeshPro text ;
    public Sprite[] tipSprite;
    public string tipString;
    DataManager dataManager;
    static Dictionary<string,int> TipItemType;
    List<GameObject> tipList = new List<GameObject>();
    // Use this for initialization
    void Start()
    {
        dataManager = DataManager.Instance;
        bgBar.SetActive(false);
    }

    void FixedUpdate()
    {
        SetTip();
    }
    public void ShowTip(BoosterType boosterType)
    {

        QuickItem qtItem = dataManager.GetQuickItem(boosterType);
        if (qtItem.isOnDiscount && qtItem.recommendDiscountOneTurn < qtItem.maxRecommendDiscountOneTurn)
        {
            tipString = qtItem.DiscountText;

            tipObj = TipCreate(qtItem.DiscountText);

            qtItem.recommendDiscountOneTurn++;
           
        }
        else
        {
            
            tipObj = TipCreate(qtItem.TipsText);
        }
        Invoke("HideTip", 2f);
        bgBar.SetActive(true);

    }
    public void ShowTip(string tipString)
    {
        this.tipString = tipString;
        tipObj = TipCreate(tipString);
        Invoke("HideTip", 2f);
        bgBar.SetActive(true);
    }
    public void HideTip()
    {


        tipList.Clear();
        bgBar.SetActive(false);
        Destroy(tipObj);
        EventManager.TipHide();
        tipString = null;
        CancelInvoke("HideTip");
    }

    public void ChangeTipText(string str)
    {
        if (tipString == null || tipString != str)
        {
            HideTip();
            ShowTip(str);
        }
        else
        {
            CancelInvoke("HideTip");
            
            Invoke("HideTip", 2f);
        }

    }


    void OnItemRecommend( BoosterType boosterType)
    {
        ShowTip(boosterType);
    }

    #region  Event Implementation

    void OnEnable()
    {
        EventManager.OnItemRecommend += OnItemRecommend;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnItemRecommend -= OnItemRecommend;
    }


    #endregion

    public GameObject TipCreate(string tipString)
    {
        this.tipString = tipString;
        if (tipObj != null)
        {
            Destroy(tipObj);
        }
        tipList.Clear();
        tipObj = new GameObject("TipCreate");
        tipObj.transform.parent = label.transform;
        tipObj.transform.localPosition = Vector3.zero;
        tipObj.SetActive(false);
        string[] ss = tipString.Split('@');
        for (int i = 0; i < ss.Length; i++)
        {
            if (i % 2 == 0)
            {
                GameObject word = Instantiate(labelModle);
                TextMeshPro textMesh = word.GetComponent<TextMeshPro>();
                textMesh.text = ss[i];
                word.transform.parent = tipObj.transform;
                word.transform.localPosition = Vector3.zero;
                tipList.Add(word);
            }
            else
            {
                GameObject go = Instantiate(spriteModle);
                SpriteRenderer shieldtip = go.GetComponent<SpriteRenderer>();
                switch (ss[i])
                {
                    case "Shield":
                        shieldtip.sprite = tipSprite[0];

                        break;
                    case "Bomb":

                        shieldtip.sprite = tipSprite[1];
                        break;

                    case "Thumderbolt":

                        shieldtip.sprite = tipSprite[2];
                        break;
                    case "PowerSlash":

                        shieldtip.sprite = tipSprite[3];
                        break;
                    case "DragonBreath":

                        shieldtip.sprite = tipSprite[4];
                        break;
                    case "YinYang":

                        shieldtip.sprite = tipSprite[5];
                        break;
                } 
                go.transform.parent = tipObj.transform;
                tipList.Add(go); 
            }
        } return tipObj;
    }
    

    void SetTip()
    {

        Vector3 tempvec3 = Vector3.zero;
        float tempWidth = 0;
        if (tipList.Count > 0)
        {
            bgBar.SetActive(true);
        }
        for (int i = 0; i < tipList.Count; i++)
        {
            if (i % 2 == 0)
            {
                // text
                TextMeshPro word = tipList[i].GetComponent<TextMeshPro>();
                word.transform.localPosition = new Vector3(tempWidth + word.preferredWidth / 2, 0, 0);
                tempWidth += Ixtefen.Utils.GetTextWidth(word, true);
              

                tempvec3 += word.transform.localPosition;

            }
            else
            {
                SpriteRenderer shieldtip = tipList[i].GetComponent<SpriteRenderer>();
                shieldtip.transform.localPosition = new Vector3(tempWidth + shieldtip.bounds.size.x / 2, 0, 0);
                tempWidth += shieldtip.bounds.size.x;

                tempvec3 += shieldtip.transform.localPosition;
            }
        }

        tipLenght = tempWidth;
        tempvec3 = new Vector3(tempWidth / 2, 0, 0);
        for (int i = 0; i < tipList.Count; i++)
        {
            tipList[i].transform.localPosition -= tempvec3;
        }
        bgBar.transform.localScale = new Vector3(0.20618556f * (tipLenght + bgBorder), bgBar.transform.localScale.y, bgBar.transform.localScale.z);

        if (tipObj != null)
        {
            tipObj.SetActive(true);
        }

    }
}
