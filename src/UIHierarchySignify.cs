/*
 * A component whose only data is the isHierarchy flag; it runs in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIHierarchySignify : MonoBehaviour {
	[SerializeField]
	public bool isHierarchy = true;
}
