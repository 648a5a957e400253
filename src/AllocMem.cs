using UnityEngine;

/// <summary>
/// Debug overlay: the memory the game holds, while show is on.
/// </summary>
public class AllocMem : MonoBehaviour
{
	public bool show = true;

	private void OnGUI()
	{
		if (!show)
		{
			return;
		}
		long kb = System.GC.GetTotalMemory(false) / 1024;
		GUI.Label(new Rect(Screen.width - 200, 80, 200, 24), string.Format("Mem {0:#,0} KB", kb));
	}
}
