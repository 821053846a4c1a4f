namespace Dratetix {
	/// <summary>
	/// A tracked value that achievement prerequisites test.
	/// </summary>
	public interface IProperty {
		PropertyName Name { get; }
		void update(int value, bool isIncrement);
		void update(bool value);
		void reset();
		void setDirty();
		float percent(int intTarget, bool boolTarget);
		bool satisfies(RelationType rel, int refInteger, bool refBool);
		void readLocal();
		void writeLocal();
	}
}
