// ReSharper disable all
#pragma warning disable
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sliding-tile grid puzzle. It builds a grid of notches, gives each tile only the moves onto free
/// cells, snaps tiles to the nearer end of a path when released, and completes the puzzle asset
/// when every tile with correct places sits on one of them.
/// </summary>
public class PuzzleSlider : MonoBehaviour
{
	[SerializeField]
	private PzPuzzleAsset m_PuzzleAsset;
	[SerializeField]
	private FyPath m_PathPrefab;
	[SerializeField]
	private int m_Rows;
	[SerializeField]
	private int m_Columns;
	[SerializeField]
	private Transform m_AllPointsParent;
	[SerializeField]
	protected List<SlidableTile> m_AllSlidableTiles;
	[SerializeField]
	private List<Transform> m_ExcludedPointsFromPath;
	[SerializeField]
	private List<CorrectPlaceInfo> m_CorrectPlaces;
	[Header("Events")]
	[SerializeField]
	protected FyEvent event_EnableInput;
	[SerializeField]
	protected FyEvent event_DisableInput;
	[SerializeField]
	private FyEventAsset m_OnAnyPieceReleased;
	/// <summary>
	/// These flags make one-time setup run once, because Initialize is called from both Awake and
	/// OnEnable.
	/// </summary>
	private bool m_SlidersFound = false;
	private bool m_PathsInitialized = false;
	/// <summary>
	/// Indexed [column, row].
	/// </summary>
	private Notch[,] m_notchMatrix;

	[System.Serializable]
	public class CorrectPlaceInfo
	{
		public Transform Transform;
		public FyBooleanAsset IsActive;
	}

	[System.Serializable]
	public class SlidableTile
	{
		/// <summary>
		/// Set by FindSliders from the child sliders, so an inspector value is overwritten.
		/// </summary>
		public FyInteractionMovePath m_Interactable;
		[HideInInspector]
		public FyCollectionAsset m_Paths;
		[HideInInspector]
		public Transform ownedPoint;
		[HideInInspector]
		public MeshRenderer m_Renderer;
		[HideInInspector]
		public List<GameObject> m_PathGameObjectAttached = new List<GameObject>();
		public Transform m_StartingPlace;
		public FyBooleanAsset m_IsAtStartingPlace;
		public Transform[] m_CorrectPlaces;
		/// <summary>
		/// Cell offsets, relative to ownedPoint, that the tile covers; FindSliders appends (0,0)
		/// for the tile's own cell.
		/// </summary>
		public List<Vector2Int> m_Addedtiles;

		/// <summary>
		/// Returns true if ownedPoint matches any correct place. A tile with no correct places
		/// always counts as correct, so it never blocks a win.
		/// </summary>
		public bool IsInCorrectPlace()
		{
			var isCorrect = false;
			for (var i = 0; i < m_CorrectPlaces.Length; i++)
			{
				if (ownedPoint == m_CorrectPlaces[i])
				{
					isCorrect = true;
				}
			}
			if (m_CorrectPlaces.Length == 0)
				isCorrect = true;

			return isCorrect;
		}

		public bool IsPowerPiece()
		{
			return m_CorrectPlaces.Length > 0;
		}
	}

	public virtual void SetInput(bool status) {}

	/// <summary>
	/// Snaps to the nearer end of the current path: a location of 0.3 goes to EndPointA and 0.7
	/// goes to EndPointB. The new ownedPoint is then used when the paths are rebuilt and the win is
	/// checked.
	/// </summary>
	public void OnReleased(int i)
	{
		if (m_AllSlidableTiles[i].m_Interactable.GetCurrentPathLocation() < 0.5f)
		{
			m_AllSlidableTiles[i].m_Interactable.gameObject.transform.position = m_AllSlidableTiles[i].m_Interactable.GetCurrentPath().m_EndPointA.transform.position;
			m_AllSlidableTiles[i].ownedPoint = m_AllSlidableTiles[i].m_Interactable.GetCurrentPath().m_EndPointA.transform;
		}
		else
		{
			m_AllSlidableTiles[i].m_Interactable.gameObject.transform.position = m_AllSlidableTiles[i].m_Interactable.GetCurrentPath().m_EndPointB.transform.position;
			m_AllSlidableTiles[i].ownedPoint = m_AllSlidableTiles[i].m_Interactable.GetCurrentPath().m_EndPointB.transform;
		}

		if(m_OnAnyPieceReleased != null)
			m_OnAnyPieceReleased.Invoke(this);

		UpdateAllPaths();
		CheckWin();
	}

	protected virtual void CheckWin()
	{
		// Starts with every correct-place transform. Places held by a power piece are switched on
		// and dropped from this list, and any place left here that is still on is switched off.
		List<Transform> toDeactivate = m_CorrectPlaces.Select(x => x.Transform).ToList();
		bool solved = true;
		foreach(SlidableTile tile in m_AllSlidableTiles)
		{
			if (!tile.IsInCorrectPlace())
			{
				// The loop does not stop on a miss, so every place indicator is still updated.
				solved = false;
			}
			else
			{
				if (tile.IsPowerPiece())
				{
					for(int i = 0; i < m_CorrectPlaces.Count; i++)
					{
						if (m_CorrectPlaces[i].Transform == tile.ownedPoint)
						{
							m_CorrectPlaces[i].IsActive.Set(true, true, this);
							toDeactivate.Remove(m_CorrectPlaces[i].Transform);
							break;
						}
					}
				}
			}
		}
		for (int i = 0; i < m_CorrectPlaces.Count; i++)
		{
			for (int j = 0; j < toDeactivate.Count; j++)
			{
				if (m_CorrectPlaces[i].Transform == toDeactivate[j] && m_CorrectPlaces[i].IsActive.Get())
				{
					m_CorrectPlaces[i].IsActive.Set(false, true, this);
				}
			}
		}

		if (solved)
		{
			PuzzleWasSolvedByPlayer();
		}
	}

	protected void PuzzleWasSolvedByPlayer()
	{
		m_PuzzleAsset.DoComplete();
	}

	protected virtual void Awake()
	{
		Initialize();
	}

	protected virtual void OnEnable()
	{
		Initialize();
	}

	/// <summary>
	/// Empties each tile's path collection; the next Initialize from OnEnable re-registers the
	/// paths through UpdateAllPaths.
	/// </summary>
	protected virtual void OnDisable()
	{
		foreach(var tile in m_AllSlidableTiles)
		{
			tile.m_Paths.Clear();
		}
	}

	public class Notch
	{
		public Transform Transform;
		public Vector2Int Index;
		public List<FyPath> Paths = new List<FyPath>();
	}

	/// <summary>
	/// FindSliders must run first, because it sets each tile's m_Paths and ownedPoint.
	/// InitializePaths then builds the grid that FromTransformToNotch searches. Only the last two
	/// steps repeat on later calls.
	/// </summary>
	public virtual void Initialize()
	{
		FindSliders();
		InitializePaths();
		UpdateAllPaths();
		CheckWin();
	}

	private void Update()
	{
		if (!m_PuzzleAsset.IsActive)
		{
			return;
		}
		foreach(SlidableTile item in m_AllSlidableTiles)
		{
			if (item.IsPowerPiece() && item.m_StartingPlace != null)
			{
				// Within Epsilon of squared distance, so the tile counts as at its start only when
				// it is essentially at that exact spot.
				bool valueToSet = (item.m_Interactable.transform.position - item.m_StartingPlace.position).sqrMagnitude < Mathf.Epsilon;
				if (item.m_IsAtStartingPlace != null && item.m_IsAtStartingPlace.Get() != valueToSet)
				{
					item.m_IsAtStartingPlace.Set(valueToSet);
				}
			}
			// When a tile reaches the EndPointB end of its path, its moves are rebuilt from that
			// notch.
			if (item.m_Interactable.GetCurrentPathLocation() > 0.999f)
			{
				UpdatePaths(item, FromTransformToNotch(item.m_Interactable.GetCurrentPath().m_EndPointB));
			}
		}
	}

	public void UpdateAllPaths()
	{
		foreach(SlidableTile item in m_AllSlidableTiles)
		{
			UpdatePaths(item, FromTransformToNotch(item.ownedPoint));
		}
	}

	private void FindSliders()
	{
		if (m_SlidersFound)
		{
			return;
		}

		// Sliders are paired with tiles by child order. On a count mismatch the flag stays false,
		// the tiles are left unassigned, and the next Initialize tries again.
		var allSliders = GetComponentsInChildren<FyInteractionMovePath>();
		if (allSliders == null || allSliders.Length != m_AllSlidableTiles.Count)
		{
			return;
		}
		for (int i = 0; i < m_AllSlidableTiles.Count; i++)
		{
			m_AllSlidableTiles[i].m_Interactable = allSliders[i];
			m_AllSlidableTiles[i].m_Renderer = m_AllSlidableTiles[i].m_Interactable.gameObject.GetComponent<MeshRenderer>();
			m_AllSlidableTiles[i].m_Paths = m_AllSlidableTiles[i].m_Interactable.m_PathNetwork.m_PathCollection;
			m_AllSlidableTiles[i].ownedPoint = m_AllSlidableTiles[i].m_StartingPlace;
			// Every tile's base cell (0,0) is appended to its offsets so that cell is checked too;
			// adding it only on the first pass keeps it from repeating.
			m_AllSlidableTiles[i].m_Addedtiles.Add(new Vector2Int(0, 0));
		}
		m_SlidersFound = true;
	}

	/// <summary>
	/// First removes the paths this tile registered before. A path out of the notch is then kept
	/// only if no other tile owns its target, and every cell the tile would cover there is inside
	/// the grid, not excluded and not covered by another tile. For example, on a 3-column grid, a
	/// tile with offsets (0,0) and (1,0) moving to column 2 needs column 3, so that path is
	/// rejected.
	/// </summary>
	private void UpdatePaths(SlidableTile slidable, Notch point)
	{
		foreach (var item in slidable.m_PathGameObjectAttached)
		{
			slidable.m_Paths.Deregister(item);
		}
		slidable.m_PathGameObjectAttached.Clear();

		foreach (var path in point.Paths)
		{
			var isOtherPresent = false;
			foreach (var otherTile in m_AllSlidableTiles)
			{
				if (otherTile.ownedPoint == path.m_EndPointB && otherTile != slidable)
				{
					isOtherPresent = true;
				}
			}

			var isOutOfBounds = false;
			foreach (var offset in slidable.m_Addedtiles)
			{
				var notch = FromTransformToNotch(path.m_EndPointB);
				var cell = new Vector2Int(notch.Index.x + offset.x, notch.Index.y + offset.y);
				// Columns run 0..m_Columns-1 and rows 0..m_Rows-1.
				if (cell.x < 0 || cell.x > m_Columns - 1 || cell.y < 0 || cell.y > m_Rows -1)
				{
					isOutOfBounds = true;
				}
				else if (m_ExcludedPointsFromPath.Contains(m_notchMatrix[cell.x, cell.y].Transform))
				{
					isOutOfBounds = true;
				}
				else
				{
					foreach (var otherTile in m_AllSlidableTiles)
					{
						if (otherTile != slidable)
						{
							foreach (var otherOffset in otherTile.m_Addedtiles)
							{
								var otherNotch = FromTransformToNotch(otherTile.ownedPoint);
								var otherCell = new Vector2Int(otherNotch.Index.x + otherOffset.x, otherNotch.Index.y + otherOffset.y);
								if (cell == otherCell)
								{
									isOtherPresent = true;
								}
							}
						}
					}
				}


			}

			if (!isOtherPresent && !isOutOfBounds)
			{
				slidable.m_Paths.Register(path.gameObject);
				slidable.m_PathGameObjectAttached.Add(path.gameObject);
			}
		}

		// A tile with no valid path is disabled so it cannot be dragged.
		slidable.m_Interactable.enabled = slidable.m_PathGameObjectAttached.Count != 0;
		// Moves the tile onto the notch even when it was only partway along a path.
		slidable.m_Interactable.transform.position = point.Transform.position;
		slidable.ownedPoint = point.Transform;
		slidable.m_Interactable.gameObject.name = "Slider (" + slidable.ownedPoint.gameObject.name;
		slidable.m_Interactable.m_PathNetwork.ForceBuildPathSets();
	}

	/// <summary>
	/// Linear search of the whole grid. Returns null when the transform is not a notch.
	/// </summary>
	private Notch FromTransformToNotch(Transform t)
	{
		Notch notch;
		Notch[,] notchs = m_notchMatrix;
		int columnCount = notchs.GetLength(0);
		int rowCount = notchs.GetLength(1);
		for (int i = 0; i < columnCount; i++)
		{
			for (int j = 0; j < rowCount; j++)
			{
				notch = notchs[i, j];
				if (notch.Transform == t)
				{
					return notch;
				}
			}
		}
		return null;
	}

	private void InitializePaths()
	{
		if (m_PathsInitialized)
		{
			return;
		}
		// GetComponentsInChildren includes m_AllPointsParent itself at index 0, hence the +1
		// below. Points are read in row-major order, so with 4 columns, cell (c=1, r=2) takes
		// child 2*4+1+1 = 10.
		Transform[] allChilds = m_AllPointsParent.GetComponentsInChildren<Transform>();
		m_notchMatrix = new Notch[m_Columns, m_Rows];
		for (int r = 0; r < m_Rows; r++)
		{
			for (int c = 0; c < m_Columns; c++)
			{
				Notch notch = new Notch();
				notch.Index = new Vector2Int(c, r);
				m_notchMatrix[c, r] = notch;
				m_notchMatrix[c, r].Transform = allChilds[r*m_Columns + c + 1];
			}
		}

		for (int r = 0; r < m_Rows; r++)
		{
			for (int c = 0; c < m_Columns; c++)
			{
				m_notchMatrix[c, r].Paths = new List<FyPath>();
				// Each notch gets one outgoing path to each of its in-grid orthogonal neighbours,
				// so an adjacent pair ends up with two paths, one stored on each notch.
				if (c < m_Columns - 1)
				{
					CreatePathIfNotExcluded(m_notchMatrix[c, r], m_notchMatrix[c + 1, r]);
				}
				if (c > 0)
				{
					CreatePathIfNotExcluded(m_notchMatrix[c, r], m_notchMatrix[c - 1, r]);
				}

				if (r < m_Rows - 1)
				{
					CreatePathIfNotExcluded(m_notchMatrix[c, r], m_notchMatrix[c, r + 1]);
				}
				if (r > 0)
				{
					CreatePathIfNotExcluded(m_notchMatrix[c, r], m_notchMatrix[c, r - 1]);
				}
			}
		}
		m_PathsInitialized = true;
	}

	/// <summary>
	/// Makes a path from a notch to a neighbour unless either end is excluded. Excluded notches
	/// therefore have no paths in or out.
	/// </summary>
	private void CreatePathIfNotExcluded(Notch from, Notch to)
	{
		if (m_ExcludedPointsFromPath.Contains(from.Transform))
		{
			return;
		}
		if (m_ExcludedPointsFromPath.Contains(to.Transform))
		{
			return;
		}
		var path = Instantiate(m_PathPrefab, transform);
		path.m_EndPointA = from.Transform;
		path.m_EndPointB = to.Transform;
		path.gameObject.name = "Path" + from.Transform.gameObject.name + "x" + to.Transform.gameObject.name;
		from.Paths.Add(path);
	}
}
