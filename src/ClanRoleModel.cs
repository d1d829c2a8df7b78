using System;

/// <summary>
/// A rank in a clan. RoleID orders the ranks: 0 is the leader, a higher id a lower rank. MaxLimit
/// is how many members may hold it; the Can* columns are what a holder may do to members of lower
/// rank.
/// </summary>
[Serializable]
public class ClanRoleModel : BaseModel<ClanRoleModel>
{
	public string Name;
	public int RoleID;
	public string ClanRoleName;
	public int MaxLimit;
	public bool CanPromote;
	public bool CanDemote;
	public bool CanKickOut;

	public static ClanRoleModel getRoleByID(int roleID)
	{
		return findByProperty("RoleID", roleID);
	}

	/// <summary>
	/// Up to one rank below the player's own.
	/// </summary>
	public static bool canPromote(ClanRoleModel player, ClanRoleModel member)
	{
		return member != null && player.CanPromote && member.RoleID - 1 > player.RoleID;
	}

	/// <summary>
	/// A lower-ranked member who is not already at the lowest rank.
	/// </summary>
	public static bool canDemote(ClanRoleModel player, ClanRoleModel member)
	{
		return member != null && player.CanDemote && member.RoleID > player.RoleID && getRoleByID(member.RoleID + 1) != null;
	}

	public static bool canKickOut(ClanRoleModel player, ClanRoleModel member)
	{
		return member != null && player.CanKickOut && member.RoleID > player.RoleID;
	}
}
