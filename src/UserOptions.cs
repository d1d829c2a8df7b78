/// <summary>
/// Shared SingletonMono holding boolean switches named for displays about the selected bot,
/// path-smoothing modes, graph and node-index drawing, and score. Defaults are set here, and
/// bShowNodeIndices and bOnlyShowBotsInTargetsFOV start false.
/// </summary>
public class UserOptions : SingletonMono<UserOptions>
{
    public bool bShowPathOfSelectedBot = true;
    public bool bShowOpponentsSensedBySelectedBot = true;
    public bool bShowGoalsOfSelectedBot = true;
    public bool bShowGoalAppraisals = true;
    public bool bShowWeaponAppraisals = false;

    public bool bSmoothPathsQuick = true;
    public bool bSmoothPathsPrecise = false;

    public bool bShowGraph = false;
    public bool bShowNodeIndices;

    public bool bOnlyShowBotsInTargetsFOV;
    public bool bShowTargetOfSelectedBot = false;

    public bool bShowBotHealth = true;
    public bool bShowBotIDs = false;
    public bool bShowScore = false;
}
