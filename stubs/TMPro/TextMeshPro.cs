// Stand-in for the TextMesh Pro text asset: keeps what is set and measures text from its length.
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions { Left, Center, Midline }
	public enum TextContainerAnchors { Left, Middle }
	public struct Extents { }

	public class TextContainer : Component
	{
		public float width = 20f, height = 5f;
		public TextContainerAnchors anchorPosition = TextContainerAnchors.Middle;
		public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
	}

	public class TextMeshPro : MonoBehaviour
	{
		// One character is half an em wide, one line an em high; an em is fontSize / 10 local units.
		const float EmPerFontSize = 0.1f;
		public string text;
		public Color color = Color.white;
		public Color faceColor = Color.white;
		public Material fontMaterial;
		public float fontSize = 3.6f, characterSpacing, lineSpacing;
		public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
		public int sortingLayerID, sortingOrder;
		TextContainer _container;

		public TextContainer textContainer {
			get {
				if (_container == null) _container = GetComponent<TextContainer>();
				if (_container == null) _container = gameObject.AddComponent<TextContainer>();
				return _container;
			}
		}

		string[] Lines() {
			string plain = Regex.Replace(text ?? "", "<[^>]*>", "");
			return plain.Replace("\\n", "\n").Split('\n');
		}

		public float preferredWidth {
			get {
				int longest = 0;
				foreach (string line in Lines()) longest = Mathf.Max(longest, line.Length);
				return longest * (fontSize * EmPerFontSize * 0.5f + characterSpacing * 0.01f * fontSize * EmPerFontSize);
			}
		}

		public void FitTextToWidth(float width) {
			float w = preferredWidth;
			if (w > width && width > 0f) fontSize *= width / w;
		}
	}
}
