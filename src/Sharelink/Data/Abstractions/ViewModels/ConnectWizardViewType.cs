/*
 * Lists connect wizard view types with explicit values from 0 to 11; most are PAGE_ entries.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
    public enum ConnectWizardViewType
    {
        NONE = 0,
        CONNECT_WITHOUT_UDP_DATA = 1,
        DEFAULT = 2,
        PAGE_BLANK = 3,
        PAGE_ADD_DEVICE = 4,
        PAGE_ROLE = 5,
        PAGE_PASSWORD = 6,
        PAGE_ACCESSCODE = 7,
        PAGE_DEVICE_ALREADY_EXISTS = 8,
        PAGE_WAITING_FOR_APPROVAL = 9,
        PAGE_CONNECTION_ERROR = 10,
        SlaveDevice = 11,
    }
}
