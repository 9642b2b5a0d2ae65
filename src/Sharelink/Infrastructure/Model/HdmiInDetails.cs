/*
 * Plain holder of an HDMI input's name, enabled flag and HDMI_In_Status, with no validation or
 * change notification.
 */
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Infrastructure.Model
{
    public class HdmiInDetails : IHdmiInDetails
    {
        /// <summary>
        /// Leaves Name null and the others at their defaults.
        /// </summary>
        public HdmiInDetails()
        {
        }

        public HdmiInDetails(string name, bool enable, HDMI_In_Status status)
        {
            Name = name;
            Enable = enable;
            Status = status;
        }

        public string Name { get; set; }

        public bool Enable { get; set; }

        public HDMI_In_Status Status { get; set; }
    }
}
