/// <summary>
/// The rule that turns the battle's progress into stars.
/// </summary>
public interface IStarsBehaviour
{
	int calculateStars();
}
