/*
 * Shows the product name and "version (build)" in two labels on wake; Init points the scroller at
 * the main camera with a content size of 12.
 */
using UnityEngine;
using TMPro;

public class AboutContent : PopupContent {

    [Header("Linked Objects")]
    public Scroller scroller;

    public TextMeshPro labelAppName;
    public TextMeshPro labelVersion;

    public void Init()
    {
        scroller.SetScrollCamera(Camera.main);
        scroller.contentSize = 12;
    }

    void Awake()
    {
        labelAppName.text = BundleInfo.productName;
        labelVersion.text = BundleInfo.version + " (" + BundleInfo.buildNumber + ")";
    }
}
