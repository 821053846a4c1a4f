namespace Dratetix {
	/// <summary>
	/// Kinds of accessory; parsed by name from accessory_desc.
	/// </summary>
	public enum AccessoryType {
		Hat
	}
}
