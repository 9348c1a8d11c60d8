/// <summary>
/// Immutable record of one script run: whether it failed, the error text, and whether the changed
/// effect had been bypassed.
/// </summary>
public class ScriptResult
{
	private readonly bool _error;
	private readonly string _errorMessage;
	private readonly bool _result;

	public ScriptResult(bool error, string errorMessage, bool result)
	{
		_error = error;
		_errorMessage = errorMessage;
		_result = result;
	}

	public bool Error
	{
		get { return _error; }
	}

	public string ErrorMessage
	{
		get { return _errorMessage; }
	}

	public bool Result
	{
		get { return _result; }
	}
}
