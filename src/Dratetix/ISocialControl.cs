using UnityEngine;

namespace Dratetix {
	/// <summary>
	/// A social sharing back end.
	/// </summary>
	public interface ISocialControl {
		void initialize();
		void post(SocialPlatform platform, string msg, Texture2D img);
	}
}
