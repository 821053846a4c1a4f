namespace Dratetix {
	/// <summary>
	/// A pool of ICachable objects.
	/// </summary>
	public interface IObjectCache {
	}
}
