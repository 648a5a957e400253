/*
 * Drives the shared dimmed backdrop behind modals: Begin shows it with a fade and places its panel
 * under a given modal, End fades it out and then hides it.
 */
using UnityEngine;

public class ModalBack : ObjectBase
{
	/**
	 * 一つ下にあるモーダル用のバック
	 */
	public void Begin(ModalBase i_base) {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		FadeIn(null);
		// One depth below the modal's Base-tagged panel, so the backdrop draws directly under that
		// modal.
		GetComponent<UIPanel>().depth = GameExtention.FindChildTag(i_base.gameObject, "Base").GetComponent<UIPanel>().depth - 1;
	}

	// フェードアウトして非表示にする
	public void End() {
		FadeOut(() => {
			gameObject.SetActive(false);
		});
	}

	public void BeginTop() {
		FadeIn(null);
	}

	public void EndTop() {
		NGUITools.Destroy(gameObject);
	}

}
