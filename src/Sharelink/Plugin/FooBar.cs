/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace Sharelink.Plugin
{
	public class FooBar
	{
		public FooBar()
		{
		}
	}
}
