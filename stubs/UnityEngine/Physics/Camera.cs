// Stand-in for Unity's Camera (UnityEngine): projection maths between world, viewport and screen from the
// camera's transform (perspective or orthographic, screen origin bottom-left); nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		float m_Aspect = -1f;

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera, else null.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.GameObjects)
				{
					if (!go.activeInHierarchy) continue;
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (!c.enabled) continue;
						if (go.CompareTag("MainCamera")) return c;
						if (first == null) first = c;
					}
				}
				return first;
			}
		}

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		/// <summary>Half the vertical size of the view in world units when orthographic.</summary>
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		/// <summary>Width over height: the screen's, until set.</summary>
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Mathf.Max(1, pixelHeight); } set { m_Aspect = value; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public RenderTexture targetTexture { get; set; }

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfView()
		{
			float hy = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(hy * aspect, hy);
		}

		/// <summary>x, y from 0 to 1 across the view (bottom-left origin); z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView();
			float w = m_Orthographic ? 1f : p.z;
			return new Vector3(0.5f + 0.5f * p.x / (w * half.x), 0.5f + 0.5f * p.y / (w * half.y), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView();
			float w = m_Orthographic ? 1f : position.z;
			var p = new Vector3((position.x - 0.5f) * 2f * w * half.x, (position.y - 0.5f) * 2f * w * half.y, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		/// <summary>A ray starting on the near plane through the viewport point (z ignored).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			return new Ray(origin, m_Orthographic ? transform.forward : origin - transform.position);
		}

		/// <summary>A ray starting on the near plane through the screen point in pixels (z ignored).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
		}
	}
}
