using System;
using System.Text;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

//==================================================================================================================================================================================================
public static class FyTypes
{
#if UNITY_EDITOR
    public static T FindFirstAsset<T>() where T : UnityEngine.Object
    {
        string sName = typeof(T).Name;
        var hGuids = AssetDatabase.FindAssets("t:" + sName);
        if (hGuids.Length == 0)
            return null;
    
        return AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(hGuids[0]));
    }
    
    public static T[] FindAllAssets<T>() where T : UnityEngine.Object
    {
        string sName = typeof(T).Name;
        var hGuids = AssetDatabase.FindAssets("t:" + sName);
        var aObjects = new T[hGuids.Length];
    
        for (int i = 0; i < hGuids.Length; i++)
            aObjects[i] = AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(hGuids[i]));
    
        return aObjects;
    }
    
    public static T FindAssetWithName<T>(string sName) where T : UnityEngine.Object
    {
        string sType = typeof(T).Name;
        var hGuids = AssetDatabase.FindAssets($"{sName} t:{sType}");
        if (hGuids.Length == 0)
            return null;
    
        return AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(hGuids[0]));
    }
    
    public static UnityEngine.Object[] GetSubAssets(ScriptableObject asset)
    {
        string assetPath = AssetDatabase.GetAssetPath(asset);
        return AssetDatabase.LoadAllAssetRepresentationsAtPath(assetPath);
    }
    
    public static T AddSubAsset<T>(UnityEngine.Object addTo, string sSubAssetName) where T : ScriptableObject
    {
        var pSubAsset = ScriptableObject.CreateInstance<T>();
        pSubAsset.name = sSubAssetName;
        pSubAsset.hideFlags = HideFlags.HideInHierarchy;
        AssetDatabase.AddObjectToAsset(pSubAsset, addTo);
        return pSubAsset;
    }
#else
    public static T FindFirstAsset<T>() where T : UnityEngine.Object
    {
        return null;
    }

    public static T[] FindAllAssets<T>() where T : UnityEngine.Object
    {
        return new T[0];
    }

    public static T FindAssetWithName<T>(string sName) where T : UnityEngine.Object
    {
        return null;
    }

    public static UnityEngine.Object[] GetSubAssets(ScriptableObject asset)
    {
        return new UnityEngine.Object[0];
    }

    public static T AddSubAsset<T>(UnityEngine.Object addTo, string sSubAssetName) where T : ScriptableObject
    {
        return null;
    }
#endif

    //==========================================================================================================================================================================================
    // Math Extensions

    public static int   Wrap(this int n, int nMin, int nMax) { int nRange = (nMax - nMin + 1); if (n < nMin) n += nRange * ((nMin - n) / nRange + 1); return nMin + (n - nMin) % nRange; }
    public static float Wrap(this float f, float fMin, float fMax)
    {
        float fRange = (fMax - fMin);
        if (fRange == 0.0f)
            return fMin;

        if (f < fMin) 
            f += fRange * Mathf.Ceil((fMin - f) / fRange); 
        
        return fMin + (f - fMin) % fRange;
    }

    public static float AngleRelativeTo(this float fMe, float fTo)
    {
        float fAngle = Wrap(fMe, 0.0f, 360.0f) - Wrap(fTo, 0.0f, 360.0f);
        if (fAngle > 180.0f)
            return fAngle - 360.0f;
        if (fAngle < -180.0f)
            return 360.0f + fAngle;
        return fAngle;
    }

    //==========================================================================================================================================================================================
    // Strings

    public static int                   LineCount(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return 0;

        int nCount = 0;
        int nIndex = -1;
        while ((nIndex = s.IndexOf(Environment.NewLine, nIndex + 1)) != -1)
            nCount++;

        return nCount + 1;
    }

    public static string                ToDisplayName(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return string.Empty;


        int                 nStart = 0;
        int                 nLast = s.LastIndexOf('_');
        StringBuilder       hBuilder = new StringBuilder(s.Length * 2);

        if (nLast >= 0 && nLast < s.Length - 1)
            nStart = nLast + 1;

        if (s.Length > nStart + 1 && char.IsLower(s[nStart]) && char.IsUpper(s[nStart+1]))
            nStart++;
        hBuilder.Append(char.ToUpper(s[nStart]));

        for (int i = nStart + 1; i < s.Length; i++)
        {
            bool bUpper = char.IsUpper(s[i]);
            bool bLastUpper = char.IsUpper(s[i - 1]);
            bool bNextUpper = s.Length > i+1 ? (char.IsUpper(s[i+1]) || char.IsWhiteSpace(s[i+1])) : bLastUpper;
            bool bLastWhiteSpace = char.IsWhiteSpace(s[i-1]);

            if (bUpper && !bLastWhiteSpace)
            {
                if (!bNextUpper || !bLastUpper)
                    hBuilder.Append(' ');
            }

            hBuilder.Append(s[i]);
        }

        return hBuilder.ToString();
    }

    //==========================================================================================================================================================================================
    // Inspector

    private static string   GetRecursivePath(this Transform x) { return x.parent == null ? "/" + x.name : GetRecursivePath(x.parent) + "/" + x.name; }
    public static string    GetPath(this Component x)          { return "["  + x.gameObject.scene.name + "]" + GetRecursivePath(x.transform) + " (" + x.GetType().Name + ")"; }
    public static string    GetPath(this GameObject x)         { return "[" + x.gameObject.scene.name + "]" + GetRecursivePath(x.transform); }

    //==========================================================================================================================================================================================
    // Arrays
    public static void      ArrayAppend<T>(ref T[] aArray, T iObject, bool bExclusive = false)
    {
        if (bExclusive && aArray != null && Array.IndexOf(aArray, iObject) >= 0)
            return;

        if (aArray == null)
        {
            aArray = new T[1];
        }
        else
        {
            Array.Resize(ref aArray, aArray.Length + 1);
        }
        aArray[aArray.Length - 1] = iObject;
    }
    public static T[]       Append<T>(this T[] aOne, T[] aTwo)
    {
        T[] aNewArray   = new T[aOne.Length + aTwo.Length];

        Array.Copy(aOne, 0, aNewArray, 0, aOne.Length);
        Array.Copy(aTwo, 0, aNewArray, aOne.Length, aTwo.Length);

        return aNewArray;
    }

    public static bool      ArrayRemove<T>(ref T[] aArray, T iObject)
    {
        if (aArray == null)
            return false;

        int nIndex = Array.IndexOf(aArray, iObject);
        if (nIndex < 0)
            return false;
        
        if (nIndex < aArray.Length - 1)
        {
            Array.Copy(aArray, nIndex + 1, aArray, nIndex, aArray.Length - nIndex - 1);
        }
        Array.Resize(ref aArray, aArray.Length - 1);

        return true;
    }

    public static void      ArrayRemoveAt<T>(ref T[] aArray, int nIndex)
    {
        if (aArray == null)
            return;

        if (nIndex < aArray.Length - 1)
        {
            Array.Copy(aArray, nIndex + 1, aArray, nIndex, aArray.Length - nIndex - 1);
        }
        Array.Resize(ref aArray, aArray.Length - 1);
    }
}
