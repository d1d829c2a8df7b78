/// <summary>
/// How a distance is compared with a range.
/// </summary>
public enum Comparation
{
	less,
	lessOrEqual,
	equal,
	greaterOrEqual,
	greater
}
