/// <summary>
/// Side a unit fights on; Attacker is an alias of attack.
/// </summary>
public enum TeamAction
{
	attack,
	defender,
	Attacker = attack
}
