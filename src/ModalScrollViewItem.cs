/*
 * Menu item behaviour that finds its Thumb-tagged child once, puts a shadowless unit thumbnail
 * under it, and on Start pops that child in with an elastic scale.
 */
using UnityEngine;

public class ModalScrollViewItem : ObjectBase {

	private GameObject m_thumb;

	// SetThumbnailと一緒に動かしてコピペしたほうがいいかもだが、
	// そーすると依存できなくなり変更時面倒くさい
	public GameObject Thumb {
		get {
			if(m_thumb == null) {
				m_thumb = GameExtention.FindChildTag(gameObject, "Thumb");
			}
			return m_thumb;
		}
	}
	
	// サムネイル作る。エフェクト入り。すなわちアイテムメニュー用
	public GameObject SetThumbnail(string i_unitId) {
		GameObject go = NGUITools.AddChild(Thumb, GO.GetClonePrefab(Game.GlobalObjects.GamePrefab.pfThumbnail));

		Thumbnail tn = go.GetComponent<Thumbnail>();
		tn.SetUnitID(i_unitId);
		tn.isShadow = false;

		return go;
	}

	protected override void _OnStart() {

		// ScaleFrom starts Thumb at 0.3 on x and y and eases back to its current scale over half a
		// second with no delay.
		iTween.ScaleFrom(Thumb,
		                 iTween.Hash(
			"x", 0.3f,
			"y", 0.3f,
			"time", 0.5f,
			"delay", 0.0f,
			"easetype", iTween.EaseType.easeOutElastic
			)
		);
	}
}
