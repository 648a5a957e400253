/*
 * On the first Awake in the process, makes sure a GlobalObjects instance exists, turns off
 * fullscreen, initialises local notifications and starts a coroutine that clears pending ones.
 * When the app is paused with push notifications enabled in the user config, it schedules a
 * notification that repeats every 24 hours. On resume it clears them again.
 */
using UnityEngine;
using System.Collections;
using Game;

public class Bootstrap : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every Bootstrap instance; later Awakes skip the one-time setup.
	/// </summary>
	private static bool m_isInitialize = false;

    private void Awake ()
    {
        if (!m_isInitialize) {
            _AddGlobalObject ();
            Screen.fullScreen = false;
            LocalNotificationManager.Init();
            StartCoroutine("RemoveAllLocalNotification");
        }
        
        m_isInitialize = true;
    }

    private IEnumerator RemoveAllLocalNotification()
    {
        LocalNotificationManager.RemoveBadge();
        
        // Waits 10 frames before each removal attempt and keeps retrying while the manager still
        // reports a notification.
        do {
            for(int i = 0; i < 10; i++)
            {
                yield return null;
            }
            
            LocalNotificationManager.RemoveAllNotification();
        } while(LocalNotificationManager.isNotification); 
    }
	
	/// <summary>
	/// グローバルオブジェクトを設定のプレハブから設定する
	/// </summary>
	private void _AddGlobalObject()
	{
		// Looks the object up by name so that a second Bootstrap does not instantiate a duplicate
		// GlobalObjects prefab.
		GameObject wResult = GameObject.Find( "GlobalObjects" );
		
		if( wResult == null )
		{
			GameObject wPrefab = Resources.Load( "Prefabs/GlobalObjects" ) as GameObject;
			Instantiate( wPrefab );
		}
	}

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) {
            // プッシュ通知を行う
            if (!GlobalObjects.Instance.UD.data.conf.isPushNotification )
            {
                return;
            }
            
            int wTime = 1440;
            // 60 * 1440 = 86400 seconds (24 hours), passed as both the first delay and the repeat interval.
            int wNotifySecond = 60 * wTime;
            LocalNotificationManager.SetNotificationRepeat(wNotifySecond, wNotifySecond, GlobalObjects.Instance.MsgMaster.GetText("NOTIFY_MSG_OVER_24_HOUR"));
        } else {
            // Returning from pause clears whatever was scheduled when the app went to the
            // background.
            StartCoroutine("RemoveAllLocalNotification");
        }
    }
}
