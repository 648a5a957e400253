/*
 * Loads the localized message tables from Resources for the current language folder and serves
 * their text by key. Setup imports the game table and then the notification table into one
 * MessageList, so both share a single key space, and GetText needs Setup to have run first.
 */
using UnityEngine;

namespace Game
{
	public class MessageData {

		private MessageList m_texts = null;

		// セットアップ getMaster
		public void Setup() {

			// ゲームメッセージ
			AssetMessageGame msgGame = Resources.Load("Data/Master/" + SingletonMonoBehaviour<GlobalObjects>.Instance.LangDir + "/AssetMessageGame") as AssetMessageGame;
			m_texts = new MessageList();
			m_texts.Import(msgGame);

			// 通知メッセージ
			AssetMessageNotify msgNtcy = Resources.Load("Data/Master/" + SingletonMonoBehaviour<GlobalObjects>.Instance.LangDir + "/AssetMessageNotify") as AssetMessageNotify;
			m_texts.Import(msgNtcy);

			Debug.Log(m_texts.GetValue("KEY_inventory01"));
		}

		public string GetText(string i_key) {
			// m_texts starts null, so calling this before Setup throws a null reference.
			return m_texts.GetValue(i_key);
		}

	}


	public class MessageList : Serialize.TableBase<string, string, MessagePair> {
		public void Import(AssetMessageGame i_msgObj) {
			System.Collections.Generic.List<AssetMessageGame.Data> msgList = i_msgObj.GetList();
			// Each entry of the asset's list is stored under its key, in list order.
			msgList.ForEach(x => SetValue(x.key, x.value));
		}

	}

	// キーと値のペア
	// 文字列専用の為、とりあえずこれを経由させておく
	public class MessagePair : Serialize.KeyAndValue<string, string> {}

}
