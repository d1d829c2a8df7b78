/// <summary>
/// Goal states: inactive after init, active when running, then completed or failed.
/// </summary>
public enum GoalResults
{
	inactive,
	active,
	completed,
	failed
}
