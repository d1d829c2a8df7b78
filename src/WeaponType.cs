/// <summary>
/// Weapon kind codes, the numbers the weapons pass as their type (ProjectileModel.WeaponTID for
/// projectile weapons).
/// </summary>
public enum WeaponType
{
	Sword = 340000,
	Suicide = 340001,
	Projectile_Normal = 340002,
	Projectile_Shotgun = 340003,
	Projectile_Machinegun = 340004,
	Projectile_Poison = 340005,
	Effect = 340007,
	ChainLighting = 340008,
	Beam = 340009
}
