/// <summary>
/// Kinds of goals; GoalWait passes goal_wait to its base constructor.
/// </summary>
public enum GoalType
{
	goal_think,
	goal_attack_target,
	goal_move_close_to_target,
	goal_follow_path_checking_to_attack,
	goal_traverse_edge,
	goal_wait
}
