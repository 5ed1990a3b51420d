/// <summary>
/// Billing outcome with the same three members, in the same order, as UnibillState.
/// </summary>
public enum enSfBillerResult
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}
