/// <summary>
/// Outcome of a storage read. The platforms spell the same outcome differently, so those names
/// share one value.
/// </summary>
public enum LoadDataResult
{
	Ok = 0,
	Success = Ok,
	NotFound = 1,
	NoSavedData = NotFound,
	Failed = 2,
	Fail = Failed,
	Error = Failed,
	InvalidData = 3,
	Obsolete = 4
}
