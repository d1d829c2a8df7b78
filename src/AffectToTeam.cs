/// <summary>
/// Which side a game trigger hits: the team the trigger owner fights, not the owner's own team.
/// </summary>
public enum AffectToTeam
{
	Attacker,
	Defender,
	ALL_BUILDINGS
}
