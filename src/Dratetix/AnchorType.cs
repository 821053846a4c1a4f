namespace Dratetix {
	/// <summary>
	/// Where an accessory sits on the kitty; parsed by name from accessory_desc.
	/// </summary>
	public enum AnchorType {
		Head
	}
}
