namespace Dratetix {
	/// <summary>
	/// An object that SimpleCache hands out and takes back.
	/// </summary>
	public interface ICachable {
		bool IsActive { get; }
		void setActive(bool active);
		void reset();
	}
}
