// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, Image, Text keep their values; nothing drawn; Text measures with simple maths.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// These three are empty here, where in Unity they queue the graphic for a layout, mesh or
		/// material rebuild on its canvas; so SetAllDirty and each setter that calls them only
		/// store values.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
	}

	public class Text : MaskableGraphic
	{
		const float k_GlyphWidth = 0.5f;	// average glyph advance, in font sizes

		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text)) return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}
		public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }

		/// <summary>Width of the longest line, unwrapped.</summary>
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines()) longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * k_GlyphWidth;
			}
		}

		/// <summary>Lines (wrapped at the rect's width) times the font size; 0 for no text.</summary>
		public virtual float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(m_Text)) return 0f;
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int perLine = width > 0f ? Math.Max(1, (int)(width / (m_FontSize * k_GlyphWidth))) : int.MaxValue;
				int lines = 0;
				foreach (string line in Lines()) lines += Math.Max(1, (int)Math.Ceiling(line.Length / (double)perLine));
				return lines * m_FontSize;
			}
		}

		string[] Lines() { return (m_Text ?? "").Split('\n'); }
	}
}
