// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that can't be had here. It is
// initialised and ready at once; a shown ad plays for a few seconds and ends with the result
// AdsStandIn.Result holds, Finished unless a test's own call sets another.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class AdsStandIn {
		public static ShowResult Result = ShowResult.Finished;
		public static float Seconds = 3.0f;
	}

	public static class Advertisement {
		public static bool isInitialized {
			get { return true; }
		}
		public static bool IsReady(string placementId) {
			return true;
		}
		public static void Show(string placementId, ShowOptions options) {
			Debug.Log("[ads] showing " + placementId);
			ShowResult result = AdsStandIn.Result;
			EngineLoop.Later(AdsStandIn.Seconds, () => {
				Debug.Log("[ads] " + placementId + " ended: " + result);
				if (options != null && options.resultCallback != null) {
					options.resultCallback(result);
				}
			});
		}
	}
}
