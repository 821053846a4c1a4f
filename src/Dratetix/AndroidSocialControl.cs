/*
 * Shares a message and image through an Android share intent with the same text as subject and
 * body; initialize only sets a flag, and platform is ignored.
 */
using UnityEngine;

namespace Dratetix {

	public class AndroidSocialControl : PersistentSingleton<AndroidSocialControl>, ISocialControl {

		private bool initialized = false;
		
		// Use this for initialization
		public void initialize() {
			if (!initialized) {
				initialized = true;
			}
		}
		
		public void post(SocialPlatform platform, string msg, Texture2D img) {
			AndroidSocialGate.StartShareIntentWithSubject("Share...", msg, msg, img, string.Empty);
		}
	}
}
