namespace Dratetix {
	/// <summary>
	/// Kinds of achievement; parsed by name from achievement_desc.
	/// </summary>
	public enum AchievementType {
		Standard,
		Incremental
	}
}
