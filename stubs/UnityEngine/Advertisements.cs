// Stand-in for the Unity Ads 1.x SDK (UnityEngine.Advertisements): ready once initialised; a
// shown ad prints a line and reports Finished (a test may set another answer). Not the SDK's code.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public bool pause { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		static bool initialized;

		/// <summary>What a shown ad reports: Finished, unless a test sets another answer.</summary>
		public static ShowResult answer = ShowResult.Finished;

		internal static void reset() {
			initialized = false;
			answer = ShowResult.Finished;
		}

		public static bool isSupported {
			get { return true; }
		}

		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode) {
			initialized = true;
		}

		public static bool isReady() {
			return initialized;
		}

		public static void Show(string zoneId, ShowOptions options) {
			Console.WriteLine("[ad] " + zoneId + " shown");
			if(options != null && options.resultCallback != null) {
				options.resultCallback(answer);
			}
		}
	}
}
