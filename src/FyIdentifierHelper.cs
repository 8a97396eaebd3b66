using UnityEngine;

public class FyIdentifierHelper
{
    /// <summary>
    /// Empty: the string passed by reference is left unchanged.
    /// </summary>
    public static void RegenerateGUID(ref string guidString)
    {
    }
}
