/*
 * Schedules and cancels local notifications on Android by calling a Java plugin object through
 * AndroidJavaObject. Scheduling and cancelling both use the fixed id NOTIFICATION_ID_START.
 * SetNotification is the one-time form of SetNotificationRepeat, with a repeat interval of 0.
 */
using System.Diagnostics;
using UnityEngine;

public class LocalNotificationManager {

	//!< 標準通知ID
	static int NOTIFICATION_ID_START = 7045060;
	//!< 通知数
	static int NOTIFICATION_ID_COUNT = 1;
	
	public LocalNotificationManager() {

	}
	
	private void test() {
		
	}

	public static void Init() {

	}
	public static void SetNotification(int i_time,string i_message) {
		SetNotificationRepeat(i_time,0,i_message);
	}
	
	//-------------通知処理--------------
	
	public static void SetNotificationRepeat(int i_time,int i_repeatInterval,string i_message) {
		
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  {
			using (AndroidJavaObject notificationObj = new AndroidJavaObject("galnenex.androidlib.localNotification")) {
				try {
					// The arguments go in the order message, time, repeat interval, id. An
					// AndroidJavaException is caught and ignored, so a failed call gives no error.
					notificationObj.Call("sendNotification", new object[] { i_message,i_time,i_repeatInterval,NOTIFICATION_ID_START});
				}catch (AndroidJavaException) {
				}
			}
		}
	}
	
	public static void RemoveAllNotification() {
		// 全部削除から行う。	
		
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  {
			using (AndroidJavaObject notificationObj = new AndroidJavaObject("galnenex.androidlib.localNotification")) {
				try {
					// Passes the starting id together with NOTIFICATION_ID_COUNT; any
					// AndroidJavaException is ignored in the same way.
					notificationObj.Call("cancelNotification", new object[] { NOTIFICATION_ID_START, NOTIFICATION_ID_COUNT});
				}catch (AndroidJavaException) {
				}
			}
		}		
	}
	
	public static void RemoveBadge() {

	}
	
	// 通知が届いているかどうか
	public static bool isNotification {
		get {
			
			
			return false;	
		}
	}
	
	/// <summary>
	/// Calls to this method are removed at compile time unless _DEBUG is defined.
	/// </summary>
	[Conditional("_DEBUG")]
	static public void DumpNotification(){
	}
}
