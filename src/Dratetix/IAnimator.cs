namespace Dratetix {
	/// <summary>
	/// Interpolates between two values; ParamAnimation drives it with a normalised time.
	/// </summary>
	public interface IAnimator<T> {
		T interpolate(T fromValue, T toValue, float t);
	}
}
