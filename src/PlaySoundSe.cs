using UnityEngine;

/// <summary>
/// Sound effects: each Play sounds a clip of clips once, at Volume.
/// </summary>
public class PlaySoundSe : MonoBehaviour
{
	public AudioClip[] clips;

	public float Volume
	{
		get { return GetComponent<AudioSource>().volume; }
		set { GetComponent<AudioSource>().volume = value; }
	}

	public void Play(int i_no)
	{
		GetComponent<AudioSource>().PlayOneShot(clips[i_no]);
	}
}
