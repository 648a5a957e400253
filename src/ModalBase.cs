/*
 * Base behaviour for NGUI modal windows. Each instance joins a static list in Awake and leaves it
 * on destroy; the last entry counts as the topmost and, when IsBackkey is set, is the only one
 * that closes on Escape, and one static backdrop object is moved under a modal that wants it. A
 * modal goes through Open, Idle and Close: Start fades it in from an offset position, OnClose acts
 * only while Idle, and the fade-out ends by firing the registered result callbacks once with
 * Result and destroying the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Game;

public class ModalBase : ObjectBase {
	// 状態
	public enum State {
		None,
		Open,	// フェードイン中
		Idle,	// アイドル中
		Close,	// フェードアウト中
	}

	public delegate void OnClosedCallback(ModalBase i_base, int i_resultNo);
	private OnClosedCallback onClosedCallback;

	/// <summary>
	/// Shared by all modals in the order they opened; it is static, so it outlives a scene unless
	/// ClearModalInstance empties it.
	/// </summary>
	private static List<ModalBase> m_instanceList = null;

	public bool IsBackkey { //バックキーを効かせるかどうか
		get;
		protected set;
	}

	#region モーダル共通
	// 現在の状態
	public State ModalState {
		get;
		protected set;
	}

	[SerializeField]
	protected bool m_isBackArea = true;
	public bool IsBackArea {
		get {
			return m_isBackArea;
		}
		set {
			m_isBackArea = value;
		}
	}

	[SerializeField]
	protected Vector2 m_fadeInPosition = Vector2.zero;

	[SerializeField]
	protected Vector2 m_fadeOutPosition = Vector2.zero;

	/// <summary>
	/// The editor-placed position, captured in _OnAwake before _OnStart moves the modal to
	/// m_fadeInPosition.
	/// </summary>
	protected Vector3 m_basePosition;

	protected override void _OnAwake() {
		// Registering in Awake means the modal counts as open and has the backdrop before its
		// fade-in begins.
		_AddModal();

		IsBackkey = true;

		ModalState = State.None;

		m_basePosition = transform.localPosition;
	}

	protected override void _OnStart() {
		ModalState = State.Open;
		transform.localPosition = m_fadeInPosition;

		// 最初は透明にしておく
		UIRect rect = gameObject.GetComponentInChildren<UIRect>();
		// Only the first UIRect found among the children is made transparent before the fade-in.
		if (rect != null) {
			rect.alpha = 0.0f;
		}

		// The state becomes Idle only once the fade-in completes, so OnClose ignores requests
		// during the opening animation, and the position snaps to the base to drop any lerp
		// remainder.
		FadeIn(() =>	{
			ModalState = State.Idle;
			transform.localPosition = m_basePosition;
		});
	}

	protected override void _OnDestroy() {
		_RemoveModal();
	}

	protected override void _OnUpdate() {
		base._OnUpdate();
		// 一番上のモーダルのみキー監視
		if(IsBackkey && m_instanceList.Last().Equals(this)) {
			// Only the newest modal in the list reacts, so one Escape press closes one modal
			// rather than the whole stack.
			if(Input.GetKeyDown(KeyCode.Escape)) {
				OnClose();
			}
		}
	}

	private static GameObject m_backArea;

	protected override void _OnFadeUpdate(float i_value) {
		
		// Both cases lerp toward the rest position, the editor position kept in _OnAwake.
		Vector2 start = Vector2.zero;
		Vector2 end = m_basePosition;
		
		// States other than Open and Close leave start at zero. Example: fade-in position
		// (0,-100), base (0,0) and i_value 0.5 give y = -50.
		switch(ModalState) {
			// フェードイン
			case State.Open:
				start = m_fadeInPosition;
				break;
			// フェードアウト
			case State.Close:
				start = m_fadeOutPosition;
				break;
		}
		
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Lerp(start.x, end.x, i_value);
		pos.y = Mathf.Lerp(start.y, end.y, i_value);
		
		transform.localPosition = pos;
	}

	private void _AddModal() {
		if(m_instanceList == null) {
			m_instanceList = new List<ModalBase>();
		}

		// Duplicate adds are ignored; a newly added modal with m_isBackArea set creates the
		// backdrop if none exists and moves it beneath itself.
		if(!m_instanceList.Contains(this)) {
			m_instanceList.Add(this);

			// モーダルが増えるとき、背景起動、再起動

			if(m_isBackArea) {
				if(m_backArea == null) {
					// One backdrop instance is shared by every modal and is made again only after
					// ClearModalInstance has destroyed it.
					m_backArea = Instantiate(SingletonMonoBehaviour<GlobalObjects>.Instance.GetClonePrefab(GlobalObjects.GamePrefab.pfModalBack));
				}

				m_backArea.GetComponent<ModalBack>().Begin(this);
			}
		}
	}

	private void _RemoveModal() {
		if(m_instanceList == null) {
			return;
		}
		m_instanceList.Remove(this);

		if(m_instanceList.Count > 0) {
			// After removal, the backdrop is handed to a remaining modal with IsBackArea set; the
			// callback returns false once it has done so and true to keep looking.
			if(m_backArea != null) {
				// 一番上にあるモーダルに背景をセットする
				m_instanceList.ForeachRB(_t => {
					if(_t.IsBackArea) {
						m_backArea.GetComponent<ModalBack>().Begin(_t);
						return false;
					}
					return true;
				});
			}
		}else {
			// With no modals left, the backdrop is faded out and hidden but not destroyed, so the
			// next modal reuses it.
			if(m_backArea != null) {
				// もうない場合は非表示
				m_backArea.GetComponent<ModalBack>().End();
			}
		}
	}

	// シーンチェンジするときはクリアしなくてはならない
	public static void ClearModalInstance() {
		if(m_instanceList != null) {
			// The list is emptied without going through _RemoveModal, so the backdrop is destroyed
			// outright here instead of fading.
			m_instanceList.Clear();
		}

		if(m_backArea != null) {
			Destroy(m_backArea);
			m_backArea = null;
		}
	}

	#endregion

	// タグ設定で"Base"をつけて、その配下のGameObject
	// すべてがモーダル背景となる

	private GameObject m_goBase;
	public GameObject Base {
		get {
			if(m_goBase == null) {
				// Found once by the Base tag and cached; the setter retags the assigned object so
				// that tag lookups such as the one in ModalBack.Begin find it.
				m_goBase = GameExtention.FindChildTag(gameObject, "Base");
			}
			return m_goBase;
		}
		protected set{
			m_goBase = value;
			if(m_goBase != null) {
				m_goBase.tag = "Base";
			}
		}
	}

	// モーダルが起動しているか
	public static bool IsOnModal() {
		if(m_instanceList == null) {
			return false;
		}
		return m_instanceList.Count > 0;
	}

	public int Result {
		get;
		set;
	}

	// 結果受け取るメソッドを登録する
	public void SetResultCallback(OnClosedCallback i_callback) {
		// Callbacks combine with +=, so several listeners can register; all of them fire once in
		// _OnCloseFinished and are then cleared.
		onClosedCallback += i_callback;
	}

	// 結果受け取るメソッドを登録解除する
	public void RemoveResultCallback(OnClosedCallback i_callback) {
		onClosedCallback -= i_callback;
	}

	// 閉じるメソッド
	public virtual void OnClose() {

		// Requests during Open, Close or None are dropped, so a second tap or an Escape press
		// during a fade cannot start another close.
		if(ModalState == State.Idle) {
			PlaySeClose();
			_Close();
		}
	}

	// クローズ準備
	protected virtual void _Close() {
		// The Close state makes _OnFadeUpdate lerp from m_fadeOutPosition during the fade-out.
		ModalState = State.Close;

		FadeOut(_OnCloseFinished);
	}

	// 終了
	public virtual void _OnCloseFinished() {
		ModalState = State.None;
		// Callbacks run before removal and destruction, so a listener can still read this modal;
		// clearing them afterward stops a second firing.
		if (onClosedCallback != null) {
			onClosedCallback(this, Result);
			onClosedCallback = null;
		}
		// _OnDestroy removes the modal again and updates the backdrop; List.Remove on an item that
		// is gone just returns false.
		m_instanceList.Remove(this);
		Destroy(gameObject);
	}

	// ボタンにSEと動作を設定する。
	public UIButton SetButtonClickEvent(string i_buttonName, MonoBehaviour i_target, string i_methodName, params Object[] i_args) {
		return SetButtonClickEvent(GameExtention.FindChild(gameObject, i_buttonName), i_target, i_methodName, i_args);
	}

	// 指定のゲームオブジェクトのボタンにSEと動作を設定する
	public UIButton SetButtonClickEvent(GameObject i_button, MonoBehaviour i_target, string i_methodName, params Object[] i_args) {
		UIButton button = i_button.GetComponent<UIButton>();
		DebugUtility.Assert(button != null, "指定オブジェクトに UIButton の コンポーネントが見つかりません");

		EventDelegate dg = new EventDelegate(i_target, i_methodName);
		// Each extra argument fills the delegate parameter at the same index, so i_args must not
		// be longer than the target method's parameter list.
		for( int i = 0; i < i_args.Length ; i++ ) {
			dg.parameters[ i ].obj = i_args[ i ];
		}
		button.onClick.Add(dg);

		return button;
	}

	// ロールオーバー音変更ボタン
	public void PlaySeButtonOn() {
		SingletonMonoBehaviour<GlobalObjects>.Instance.SE.Play(
			(int)SE_Id.Ui_Select0
		);
	}

	// モーダルページ変更などの時のチィン音
	public void PlaySeChange() {
		SingletonMonoBehaviour<GlobalObjects>.Instance.SE.Play(
			(int)SE_Id.Ui_Select1
		);
	}

	// モーダルを閉じる時の音
	public void PlaySeClose() {
		SingletonMonoBehaviour<GlobalObjects>.Instance.SE.Play(
			(int)SE_Id.Ui_Back
		);
	}

	// 親ゲームオブジェクトを指定し、プレファブで生成して返す
	public GameObject SetThumbnail(GameObject i_parentObject, string i_unitId) {
		GameObject thumb = GameExtention.FindChildTag(i_parentObject, "Thumb");
		// Returns null when the parent has no Thumb-tagged child; otherwise the thumbnail prefab
		// is added under that child with its shadow turned off.
		if(thumb == null) {	// なければ戻る
			return null;
		}

		GameObject go = NGUITools.AddChild(thumb, SingletonMonoBehaviour<GlobalObjects>.Instance.GetClonePrefab(GlobalObjects.GamePrefab.pfThumbnail));

		Thumbnail tn = go.GetComponent<Thumbnail>();
		tn.SetUnitID(i_unitId);
		tn.isShadow = false;

		return go;
	}

}
