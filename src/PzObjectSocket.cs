/*
 * Holds socketable objects up to a capacity, optionally filtered by tag, and calls registered
 * listeners on every add and remove. CanAdd is the gate, and Add checks nothing itself: Start and
 * PzSocketableObject call CanAdd before Add. Enumerating the socket yields the held objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PzObjectSocket : MonoBehaviour, IEnumerable
{
  public delegate void OnUpdated( PzSocketableObject socketObject, bool bAdded );

  public PzSocketableObject[] m_StartingObjects;

  [Tooltip("Max objects for this socket (0 = infinite)")]
  public int m_Capacity;

  private OnUpdated m_OnUpdated;

  public FyStringAsset[] m_AllowedTags = new FyStringAsset[ 0 ];

  private List< PzSocketableObject > m_HoldingObjects = new List< PzSocketableObject >();
  
  private void Start()
  {
    for( int i = 0; i < m_StartingObjects.Length; i++ )
    {
      if( CanAdd( m_StartingObjects[ i ] ) )
      {
        m_StartingObjects[ i ].SetSocket( this );
        // SetSocket comes first, so the object leaves any earlier socket before it is added here.
        Add( m_StartingObjects[ i ] );
      }
    }
  }

  public bool CanAdd( PzSocketableObject socketableObject )
  {
    if( m_Capacity != 0 && m_HoldingObjects.Count >= m_Capacity
    || socketableObject == null
    || !IsObjectValid( socketableObject ) )
    {
      return false;
    }

    return true;
  }

  public void Add( PzSocketableObject socketableObject )
  {
    m_HoldingObjects.Add( socketableObject );

    InvokeChanged( socketableObject, true );
  }

  public void Remove( PzSocketableObject socketableObject )
  {
    // A null or unheld object is ignored and fires no callback.
    if( socketableObject == null || !m_HoldingObjects.Contains( socketableObject ) )
    {
      return;
    }

    m_HoldingObjects.Remove( socketableObject );

    InvokeChanged( socketableObject, false );
  }

  /// <summary>
  /// Rejects objects already held. An empty tag list accepts anything; otherwise one tag must
  /// match, compared by reference in HasTag.
  /// </summary>
  private bool IsObjectValid( PzSocketableObject socketableObject )
  {
    if( m_HoldingObjects.Contains( socketableObject ) )
    {
      return false;
    }

    if( m_AllowedTags.Length == 0 )
    {
      return true;
    }

    foreach( var tagAsset in m_AllowedTags )
    {
      if( socketableObject.HasTag( tagAsset ) )
      {
        return true;
      }
    }

    return false;
  }


  public void Register( OnUpdated onUpdated )
  {
    m_OnUpdated += onUpdated;
  }

  public void Unregister( OnUpdated onUpdated )
  {
    m_OnUpdated -= onUpdated;
  }

  private void InvokeChanged( PzSocketableObject socketableObject, bool bAdded )
  {
    if( m_OnUpdated != null )
    {
      m_OnUpdated( socketableObject, bAdded );
    }
  }

  public IEnumerator GetEnumerator()
  {
    return m_HoldingObjects.GetEnumerator();
  }
}
