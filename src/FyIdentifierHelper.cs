using UnityEngine;

public class FyIdentifierHelper
{
    /// <summary>
    /// Writes a new GUID into the string passed by reference.
    /// </summary>
    public static void RegenerateGUID(ref string guidString)
    {
        guidString = System.Guid.NewGuid().ToString();
    }
}
