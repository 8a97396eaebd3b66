/*
 * Declares a component that runs in edit mode but defines no members.
 */
using UnityEngine;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class PzEditorSceneLoader : MonoBehaviour {


}
