/*
 * Plain data types and enums for text layout in the TMPro namespace: font style bit flags, tag and
 * link spans, font creation options, page, line and sprite metrics, vertex and mesh buffers, and
 * masking choices. They only hold values and have no behaviour.
 */
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Each style is one bit, so styles combine with |, e.g. Bold | Italic is 3 and Bold |
    /// Underline is 5.
    /// </summary>
    public enum FontStyles
    {
        /// <summary>
        /// Zero means no style bits are set.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Sets the text style to Bold.
        /// </summary>
        Bold = 1,

        /// <summary>
        /// Sets the text style to Italic.
        /// </summary>
        Italic = 2,

        /// <summary>
        /// Adds Underline as the text style.
        /// </summary>
        Underline = 4,

        /// <summary>
        /// All characters will be shown in lower case.
        /// </summary>
        LowerCase = 8,

        /// <summary>
        /// All characters will be shown in upper case.
        /// </summary>
        UpperCase = 16,

        /// <summary>
        /// All lower case characters will be shown in Small CAPS.
        /// </summary>
        SmallCaps = 32,

        /// <summary>
        /// Sets the text style to Strikethrough.
        /// </summary>
        Strikethrough = 64,
        
        /// <summary>
        /// Sets the text style to Superscript.
        /// </summary>
        Superscript = 128,

        /// <summary>
        /// Sets the text style to Subscript.
        /// </summary>
        Subscript = 256
    }
}

namespace TMPro
{
    /// <summary>
    /// Finds a tag in the text by start index and length, with a hash code stored for it.
    /// </summary>
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }
}

namespace TMPro
{
    /// <summary>
    /// Serializable record of font asset creation options; the modes, character set, style and
    /// render mode are stored as ints.
    /// </summary>
    [Serializable]
    public struct FontCreationSetting
    {
        public string fontSourcePath;
        public int fontSizingMode;
        public int fontSize;
        public int fontPadding;
        public int fontPackingMode;
        public int fontAtlasWidth;
        public int fontAtlasHeight;
        public int fontCharacterSet;
        public int fontStyle;
        public float fontStlyeModifier;
        public int fontRenderMode;
        public bool fontKerning;
    }
}

namespace TMPro
{
    /// <summary>
    /// Units a tag value can use: pixels, font units or percentage.
    /// </summary>
    public enum TagUnits
    {
        Pixels,
        FontUnits,
        Percentage
    }
}

namespace TMPro
{
    /// <summary>
    /// Whether a mask offset is given as a percentage or in pixels.
    /// </summary>
    public enum MaskingOffsetMode
    {
        Percentage,
        Pixel
    }
}

namespace TMPro
{
    /// <summary>
    /// Static class that only holds the anchor position enum.
    /// </summary>
    public static class TMP_Compatibility
    {
        /// <summary>
        /// Nine anchors on a 3x3 grid plus BaseLine, ten values in all.
        /// </summary>
        public enum AnchorPositions
        {
            TopLeft,
            Top,
            TopRight,
            Left,
            Center,
            Right,
            BottomLeft,
            Bottom,
            BottomRight,
            BaseLine
        }
    }
}
namespace TMPro
{
    /// <summary>
    /// Progress states reported while computing a distance transform.
    /// </summary>
    public enum Compute_DistanceTransform_EventTypes
    {
        Processing,
        Completed
    }
}

namespace TMPro
{
    /// <summary>
    /// Character index range and vertical metrics for one page of text.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }
}

namespace TMPro
{
    /// <summary>
    /// Links a sprite index to the character and vertex index where it appears.
    /// </summary>
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
}

namespace TMPro
{
    /// <summary>
    /// A link span: its hash code, its first and last character indices, and its character count.
    /// </summary>
    public struct TMP_LinkInfo
    {
        public int hashCode;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }
}
namespace TMPro
{
    /// <summary>
    /// Per-vertex arrays for a text mesh, plus UIVertex buffers.
    /// </summary>
    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
        public Vector4[] tangents;

        public UIVertex[] uiVertices;
        public UIVertex[][] meshArrays;
    }
}

namespace TMPro
{
    /// <summary>
    /// Whether a text element is a character or a sprite.
    /// </summary>
    public enum TMP_CharacterType
    {
        Character,
        Sprite
    }
}
namespace TMPro
{
    /// <summary>
    /// A single vertex: position, two UV sets, color, normal and tangent.
    /// </summary>
    public struct TMP_Vertex
    {
        public Vector3 position;
        public Vector2 uv;
        public Vector2 uv2;
        public Color32 color;
        public Vector3 normal;
        public Vector4 tangent;
    }
}

namespace TMPro
{
    /// <summary>
    /// Layout metrics for one line of text: character, space and word counts, first and last
    /// (visible) character indices, vertical extents, width, margins, scale and alignment.
    /// </summary>
    public struct TMP_LineInfo
    {
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int firstCharacterIndex;
        public int firstVisibleCharacterIndex;
        public int lastCharacterIndex;
        public int lastVisibleCharacterIndex;
        public float lineLength;
        public float lineHeight;
        public float ascender;
        public float descender;
        public float maxAdvance;
        public float width;
        public float marginLeft;
        public float marginRight;
        public float maxScale;
        public TextAlignmentOptions alignment;
        public Extents lineExtents;
    }
}
namespace TMPro
{
    /// <summary>
    /// Mask modes: off, hard or soft.
    /// </summary>
    public enum MaskingTypes
    {
        MaskOff,
        MaskHard,
        MaskSoft
    }
}
