public enum UnityNetworkErrorTypes
{
	Ok,
	WrongHost,
	WrongConnection,
	WrongChannel,
	NoResources,
	BadMessage,
	Timeout,
	MessageToLong,
	WrongOperation,
	VersionMismatch,
	CRCMismatch,
	DNSFailure
}
