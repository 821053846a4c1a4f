/*
 * A do-nothing social control: both initialize and post return without any effect.
 */
using UnityEngine;

namespace Dratetix {

	public class DummySocialControl : PersistentSingleton<DummySocialControl>, ISocialControl {
		
		// Use this for initialization
		public void initialize() {
		}
		
		public void post(SocialPlatform platform, string msg, Texture2D img) {
		}
	}
}
