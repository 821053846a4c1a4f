namespace Dratetix {
	/// <summary>
	/// Platforms that ISocialControl.post shares to.
	/// </summary>
	public enum SocialPlatform {
	}
}
