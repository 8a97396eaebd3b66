/*
 * Returns an editor hierarchy state and can also write a message back through the ref string.
 */
using UnityEngine;
using static FyEditor;

public interface IFyEditorHierarchyMessage
{
    HierarchyState GetHierarchyState(ref string sMessage);
}
