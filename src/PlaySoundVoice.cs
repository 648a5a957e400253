using UnityEngine;

/// <summary>
/// Animal cries: Play sounds the clip named by the unit's seName once, at Volume.
/// </summary>
public class PlaySoundVoice : MonoBehaviour
{
	public AudioClip[] clips;

	public float Volume
	{
		get { return GetComponent<AudioSource>().volume; }
		set { GetComponent<AudioSource>().volume = value; }
	}

	public void Play(string i_name)
	{
		AudioClip clip = System.Array.Find(clips, _c => _c.name == i_name);
		if (clip == null)
		{
			DebugUtility.LogError("no voice " + i_name);
			return;
		}
		GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
