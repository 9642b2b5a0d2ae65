/*
 * Base contract that gives session models a settable integer Id.
 */
namespace Sharelink.Infrastructure.Model
{
    public interface ISessionIdentity
    {
        int Id { get; set; }
    }
}
