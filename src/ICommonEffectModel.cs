/// <summary>
/// Names of the effects an entity plays (see EffectModel).
/// </summary>
public interface ICommonEffectModel
{
	string getHitEffect();
	string getPickUpEffect();
	string getPlacingEffect();
}
