// Stand-in for Unity's Canvas, CanvasGroup (UnityEngine), CanvasScaler and layout groups (UnityEngine.UI): settings only, no layout.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public bool pixelPerfect { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		/// <summary>
		/// uiScaleMode is only stored: the canvas is never rescaled in any mode, whereas Unity's
		/// CanvasScaler sets the canvas scale from screen size or DPI.
		/// </summary>
		[SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ScaleFactor = 1f;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour { }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { }
}
