/*
 * Describes one HDMI input: its name, its enable flag and its signal status.
 */
namespace Sharelink.Data.Abstractions.Model
{
	public interface IHdmiInDetails
	{
		string Name { get; set; }
		bool Enable { get; set; }
		HDMI_In_Status Status { get; set; }
	}
}
