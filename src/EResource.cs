/// <summary>
/// What the ResourceManager counts. GEMS comes first: loops and arrays run from GEMS to SIZE.
/// ITEM (caravan item loot) and XP are other names of GEMS and EXPERIENCE for the caravan's loot
/// loop, which runs from ITEM to XP.
/// </summary>
public enum EResource
{
	GEMS,
	GOLD,
	FOOD,
	STONES,
	MANA,
	POBLATION,
	BUILDER,
	EXPERIENCE,
	SIZE,

	ITEM = GEMS,
	XP = EXPERIENCE
}
