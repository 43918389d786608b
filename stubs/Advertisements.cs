// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt: an ad is always
// ready, and showing one ends at once with Finished.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Finished, NotReady }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool IsReady() => true;

		public static void Show(ShowOptions options) => options.resultCallback?.Invoke(ShowResult.Finished);
	}
}
