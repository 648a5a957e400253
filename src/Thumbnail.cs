using UnityEngine;
using Game;

/// <summary>
/// A unit's picture on a widget: the sprite the unit's texName names, black as a shadow.
/// </summary>
public class Thumbnail : MonoBehaviour
{
	private bool m_isShadow;

	private UISprite Sprite
	{
		get { return GetComponentInChildren<UISprite>(); }
	}

	public bool isShadow
	{
		get { return m_isShadow; }
		set
		{
			m_isShadow = value;
			Sprite.color = m_isShadow ? Color.black : Color.white;
		}
	}

	public UIWidget.Pivot Pivot
	{
		get { return Sprite.pivot; }
		set { Sprite.pivot = value; }
	}

	public void SetUnitID(string i_unitId)
	{
		Sprite.spriteName = GlobalObjects.Instance.UM.GetData(i_unitId).texName;
	}
}
