/*
 * An object that can sit in a PzObjectSocket. AttachIfOverlap queries the sockets overlapping its
 * box or sphere collider, picks the nearest one that accepts it and attaches there. SetSocket and
 * RemoveFromCurrentSocket keep parenting and the invoke collections in step. The last socket left
 * is remembered so that a failed drop can return to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PzSocketableObject : MonoBehaviour
{
  [Tooltip("Collider that will be used for overlap")]
  public Collider m_SourceCollider;

  [Tooltip("An extra object to pass to the object socket (e.g. for puzzle state checking, color, etc)")]
  public UnityEngine.Object m_ExtraObject;

  /// <summary>
  /// Results of the last overlap query.
  /// </summary>
  private Collider[] m_OverlappedColliders;

  private PzObjectSocket m_CurrentSocket;
  /// <summary>
  /// Set only by RemoveFromCurrentSocket.
  /// </summary>
  private PzObjectSocket m_PreviousSocket;

  #region Editor Variables
  [Tooltip("Tags given to this socketable object, for extra validation with slots.")]
  public FyStringAsset[] m_Tags = new FyStringAsset[0];

  [FyToggle]
  [Tooltip("If Enabled, incoming objects will become a child of the slot, and reset their local rotation and position")]
  public bool m_SnapToSlots = true;

  public FyCollection m_InvokeOnSocketed = new FyCollection( typeof( IFyInvoke ) );
  public FyCollection m_InvokeOnRemoved = new FyCollection( typeof( IFyInvoke ) );
  #endregion
  #region Properties
  public PzObjectSocket CurrentSocket
  {
    get { return m_CurrentSocket; }
  }
  #endregion

  private void Reset()
  {
    m_SourceCollider = GetComponentInChildren< Collider >();
  }

  /// <summary>
  /// Only a BoxCollider or SphereCollider is kept, matched by exact type, because those are the two
  /// shapes AttachIfOverlap can query.
  /// </summary>
  private void OnValidate()
  {
    if( m_SourceCollider == null )
    {
      return;
    }

    System.Type colliderType = m_SourceCollider.GetType();

    if( colliderType != typeof( BoxCollider ) && colliderType != typeof( SphereCollider ) )
    {
      m_SourceCollider = null;
    }
  }

  /// <summary>
  /// Returns to the previous socket only if it still accepts this object; otherwise the object
  /// stays unsocketed.
  /// </summary>
  private void GoToLast()
  {
    if( m_PreviousSocket != null && m_PreviousSocket.CanAdd( this ) )
    {
      SetSocket( m_PreviousSocket );
      m_PreviousSocket.Add( this );
    }
  }

  public void AttachIfOverlap( bool bRevertIfFail )
  {
    if( m_SourceCollider == null )
    {
      if( bRevertIfFail )
      {
        GoToLast();
      }
      return;
    }

    // We cast a shape that extends outwards from our current position, to detect
    //  if/what collider it would hit right now. Bounds extents are already half sizes.
    if( m_SourceCollider is BoxCollider )
    {
      // World bounds are axis-aligned and no rotation is passed, so a rotated box is tested by its
      // enclosing axis-aligned box.
      m_OverlappedColliders = Physics.OverlapBox( m_SourceCollider.bounds.center, m_SourceCollider.bounds.extents );
    }
    else if( m_SourceCollider is SphereCollider )
    {
      // A sphere's bounds extents are its radius on every axis.
      m_OverlappedColliders = Physics.OverlapSphere( m_SourceCollider.bounds.center, Mathf.Max( m_SourceCollider.bounds.extents.x, m_SourceCollider.bounds.extents.y, m_SourceCollider.bounds.extents.z ) );
    }
    else
    {
      // If somehow we haven't set this up, jump back to our original parent.
      if( bRevertIfFail )
      {
        GoToLast();
      }
      return;
    }

    // Nearness is measured between the socket's and this object's transforms, not their colliders:
    // with accepting sockets 1.5 and 0.8 away, the 0.8 one is chosen.
    float closestDistance = float.MaxValue;
    PzObjectSocket closestSocket = null;
    for( int i = 0; i < m_OverlappedColliders.Length; i++ )
    {
      var socket = m_OverlappedColliders[ i ].GetComponent< PzObjectSocket >();
      if( socket == null )
      {
        continue;
      }

      float distance = Vector3.Distance( socket.transform.position, transform.position );
      if( distance < closestDistance && socket.CanAdd(this) )
      {
        closestDistance = distance;
        closestSocket = socket;
      }
    }

    if( closestSocket != null )
    {
      SetSocket( closestSocket );
      closestSocket.Add( this );
    }
    else if( bRevertIfFail )
    {
      GoToLast();
    }
  }

  /// <summary>
  /// Does not add this object to the socket; callers call socket.Add right after. Leaving the old
  /// socket first fires its removed callbacks and m_InvokeOnRemoved before m_InvokeOnSocketed runs.
  /// </summary>
  public void SetSocket( PzObjectSocket socket )
  {
    if( m_CurrentSocket != null )
    {
      RemoveFromCurrentSocket();
    }

    m_CurrentSocket = socket;

    if( m_SnapToSlots )
    {
      transform.parent = socket.transform;
      transform.localPosition = Vector3.zero;
      transform.localRotation = Quaternion.identity;
    }

    foreach( var invokeObj in m_InvokeOnSocketed )
    {
      var invokeAsset = (IFyInvoke)invokeObj;
      invokeAsset.OnInvoke( this );
    }
  }

  public void RemoveFromCurrentSocket()
  {
    if( m_CurrentSocket == null )
    {
      return;
    }

    // Recorded before clearing so that GoToLast can come back here.
    m_PreviousSocket = m_CurrentSocket;

    var socket = m_CurrentSocket;
    // Cleared before socket.Remove, so the socket's listeners already see CurrentSocket as null.
    m_CurrentSocket = null;

    socket.Remove( this );

    if( m_SnapToSlots )
    {
      // Moves up one level, out of the socket transform that SetSocket parented it to; Unity keeps
      // the world position when the parent changes.
      transform.parent = transform.parent.parent;
    }

    foreach( var invokeObj in m_InvokeOnRemoved )
    {
      var invokeAsset = (IFyInvoke)invokeObj;
      invokeAsset.OnInvoke( this );
    }
  }

  /// <summary>
  /// Compares by reference, so two distinct assets holding the same string do not match.
  /// </summary>
  public bool HasTag( FyStringAsset tagAsset )
  {
    foreach( var tag in m_Tags )
    {
      if( object.ReferenceEquals( tagAsset, tag ) )
      {
        return true;
      }
    }

    return false;
  }
}
