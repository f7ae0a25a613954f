/*
 * Draws a horizontal progress bar from meshes built in code. Awake builds a quad for the target
 * bar that covers the full texture and is centred on the object. InitBambooBar shows current
 * versus target progress with a ribbon at the target, while InitHitPointBar hides the target bar
 * and shows only the remaining amount. SetPercentage moves the right-hand corners of the shared
 * points and uv arrays, so each call builds on earlier ones, and rebuilds the glow mesh. The glow
 * colour is then pulsed without end by HOTween.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using I2.Loc;
using Ixtefen;

public class TargetPercentShowcase : MonoBehaviour
{
    /// <summary>
    /// Random extra width, in local units, added to the top-right corner so that the bar's cut edge
    /// slants.
    /// </summary>
    private const float sliceOffsetMinX = 0.025f;
    private const float sliceOffsetMaxX = 0.075f;

    // PRIVATE VARIABLES
    private float barOffset;
    private Vector2 size;
    private Vector3 ribbonSize;
    private Vector3 ribbonLocalPosition;

    private Vector2 pivot = new Vector2 (0.5f, 0.5f);

    private Vector2 textureSize = new Vector2 (589, 28);

    private MeshFilter   meshFilter;
    private MeshFilter   meshFilter3;
    private MeshBuilder  meshBuilder;
    private MeshBuilder  meshBuilder2;
    private Vector3[]    points;
    private Vector2[]    uv;
    private Vector3      center;

    /**
     * Materials
     */
    [Header("Materials")]
    public Material hpMaterial;
    /**
     * Linked Objects
     */
    [Header ("Linked Objects")]
    public TMPro.TextMeshPro label;
    public GameObject targetBar;
    public GameObject missBar;
    public GameObject glowBar;
    public Transform ribbon;
    // PUBLIC FUNCTIONS

    void Awake ()
    {
        meshFilter = targetBar.GetComponent<MeshFilter>();
        meshFilter3 = glowBar.GetComponent<MeshFilter>();

        meshBuilder = new MeshBuilder ();
        meshBuilder2 = new MeshBuilder ();
        // Converts the texture's pixel size to local units using the configured ratio.
        size = new Vector2 (textureSize.x * miraTo.Config.pixelToPointRatio, textureSize.y * miraTo.Config.pixelToPointRatio);

        ribbonSize = ribbon.GetComponent<Renderer>().bounds.size;
        ribbonLocalPosition = ribbon.localPosition;

        center = new Vector3 (-size.x * pivot.x, -size.y * pivot.x, 0f);
        points = new Vector3[4];
        // Corner order is 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right; the uv array
        // follows the same order.
        points[0] = center;
        points[1] = new Vector3 (center.x, center.y + size.y, 0f);
        points[2] = new Vector3 (center.x + size.x, center.y + size.y, 0f);
        points[3] = new Vector3 (center.x + size.x, center.y, 0f);

        uv = new Vector2[4];
        uv[0] = Vector2.zero;
        uv[1] = new Vector2(0f, 1f);
        uv[2] = new Vector2(1f, 1f);
        uv[3] = new Vector2(1f, 0f);

        UpdateShape(meshBuilder);

        meshFilter.sharedMesh = meshBuilder.CreateMesh();
    }

    public void InitBambooBar (float currentPercent, float targetPercent)
    {
        SetText (currentPercent, targetPercent);
        Material targetMaterial = glowBar.GetComponent<Renderer> ().material;
        //               r   g  b   a
        targetMaterial.color = new Color(1f, 0.84705883f, 0f, 1f); // Yellow

        Color colorTo = new Color(1f, 0.84705883f, 0f, 0.65f);
        ribbon.gameObject.SetActive (true);
        ribbonLocalPosition.x = GetRibbonX (targetPercent);
        ribbon.localPosition = ribbonLocalPosition;

        SetPercentage (currentPercent, targetPercent);

        // Loops -1 with yoyo pulses the colour between the two values without end, 0.5 s each way.
        HOTween.To (targetMaterial, 0.5f, new TweenParms().Prop("color", colorTo).Loops(-1, LoopType.Yoyo));
    }

    public void InitHitPointBar (float leftShapePercent)
    {
        SetText (leftShapePercent, 0f);
        Material targetMaterial = glowBar.GetComponent<Renderer> ().material;
        //               r   g    b   a
        targetMaterial.color = new Color(1f, 1f, 1f, 0f);

        Color colorTo = new Color(1f, 1f, 1f, 0.35f);
        targetBar.SetActive (false);
        SetPercentage (leftShapePercent);

        HOTween.To (targetMaterial, 0.5f, new TweenParms().Prop("color", colorTo).Loops(-1, LoopType.Yoyo));
    }

    // PRIVATE FUNCTIONS
    private void SetText (float currentPercent, float targetPercent)
    {
        float offset = currentPercent - targetPercent;
        // An offset below 0.15 picks the "only" wording; the shown number is the whole percent, at
        // least 1, e.g. 0.42 and 0.30 give 12, and an offset of 0.004 gives 1.
        string key = offset < 0.15f ? "GAME_HELPER/SAVE_ME/ONLY_X_LEFT" : "GAME_HELPER/SAVE_ME/X_LEFT";
        label.text = string.Format (LocalizationManager.GetTermTranslation (key), Mathf.Max ((int)(offset * 100f), 1).ToString ());
    }

    private void SetPercentage (float currentPercentage, float targetPercentage)
    {
        // Keeps the current edge at least one percent beyond the target, so the glow strip never
        // has zero width.
        if (currentPercentage - targetPercentage < 0.01f)
        {
            currentPercentage = targetPercentage + 0.01f;
        }

        float sliceOffset = Random.Range (sliceOffsetMinX, sliceOffsetMaxX);
        // With barOffset 0 this is -size.x/2 + size.x*p, e.g. p 0.6 gives 0.1*size.x; the uv below
        // maps it back to 0.6.
        float tempX = center.x + size.x * (barOffset + (1f - barOffset) * currentPercentage);
        // The corners can only move left of their previous positions, and the bottom corner never
        // moves left of the bar's start.
        float tempXFinal = Mathf.Min (tempX, points[3].x);
        tempX = Mathf.Min (tempX + sliceOffset, points[2].x);
        tempXFinal = Mathf.Max (tempXFinal, center.x + size.x * barOffset);

        points[2].x = tempX;
        points[3].x = tempXFinal;
        uv[2].x = tempX / size.x + 0.5f;
        uv[3].x = tempXFinal / size.x + 0.5f;

        // Vector3 and Vector2 are structs, so these locals keep the current-edge corners while the
        // arrays move to the target edge.
        Vector3 point2 = points[2];
        Vector3 point3 = points[3];

        Vector2 uv2 = uv[2];
        Vector2 uv3 = uv[3];

        float tempX2 = center.x + size.x * (barOffset + (1f - barOffset) * targetPercentage);
        float tempXFinal2 = Mathf.Max (Mathf.Min (tempX2, points[3].x), center.x + size.x * barOffset);
        points[2].x = tempX2;
        points[3].x = tempXFinal2;
        uv[2].x = tempX2 / size.x + 0.5f;
        uv[3].x = tempXFinal2 / size.x + 0.5f;

        meshFilter.mesh.vertices = points;
        meshFilter.mesh.uv = uv;

        meshBuilder2.Clear ();

        // The glow quad spans from the target edge to the current edge, marking the gap still to
        // cover.
        MeshTools.BuildQuad (meshBuilder2, points[3], points[2], point2, point3,
                             uv[3], uv[2], uv2, uv3);
        Mesh mesh2 = meshBuilder2.CreateMesh ();
        meshFilter3.mesh = mesh2;
    }

    private void SetPercentage (float currentPercentage)
    {
        float sliceOffset = Random.Range (sliceOffsetMinX, sliceOffsetMaxX);
        float tempX = center.x + size.x * (barOffset + (1f - barOffset) * currentPercentage);
        float tempXFinal = Mathf.Min (tempX, points[3].x);
        tempX = Mathf.Min (tempX + sliceOffset, points[2].x);
        tempXFinal = Mathf.Max (tempXFinal, center.x + size.x * barOffset);

        points[2].x = tempX;
        points[3].x = tempXFinal;
        uv[2].x = tempX / size.x + 0.5f;
        uv[3].x = tempXFinal / size.x + 0.5f;

        meshFilter.mesh.vertices = points;
        meshFilter.mesh.uv = uv;

        meshBuilder2.Clear ();

        // With the target bar hidden, the glow covers the whole bar up to the current edge.
        MeshTools.BuildQuad (meshBuilder2, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
        Mesh mesh2 = meshBuilder2.CreateMesh ();
        meshFilter3.mesh = mesh2;
    }

    private void UpdateShape (MeshBuilder meshBuilder)
    {
        MeshTools.BuildQuad (meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
    }

    private float GetRibbonX (float percentage)
    {
        float halfBarX = size.x * 0.5f;
        float halfRibbonSizeX = ribbonSize.x * 0.5f;

        // Puts the ribbon's right edge at the target point, clamped so its left edge stays on the
        // bar; e.g. a bar of 10, a ribbon of 2 and p 0.1 give max(-5, -4) = -4.
        return Mathf.Max(size.x * percentage - halfBarX - halfRibbonSizeX, -halfBarX + halfRibbonSizeX);
    }
}
