/*
 * Names the credential pages, from DiscoveryPage (0) to AccessCodePage (3).
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum CredentialState
	{
		DiscoveryPage = 0,
		RolePage,
		PasswordPage,
		AccessCodePage,
	}
}
