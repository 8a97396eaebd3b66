/*
 * Holds Unity editor menu path prefixes under Assets/Create and numeric ids for menu entries; only
 * the object, asset and variable ids are public.
 */
using UnityEngine;

public static class FyContextMenu
{
    const string c_sContextSeperatorAssets = "Assets/Create/Brightvale/ASSETS:";
    const string c_sContextSeperatorVariables = "Assets/Create/Brightvale/VARIABLES:";

    public const int c_nCreateObjectsId = 11;

    const int c_nContextAssetsHeaderId = 999;
    public const int c_nContextAssetsId = 1020;

    const int c_nContextVariablesHeaderId = 1100;
    public const int c_nContextVariablesId = 1120;
}
