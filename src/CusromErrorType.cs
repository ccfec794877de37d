public enum CusromErrorType
{
	AnotherProjectVersion,
	AuthorizationFail
}
