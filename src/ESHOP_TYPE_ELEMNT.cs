/// <summary>
/// Kind of shop element (each has its own GUI element prefab).
/// </summary>
public enum ESHOP_TYPE_ELEMNT
{
	BUILDING,
	RESOURCE,
	SHIELD,
	BILLING
}
