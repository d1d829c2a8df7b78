/*
 * When completed, builds a JSON payload holding the main player's ID, map cell and level, plus a
 * time 120 seconds ahead. It emits this payload as a NodeUpdate command.
 */
using GarnoVik;
using SimpleJSON;

namespace GarnoVik.Loading {
public class UpdateNodeProps : Task {

	public UpdateNodeProps(params Task[] taskDependences) : base (TaskState.UpdateNodeProps, taskDependences) {
	}

	public override void execute() {
		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		Point mapCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

		JSONNode jsonNode = new JSONClass();
		jsonNode["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

		// Coordinates and the other numbers are sent as strings, nested under the "m" and "n"
		// keys.
		jsonNode["m"]["x"] = mapCell.x.ToString();
		jsonNode["m"]["y"] = mapCell.y.ToString();

		// Server time now plus 120 s. For example, now = 1000 gives "1120".
		int offerEndCT = (int)SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 120;
		jsonNode["n"]["o"] = offerEndCT.ToString();
		jsonNode["n"]["l"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
		Warlanders.Networking.Client.emitCmd(Warlanders.Networking.CMD.NodeUpdate, jsonNode.ToString());

		state = State.Completed;
	}
}
}
