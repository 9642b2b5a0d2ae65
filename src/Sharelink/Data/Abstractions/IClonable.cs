namespace Sharelink.Data.Abstractions
{
	/// <summary>
	/// Generic copy contract that returns a value of the implementing type.
	/// </summary>
	public interface IClonable<T>
	{
		T Clone();
	}
}
