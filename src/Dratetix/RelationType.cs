namespace Dratetix {
	/// <summary>
	/// Relations of a prerequisite to its reference value; parsed by name from achievement_desc.
	/// </summary>
	public enum RelationType {
		LessThan,
		LessEqual,
		GreaterThan,
		GreaterEqual,
		Equal,
		NotEqual
	}
}
