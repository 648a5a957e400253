using UnityEngine;

/// <summary>
/// Base of a scene's script: the scene's UI root and camera, and OnEnable / OnDisable passed on.
/// </summary>
public class SceneBase : ObjectBase
{
	private GameObject m_ui;
	private Camera m_mainCamera;

	public GameObject UI
	{
		get
		{
			if (m_ui == null)
			{
				m_ui = GameObject.Find("UI Root");
			}
			return m_ui;
		}
	}

	public Camera MainCamera
	{
		get
		{
			if (m_mainCamera == null)
			{
				m_mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
			}
			return m_mainCamera;
		}
	}

	private void OnEnable()
	{
		_OnEnable();
	}

	private void OnDisable()
	{
		_OnDisable();
	}

	protected virtual void _OnEnable() {}
	protected virtual void _OnDisable() {}
}
