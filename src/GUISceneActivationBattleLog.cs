/*
 * Adds a second rule to the scene-based activation: the object stays hidden when the main player
 * has no saved replays.
 */
using System.Collections.Generic;
using GarnoVik.Replay;

public class GUISceneActivationBattleLog : GUISceneActivation
{
    protected override void Awake()
    {
		base.Awake();
    }

	public override void sceneLoaded()
	{
		base.sceneLoaded();

		if (this.gameObject.activeSelf)
		{
			bool haveReplays = ((ICollection<ReplayLog>)Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplays()).Count > 0;
	
			if (!haveReplays)
			{
				this.gameObject.SetActive(haveReplays);
			}
		}
	}
}
