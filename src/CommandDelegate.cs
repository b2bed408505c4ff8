/// <summary>
/// Signature for a parameterless method that reports a true or false result.
/// </summary>
internal delegate bool CommandDelegate();
