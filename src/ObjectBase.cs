using System;
using System.Collections;
using UnityEngine;
using Game;

/// <summary>
/// Base of the game's scripts. The engine's messages are passed on to the virtual _On methods;
/// FadeIn and FadeOut run a value over FadeTime seconds.
/// </summary>
public class ObjectBase : MonoBehaviour
{
	protected const float FadeTime = 0.3f;

	private Coroutine m_fade;
	private bool m_isLocked;

	public GlobalObjects GO
	{
		get { return GlobalObjects.Instance; }
	}

	private void Awake()
	{
		_MoveToSceneUI();
		_OnAwake();
	}

	private void Start()
	{
		_OnStart();
	}

	private void Update()
	{
		_OnUpdate();
	}

	private void OnDestroy()
	{
		_OnDestroy();
	}

	protected virtual void _OnAwake() {}
	protected virtual void _OnStart() {}
	protected virtual void _OnUpdate() {}
	protected virtual void _OnDestroy() {}

	/// <summary>
	/// UI prefabs are instantiated at the root; they are moved under the active scene's UI root,
	/// keeping their local layout.
	/// </summary>
	private void _MoveToSceneUI()
	{
		if (transform.parent != null || GetComponent<UIRect>() == null)
		{
			return;
		}
		SceneBase scene = GO.GC.ActiveScene;
		if (scene != null && scene.UI != null)
		{
			transform.SetParent(scene.UI.transform, false);
		}
	}

	//----------------------------------------------------
	// フェード
	//----------------------------------------------------
	public void FadeIn(Action i_callback)
	{
		_StartFade(0.0f, 1.0f, i_callback);
	}

	public void FadeOut(Action i_callback)
	{
		_StartFade(1.0f, 0.0f, i_callback);
	}

	/// <summary>
	/// A new fade replaces the one running, whose callback then never comes.
	/// </summary>
	private void _StartFade(float i_from, float i_to, Action i_callback)
	{
		if (m_fade != null)
		{
			StopCoroutine(m_fade);
			m_fade = null;
		}
		if (!gameObject.activeInHierarchy)
		{
			_SetFade(i_to);
			if (i_callback != null) i_callback();
			return;
		}
		m_fade = StartCoroutine(_Fade(i_from, i_to, i_callback));
	}

	private IEnumerator _Fade(float i_from, float i_to, Action i_callback)
	{
		for (float time = 0.0f; time < FadeTime; time += Time.deltaTime)
		{
			_SetFade(Mathf.Lerp(i_from, i_to, time / FadeTime));
			yield return null;
		}
		_SetFade(i_to);
		m_fade = null;
		if (i_callback != null)
		{
			i_callback();
		}
	}

	/// <summary>
	/// The object's UIRect fades with the value; _OnFadeUpdate adds what a script moves with it.
	/// </summary>
	private void _SetFade(float i_value)
	{
		UIRect rect = GetComponentInChildren<UIRect>();
		if (rect != null)
		{
			rect.alpha = i_value;
		}
		_OnFadeUpdate(i_value);
	}

	protected virtual void _OnFadeUpdate(float i_value) {}

	//----------------------------------------------------
	// ロック（初期化中のイベントを無視する）
	//----------------------------------------------------
	protected bool isLocked
	{
		get { return m_isLocked; }
	}

	protected void beginLock()
	{
		m_isLocked = true;
	}

	protected void endLock()
	{
		m_isLocked = false;
	}
}
