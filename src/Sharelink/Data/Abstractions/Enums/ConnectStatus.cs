namespace Sharelink.Data.Abstractions.Enums
{
	// DO NOT REMOVE ANY ITEMS -- DO NOT ALTER VALUES ($)(+)(!)

	public enum ConnectStatus
	{
		// DO NOT REMOVE ANY ITEMS -- DO NOT ALTER VALUES ($)(+)(!)

		None,
		Connecting,
		Connected,
		PasswordRequired,
		InvalidPassword,
		CorrectPasswordButInvalidAccessCode,
		InvalidAccessCode,
		Disconnected,
		Timeout,
		DNSLookupFailure,
		Error,

		IncompatibleHardware,
		ModeratorApprovalRequired,
		UsernameIsEmpty_UserMustSelectRole,

		Unknown,
		MaxCount,

		InvalidPresentationMode,
		UpdateStatus,
		AccessCodeRequired,
		Forbidden,
		HardwareTimeout,
		Busy,
		Unauthorized,
		NotFound,
		DeviceClosingConnection,
		InvalidParameter,
		BadRequest,
		ForceModerateapproval,
		InvalidCode,
		IPTableError,
		InvalidPort,
		UnknownError,
		Authenticated,
		ModeratorApprovalInProgress,
	};
}
