/*
 * Tutorial asset that draws a fixed red dashed line with two labels near its end. The UpdateAlpha
 * override fades the line and both labels together with the base asset. Awake draws before calling
 * the base Awake, so dashline is already set if the base calls UpdateAlpha while it starts.
 */
using UnityEngine;
using Vectrosity;
using TMPro;
using Holoville.HOTween;

public class TutorialWrongSlashAsset : TutorialAsset
{
    #region Link to Game Object
    [Header("Linked Objects")]
    public GameObject labelContainer;
    public TextMeshPro label1, label2;
    #endregion

    #region Materials
    [Header("Mateials")]
    public Material dashlineMaterial;
    #endregion

    #region VectorLine Variables
    VectorLine dashline;
    Vector3[] dashlinePoints;
    #endregion

    protected override void Awake()
    {
        Draw(new Vector2(-1.52f, 0f), new Vector2(1.45f, 0f));
        base.Awake();

        _assetAnimShowTime = 1f;
        _assetDuration = -1;
    }

    /// <summary>
    /// Creates a new line on every call and parents it to this asset, so the line follows the
    /// asset's transform.
    /// </summary>
    public void Draw(Vector2 startPoint, Vector2 endPoint)
    {
        // dir points 0.3 units from the end back toward the start. The labels therefore sit 0.3
        // units past the end: for (-1.52,0) to (1.45,0), dir is (-0.3,0), so the labels go to
        // (1.75,0).
        Vector2 dir = (startPoint - endPoint).normalized * 0.3f;

        dashlinePoints = new Vector3[] { startPoint, endPoint };
        dashline = new VectorLine("Slash Dashline", dashlinePoints, new Material(dashlineMaterial), miraTo.Config.dashlineThickness, LineType.Continuous);
        dashline.layer = LayerMask.NameToLayer(miraTo.Config.layerNameUI);
        dashline.textureScale = 1f;
        // The red channel is 225/255, about 0.88, with alpha left at 1.
        dashline.material.color = new Color(225f / 255f, 0f, 0f);
        dashline.Draw3D();
        dashline.vectorObject.transform.parent = transform;

        labelContainer.transform.localPosition = endPoint - dir;
    }

    protected override void UpdateAlpha(float alpha, float time, bool withAnimation, bool silence)
    {
        base.UpdateAlpha(alpha, time, withAnimation, silence);

        // Only the alpha changes, so the red tint stays.
        Color dashlineColor = dashline.material.color;
        dashlineColor.a = alpha;
        if (withAnimation)
        {
            HOTween.To(dashline.material, time, new TweenParms()
                    .Prop("color", dashlineColor)
               );
        }
        else
        {
            dashline.material.color = dashlineColor;
        }

        UpdateLabelAlpha(label1, alpha, time, withAnimation);
        // The second label fades to half the asset's alpha, so it reaches 0.5 when the asset is at
        // 1.
        UpdateLabelAlpha(label2, alpha * 0.5f, time, withAnimation);
    }

    void UpdateLabelAlpha(TextMeshPro label, float alpha, float time, bool withAnimation)
    {
        Color labelColor = label.color;
        labelColor.a = alpha;
        if (withAnimation)
        {
            HOTween.To(label, time, new TweenParms()
                    .Prop("color", labelColor)
               );
        }
        else
        {
            label.color = labelColor;
        }
    }
}
