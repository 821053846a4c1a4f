/*
 * Social control whose initialize and post have empty bodies, so calling post here has no effect.
 */
using UnityEngine;

namespace Dratetix {
	public class IOSSocialControl : PersistentSingleton<IOSSocialControl>, ISocialControl {

		private bool initialized = false;

		// Use this for initialization
		public void initialize() {

		}

		public void post(SocialPlatform platform, string msg, Texture2D img) {
			
		}
	}
}
