/*
 * Gives each subclass T one shared instance. Awake registers the first component, and later
 * duplicates are removed.
 */
using UnityEngine;

/// <summary>
/// Monobehavior継承のシングルトン
/// </summary>
/// <typeparam name="T">型</typeparam>
public class SingletonMonoBehaviour <T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T m_instance;

	#region プロパティ
	public static T Instance {
		get {
			// Falls back to a scene search when no Awake has registered an instance yet. It logs
			// an error and returns null if none exists.
			if(m_instance == null)
			{
				// 既にあるものを検索
				m_instance = (T)FindObjectOfType (typeof(T));

				if (m_instance == null)
				{
					// 見つからなかったら
					Debug.LogError (typeof(T) + "is nothing");
				}
			}
			return m_instance;
		}
	}
	#endregion

	/// <summary>
	/// Awake
	/// </summary>
	protected void Awake ()
	{
		CheckInstance ();
	}

	/// <summary>
	/// 使用するためのインスタンスをチェック
	/// </summary>
	protected bool CheckInstance ()
	{
		if (m_instance == null)
		{
			m_instance = (T)this;
			return true;
		}
		else if (this == Instance)
		{
			return true;
		}
		
		// Only this component is destroyed; its GameObject stays.
		Destroy (this);
		return false;
	}
}
