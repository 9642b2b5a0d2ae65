namespace Sharelink.Data.Abstractions.Enums
{
	/// <summary>
	/// Stored as a short to keep the values small.
	/// </summary>
	public enum LogLevel : short
	{
		Trace = 0,
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Fatal = 4,
		// apart from Fatal, which equals Error: the Droid logger drops Critical and keeps Error
		Critical = 5,
		Content = 6
	}
}
