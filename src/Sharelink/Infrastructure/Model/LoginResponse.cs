using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Model
{
    /// <inheritdoc />
    public class LoginResponse : ResponseViewModel<IUser>, ILoginResponseViewModel
    {
        /// <inheritdoc />
        public LoginResponse()
        {
            // initialize member to eliminate compiler warning.
            Value = new User() { Name = string.Empty };
        }
    }
}
