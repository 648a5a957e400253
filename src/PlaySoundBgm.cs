using UnityEngine;

/// <summary>
/// Background music: one clip of clips loops at a time. EnvHalfVlume halves the volume (during the
/// gacha draw) without changing Volume.
/// </summary>
public class PlaySoundBgm : MonoBehaviour
{
	public AudioClip[] clips;

	private float m_volume = 1.0f;
	private bool m_isHalf;

	public float Volume
	{
		get { return m_volume; }
		set
		{
			m_volume = Mathf.Clamp01(value);
			_ApplyVolume();
		}
	}

	public bool EnvHalfVlume
	{
		get { return m_isHalf; }
		set
		{
			m_isHalf = value;
			_ApplyVolume();
		}
	}

	public void Play(int i_no)
	{
		AudioSource source = GetComponent<AudioSource>();
		// The clip that is already playing goes on without a restart.
		if (source.clip == clips[i_no] && source.isPlaying)
		{
			return;
		}
		source.clip = clips[i_no];
		source.loop = true;
		_ApplyVolume();
		source.Play();
	}

	private void _ApplyVolume()
	{
		GetComponent<AudioSource>().volume = m_isHalf ? m_volume * 0.5f : m_volume;
	}
}
