/// <summary>
/// What a floating element shows; each kind has its own prefab pool.
/// </summary>
public enum FloatingElementType
{
	TEXT,
	CRITICAL_TEXT,
	IMAGE
}
