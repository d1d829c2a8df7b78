/// <summary>
/// Parameterless callback type with no result, named Battle.
/// </summary>
public delegate void Battle();
