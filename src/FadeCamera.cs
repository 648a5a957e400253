using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Masks the whole screen: FadeOut covers it over the given time, FadeIn uncovers it, and each
/// then calls its action. A new fade takes over from the one running.
/// </summary>
public class FadeCamera : SingletonMonoBehaviour<FadeCamera>
{
	private Texture m_maskTexture;
	private float m_value;

	public void UpdateMaskTexture(Texture i_texture)
	{
		m_maskTexture = i_texture;
	}

	public void FadeOut(float i_time, Action i_action)
	{
		StopAllCoroutines();
		StartCoroutine(_Fade(1.0f, i_time, i_action));
	}

	public void FadeIn(float i_time, Action i_action)
	{
		StopAllCoroutines();
		StartCoroutine(_Fade(0.0f, i_time, i_action));
	}

	private IEnumerator _Fade(float i_to, float i_time, Action i_action)
	{
		float from = m_value;
		for (float time = 0.0f; time < i_time; time += Time.deltaTime)
		{
			m_value = Mathf.Lerp(from, i_to, time / i_time);
			yield return null;
		}
		m_value = i_to;
		if (i_action != null)
		{
			i_action();
		}
	}
}
