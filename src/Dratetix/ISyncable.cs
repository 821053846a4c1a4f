namespace Dratetix {
	/// <summary>
	/// State kept in local storage.
	/// </summary>
	public interface ISyncable {
		void readLocal();
		void writeLocal();
	}
}
