/*
 * Combines boolean conditions with AND: each pair compares a FyBooleanAsset's current value to
 * m_CompareTo, and pairs with no asset are skipped. RegisterToAssets subscribes OnAssetChanged to
 * every assigned asset, so a change to any of them re-evaluates the whole combination and passes
 * the result to the handlers added through Register. DeregisterFromAssets removes that
 * subscription and should run against the same condition array.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

//==================================================================================================================================================================================================
[Serializable]
public class FyBooleanCombination
{
    public                      FyBooleanCombination()  { }

    public                      int         Count       { get { return m_Conditions.Length; } }

    public          void        Register(OnUpdated onUpdated)       { m_OnUpdated += onUpdated; }
    public          void        Deregister(OnUpdated onUpdated)     { m_OnUpdated -= onUpdated; }
    /// <summary>
    /// Only pairs whose asset is assigned are subscribed, matching the pairs that Evaluate checks.
    /// </summary>
    public          void        RegisterToAssets()                  { foreach (var hCondition in m_Conditions) if (hCondition.IsValid) hCondition.m_BooleanAsset.Register(OnAssetChanged); }
    public          void        DeregisterFromAssets()              { foreach (var hCondition in m_Conditions) if (hCondition.IsValid) hCondition.m_BooleanAsset.Deregister(OnAssetChanged); }
    /// <summary>
    /// Every valid pair must match. An empty array, or one holding only unassigned assets,
    /// evaluates to true. Example: with (A == true, B == false), A true and B true, the loop
    /// returns false at B.
    /// </summary>
    public          bool        Evaluate()
    {
        foreach (var hCondition in m_Conditions)
            if (hCondition.IsValid && !hCondition.Evaluate()) return false;

        return true;
    }

    OnUpdated               m_OnUpdated;
    /// <summary>
    /// Starts as an empty array rather than null, so Count and the loops work on a new instance.
    /// </summary>
    public AssetConditionPair[] m_Conditions = new AssetConditionPair[0];
    /// <summary>
    /// The passed values are ignored and the full combination is recomputed, so listeners get the
    /// overall result and not just the state of the changed asset.
    /// </summary>
    private                     void        OnAssetChanged(object newValue, object oldValue, UnityEngine.Object changedBy)
    {
        if (m_OnUpdated != null) m_OnUpdated(Evaluate());
    }

    //==============================================================================================================================================================================================
    [Serializable]
    public class AssetConditionPair 
    {
        public FyBooleanAsset       m_BooleanAsset;
        [FyToggle("True", "False")]
        public bool                 m_CompareTo;

        public                      bool        IsValid { get { return m_BooleanAsset != null;  } }

        public                      bool        Evaluate() 
        {
            return m_BooleanAsset.Get() == m_CompareTo;
        }
    }
    //==============================================================================================================================================================================================
    public delegate void    OnUpdated           (bool bState);
}
