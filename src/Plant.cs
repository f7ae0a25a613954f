/*
 * Draws a sprite as a single four-vertex quad and sways it forever. Awake builds the mesh from the
 * sprite rect, copies the original corners, and picks which two corners move according to face.
 * Start begins a looping yoyo tween of _animRatio between 0 and 1. Its update callback offsets
 * those two corners from the originals and writes the vertices back to the mesh. OnEnable and
 * OnDisable resume and pause the tweens that target this component.
 */
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class Plant : MonoBehaviour 
{
    /// <summary>
    /// Fraction of the quad's size placed at the transform origin; 0.5, 0.5 centres it.
    /// </summary>
    public Vector2 pivot                = new Vector2(0.5f, 0.5f);

    [Header("Sprite")]
    public Sprite sprite;

    [Header("Sprite")]
    private Vector3 center;

    private Vector3[] oPoints;
    private Vector3[] points;

    [Header("Animation")]
    public PlantAnimFace face;
    public float animDurationMin        = 1.25f;
    public float animDurationMax        = 1.75f;
    public float skewAmount             = 0.1f;
    public float scaleAmount            = 0.1f;

    private int animSign                = 1;
    /// <summary>
    /// Driven by the tween by name, so it must stay a public field; NonSerialized keeps it out of
    /// saved scene data.
    /// </summary>
    [System.NonSerialized]
    public float _animRatio;

    // Skew animation uses 2 indices of the points array for either horizontal or vertical skew:
    private int i1;
    private int i2;

    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    private Mesh mesh;

    private MeshBuilder meshBuilder;

    #region Init
    void Awake () 
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
        CreateMesh();

        // Make a copy of initial mesh points, and get indices of animation points...
        oPoints = new Vector3[points.Length];

        for (int i = 0; i < points.Length; i++)
        {
            oPoints[i] = points[i];
        }

        // Corners run 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right: Center moves the top
        // edge, Right moves the right edge and Left moves the left edge.
        if (face == PlantAnimFace.Center)
        {
            i1 = 1;
            i2 = 2;
        }
        else if (face == PlantAnimFace.Right)
        {
            i1 = 3;
            i2 = 2;
        }
        else if (face == PlantAnimFace.Left)
        {
            i1 = 0;
            i2 = 1;
        }
    }

    private void Start()
    {
        PlayAnimation();
    }

    private void CreateMesh()
    {
        // Calculate UV coordinates...
        Texture2D tex = sprite.texture;
        bool usingMipMap = tex.mipmapCount > 1;
        // With mipmaps, the UV divisor is miraTo.Math.NextPOT of each texture dimension instead of
        // the raw size.
        float w = usingMipMap ? miraTo.Math.NextPOT(tex.width) : tex.width;
        float h = usingMipMap ? miraTo.Math.NextPOT(tex.height) : tex.height;
        
        // Rect in pixels.
        float iposx = sprite.rect.x;
        float iposy = sprite.rect.y;
        float iwidth = sprite.rect.width;
        float iheight = sprite.rect.height;
        
        // UV coords in [0, 1]
        Vector2[] uvArray = new Vector2[4];
        
        // UVs follow the same corner order as the points; for example a rect at x 64, 128 wide, on
        // a 256-wide texture spans u 0.25 to 0.75.
        uvArray[0].x = iposx / w;
        uvArray[0].y = iposy / h;
        uvArray[1].x = uvArray[0].x;
        uvArray[1].y = (iposy + iheight) / h;
        uvArray[2].x = (iposx + iwidth) / w;
        uvArray[2].y = uvArray[1].y;
        uvArray[3].x = uvArray[2].x;
        uvArray[3].y = uvArray[0].y;
        
        Vector2 size = new Vector2(iwidth * miraTo.Config.pixelToPointRatio, iheight * miraTo.Config.pixelToPointRatio);
        meshRenderer.material.mainTexture = sprite.texture;
        meshBuilder = new MeshBuilder();

        // center is actually the bottom-left corner: size 2 by 4 with pivot 0.5 gives (-1, -2), so
        // the quad spans -1..1 by -2..2.
        center = new Vector3(-size.x * pivot.x, -size.y * pivot.y, 0);
        points = new Vector3[4];
        points[0] = center;
        points[1] = new Vector3(center.x, center.y + size.y, 0);
        points[2] = new Vector3(center.x + size.x, center.y + size.y, 0);
        points[3] = new Vector3(center.x + size.x, center.y, 0);
        
        MeshTools.BuildQuad (meshBuilder, points[0], points[1], points[2], points[3], uvArray[0], uvArray[1], uvArray[2], uvArray[3]);
        
        meshFilter.sharedMesh = meshBuilder.CreateMesh();
    }
    #endregion
    #region Animation

    private void PlayAnimation()
    {
        // A random sign and duration make each plant differ in swing direction and speed.
        animSign = (Random.Range(0, 2) == 0) ? -1 : 1;
        
        HOTween.To(this, Random.Range(animDurationMin, animDurationMax), new TweenParms().Prop("_animRatio", 1f).Ease(EaseType.EaseInOutSine)
                .OnUpdate(OnAnimUpdate).Loops(-1, LoopType.Yoyo));
    }

    private void OnAnimUpdate()
    {
        // The ratio 0..1 maps to -1..1 times the sign; at ratio 0.75 and sign -1, scale is -0.5,
        // skew is -0.05 and resize is 0.05 with the defaults. Resize uses the absolute value, so
        // the edge stretches at both ends of the swing and is back to rest at the midpoint.
        float scale = (_animRatio * 2 - 1) * animSign;
        
        float skew = skewAmount * scale;
        float resize = scaleAmount * Mathf.Abs(scale);
        
        if (face == PlantAnimFace.Center)
        {
            points[i1].x = oPoints[i1].x + skew;
            points[i2].x = oPoints[i2].x + skew;
            points[i1].y = oPoints[i1].y + resize;
            points[i2].y = oPoints[i2].y + resize;
        }
        else
        {
            points[i1].y = oPoints[i1].y + skew;
            points[i2].y = oPoints[i2].y + skew;
            points[i1].x = oPoints[i1].x + resize;
            points[i2].x = oPoints[i2].x + resize;
        }
        
        // Assigning through mesh gives this plant its own mesh copy, leaving the shared mesh built
        // in CreateMesh unchanged.
        meshFilter.mesh.vertices = points;
    }
    #endregion
    #region UNITY
    private void OnEnable ()
    {
        HOTween.Play(this);
    }
    
    private void OnDisable ()
    {
        HOTween.Pause(this);
    }
    #endregion
}
