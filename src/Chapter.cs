/*
 * Builds a chapter's quests as a dependency graph, gives each node a level by walking outward from
 * the roots, and tracks which quest is selected and which one the player is doing. When the
 * chapter model has daily quests, a DailyQuests set sits beside the graph. The same integer index
 * fields then address either `dailyQuests.arr` or the graph, and the flags dailyQuestSelected and
 * doingDailyQuest say which one. Completion is kept as a list of graph indices, and loadGraphPath
 * replays that list into node states. Both constructors build the graph and load the path before
 * choosing a selection, because choosing reads those node states.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//Chapter or level
public class Chapter {

	//Constant
	public const byte MAX_LEVELS = 4;
	/// <summary>
	/// Only sets the starting capacity of the per-level lists; a level may hold more nodes than
	/// this.
	/// </summary>
	public const byte MAX_NODES_PER_LEVEL = 3;
	public const byte MAX_DAILY_QUESTS = 3;

	//Data
	private QuestChapterModel chapterModel;
	/// <summary>
	/// Node positions in getNodes() and node indices are used interchangeably throughout, for
	/// example in getNextSelection and loadGraphPath.
	/// </summary>
	private SparseGraph<QuestGraphNode, GraphEdge> chapterGraph;
	/// <summary>
	/// Filled in createGraph to turn dependency names into node indices; a duplicate quest Name
	/// makes Dictionary.Add throw.
	/// </summary>
	private IDictionary<string, int> questNameToIndx;
	/// <summary>
	/// Graph indices of completed quests, in the order they were claimed; the caller's list is kept
	/// by reference and appended to.
	/// </summary>
	private IList<int> hisCompletePath;
	/// <summary>
	/// -1 means nothing is selected; otherwise it indexes `dailyQuests.arr` when dailyQuestSelected
	/// is set, else the graph.
	/// </summary>
	private int nodeSelIndx;
	/// <summary>
	/// -1 means no accepted quest; which collection it indexes is decided by doingDailyQuest in
	/// cancelCurQuest and by dailyQuestSelected everywhere else.
	/// </summary>
	private int doingQuestIndx;
	/// <summary>
	/// Count of non-empty levels found by createGraph, starting from 0; canAdvanceChapter reads
	/// level maxLevels-1 as the last level.
	/// </summary>
	private int maxLevels;

	//DailyQuest
	private DailyQuests dailyQuests;
	private bool dailyQuestSelected;
	private bool doingDailyQuest;
	private ChapterPerArea chapterPerArea;
	/// <summary>
	/// Raised by dailyQuestHasUpdated and stays true until resetDailyQuestsUpdated clears it.
	/// </summary>
	private bool dailyQuestsUpdated;

	//New Chapter
	public Chapter(QuestChapterModel chapterModel, ChapterPerArea chapterPerArea) {
		this.chapterModel = chapterModel;
		this.chapterPerArea = chapterPerArea;
		questNameToIndx = new Dictionary<string, int>();


		// Both indices start at -1 so the first selectNodeIndx has nothing to deselect.
		nodeSelIndx = -1;
		doingQuestIndx = -1;
		createGraph();
		// An empty path marks root or level-0 nodes Available before the daily quests exist.
		loadGraphPath(new List<int>());	//this is in case daily quest didnt exist if they do exist this resets was is done AKA a mess
		//create quest and see if there is any update
		if (chapterModel.hasDailyQuests()) {
			createDailyQuests();	
		}
		bool dailyQuestSel;
		// With daily quests this reads dailyQuests, so it must run after createDailyQuests.
		int indx = getNextSelection(out dailyQuestSel);	//the one I did above to reset was a mess we ll do it again
		selectNodeIndx(indx, dailyQuestSel);
	}

	//Load from page
	public Chapter(QuestChapterModel chapterModel, ChapterPerArea chapterPerArea, IList<int> questCompleteIndx, int indxDoing, int curCount, DailyQuests dailyQuests, bool isDaily) {
		this.chapterModel = chapterModel;
		questNameToIndx = new Dictionary<string, int>();
		nodeSelIndx = -1;
		// The saved in-progress index is set before selection so that it is the one reselected
		// below.
		doingQuestIndx = indxDoing;
		dailyQuestSelected = isDaily;
		doingDailyQuest = isDaily;
		this.dailyQuests = dailyQuests;
		this.chapterPerArea = chapterPerArea;

		//build
		createGraph();
		// The saved completion indices are replayed into node states before anything reads
		// availability.
		loadGraphPath(questCompleteIndx);

		bool selected = false;
		if (chapterModel.hasDailyQuests()) {
			if (dailyQuests == null) {
				createDailyQuests();
			} else {
				dailyQuests.setChapter(this);
				// An existing daily set is rebound to this chapter and refreshed; if the refresh
				// reports true, dailyQuestHasUpdated handles reselection and the block below is
				// skipped.
				selected = dailyQuests.updateDailyQuests();
				dailyQuests.scheduleNextAvailable();
				if (selected) {
					dailyQuestHasUpdated();
				}
			}
		}
			
		if(!selected) { 
			//if last quest is still doing one 
			bool dailyQuestSel = dailyQuestSelected;
			// A quest in progress keeps its selection together with the saved isDaily flag;
			// otherwise the next available node is chosen.
			int indx = doingQuestIndx == -1 ? getNextSelection(out dailyQuestSel) : doingQuestIndx;
			selectNodeIndx(indx, dailyQuestSel);	//in case if quest was cancel
		}
		
		//check doing quest
		if (nodeSelIndx == -1) {
			// selectNodeIndx returns without selecting when the target is already done, which
			// leaves the index at -1 and ends construction here.
			throw new Exception("We should have a selection indx by default");
		}

		if (doingQuestIndx != -1) {
			// loadGraphPath resets every incomplete node to Available or NotAvaliable, so the
			// Doing state and the saved progress count are restored afterwards.
			QuestGraphNode qgnDoing = getQuestGraphNodeDoing();
			qgnDoing.setState(QuestGraphNode.State.Doing);
			qgnDoing.getQuest().setInitialValue(curCount);
		}
	}

	//Interface
	public delegate void ChapterStatusChanged(Chapter chapter);
	public event ChapterStatusChanged OnChapterStatusChanged;
	public delegate void QuestSelectedChanged();
	public event QuestSelectedChanged OnQuestSelectedChanged;

	//Daily Quests
	public void dailyQuestHasUpdated() {
		//see if any should be selected
		bool selected = true;
		// Reselects only when nothing is selected or the current selection is no longer available;
		// an available selection is kept.
		if (nodeSelIndx != -1) {
			bool isSelectedAvailable = dailyQuestSelected ? dailyQuests.arr[nodeSelIndx].node.isAvailable() : chapterGraph.getNode(nodeSelIndx).isAvailable();
			selected = !isSelectedAvailable;
		}
		if (selected) {
			bool dailyQuestSel = dailyQuestSelected;
			// An accepted quest keeps its place; otherwise the next selection is taken.
			int indx = doingQuestIndx == -1 ? getNextSelection(out dailyQuestSel) : doingQuestIndx;
			selectNodeIndx(indx, dailyQuestSel);
		}

		if (OnChapterStatusChanged != null) {
			OnChapterStatusChanged(this);
		}
		dailyQuestsUpdated = true;
	}

	private bool createDailyQuests() {
		dailyQuests = new DailyQuests(0, MAX_DAILY_QUESTS);
		dailyQuests.setChapter(this);
		// Returns the result of DailyQuests.createDailyQuests; the constructor ignores it.
		return dailyQuests.createDailyQuests();
	}

	//Graph
	public void loadGraphPath(IList<int> pathHistoyComplete) {
		// Complete nodes are skipped, so their state never changes here. Without daily quests,
		// level-0 nodes are always Available and any other node becomes Available once one of its
		// predecessors is complete. With daily quests, node 0 is always Available and every other
		// node, level 0 included, needs a complete predecessor. Example: A->B with only A
		// completed, no daily quests, gives B Available.
		hisCompletePath = pathHistoyComplete;

		//Go over complete nodes
		for (int i = 0; i < pathHistoyComplete.Count; i++) {
			int pathIndx = pathHistoyComplete[i];
			QuestGraphNode qgNode = chapterGraph.getNode(pathIndx);
			qgNode.setState(QuestGraphNode.State.Complete);
		}

		//Go over the rest and pass a new state if nessesary
		IList<QuestGraphNode> nodes = chapterGraph.getNodes();
		bool hasDailyQuests = chapterModel.hasDailyQuests();
		for (int i = 0; i < nodes.Count; i++) {
			if (nodes[i].isComplete()) {
				continue;
			}
			bool available = hasDailyQuests && i == 0;
			bool isLevel0 = nodes[i].getLevel() == 0;
			if (!available) {
				if (!isLevel0 || hasDailyQuests) {
					IList<QuestGraphNode> inNodes = chapterGraph.getNodesTo(nodes[i].getIndex());
					for(int j = 0; j < inNodes.Count; j++) {
						if (inNodes[j].isComplete()) {
							available = true;
							break;
						}
					}
				}
			}

			// Repeats the node-0 and level-0 rules so that they apply even when the predecessor
			// loop was skipped.
			bool isAvailable = available || (!hasDailyQuests && isLevel0 || (hasDailyQuests && i == 0));
			nodes[i].setState(isAvailable ? QuestGraphNode.State.Available: QuestGraphNode.State.NotAvaliable);
		}

	}

	/// <summary>
	/// With daily quests the choice comes from DailyQuests. Otherwise it is the available node with
	/// the highest level, and the first such node wins a tie because the comparison is strict.
	/// Example: available nodes 0, 2 and 3 at levels 0, 1 and 1 give 2. When nothing is found, it
	/// falls back to the last graph node and clears the daily flag.
	/// </summary>
	private int getNextSelection(out bool isFromDailyQuest) {
		int indx = -1;
		int curLevel = -1;
		isFromDailyQuest = false;
		if (chapterModel.hasDailyQuests()) {
			isFromDailyQuest = true;
			indx = dailyQuests.getNextAvaliableIndx();
		} else {
			isFromDailyQuest = false;
			IList<QuestGraphNode> nodes = chapterGraph.getNodes();
			for (int i = 0; i < nodes.Count; i++) {
				if (nodes[i].isAvailable()) {
					int level = nodes[i].getLevel();
					if (level > curLevel) {
						indx = i;
						curLevel = level;
					}
				}
			}
		}

		if (indx == -1) {
			isFromDailyQuest = false;
			IList<QuestGraphNode> nodes = chapterGraph.getNodes();
			indx = nodes.Count - 1;
		}
		return indx;
	}

	//QuestActions
	public void acceptQuest() {
		// Takes whatever is selected; the caller is expected to have a valid selection.
		doingQuestIndx = nodeSelIndx;
		QuestGraphNode qg = dailyQuestSelected ? dailyQuests.arr[doingQuestIndx].node : chapterGraph.getNode(doingQuestIndx);
		qg.setState(QuestGraphNode.State.Doing);
		doingDailyQuest = dailyQuestSelected;
	}

	public void cancelCurQuest() {
		// Returns the quest node to Available but leaves doingQuestIndx unchanged.
		QuestGraphNode qg = doingDailyQuest ? dailyQuests.arr[doingQuestIndx].node : chapterGraph.getNode(doingQuestIndx);
		qg.setState(QuestGraphNode.State.Available);
		doingDailyQuest = false;
	}

	public void checkForCurQuestState() {
		if (isDoingAQuest()) {
			// Chooses the collection by the selection flag. A claimed daily quest is handed to
			// DailyQuests, while a claimed graph quest is added to the path, unlocks its
			// successors and moves the selection on.
			if (dailyQuestSelected) {
				QuestGraphNode qg = dailyQuests.arr[doingQuestIndx].node;
				if (qg.getQuest().isRewardClaimed()) {
					doingDailyQuest = false;
					dailyQuests.setDQClaimed(doingQuestIndx);
				}
			} else {
				QuestGraphNode qg = chapterGraph.getNode(doingQuestIndx);
				if (qg.getQuest().isRewardClaimed()) {
					hisCompletePath.Add(doingQuestIndx);
					doingQuestIndx = -1;
					loadGraphPath(hisCompletePath);
					// doingQuestIndx was just set to -1, so the next available quest is selected.
					bool dailyQuestSel;
					int indx = getNextSelection(out dailyQuestSel);
					selectNodeIndx(indx, dailyQuestSel);
				}
			}
		}
	}

	//Selection
	public void resetSelection() {
		if (nodeSelIndx != -1) {
			// The flag must still describe the old selection when it is cleared, so the flag is
			// left alone here.
			if (dailyQuestSelected) {
				dailyQuests.arr[nodeSelIndx].node.setSelected(false);
			} else {
				chapterGraph.getNode(nodeSelIndx).setSelected(false);
			}
			nodeSelIndx = -1;
			doingDailyQuest = false;
		}

	}

	//Getters
	public QuestChapterModel getChModel() {
		return chapterModel;
	}

	/// <summary>
	/// Requires a current selection; nodeSelIndx must not be -1.
	/// </summary>
	public bool isQuestSelectedNotAvaliable() {
		if (dailyQuestSelected) {
			return dailyQuests.arr[nodeSelIndx].node.isNotAvaliable();
		} else {
			return chapterGraph.getNode(nodeSelIndx).isNotAvaliable();
		}
	}

	private void createGraph() {
		chapterGraph = new SparseGraph<QuestGraphNode, GraphEdge>(true);
		
		//Stage 1 - Create the graph
		IList<QuestModel> questModels = QuestModel.getQuests(chapterModel);
		// Edges run from each dependency to the quest that needs it.
		questNameToIndx.Clear();
		for (int i = 0; i < questModels.Count; i++) {
			//Create a new quest
			Quest q = new Quest(questModels[i], 0);
			int indx = chapterGraph.getNextFreeNodeIndex();
			QuestGraphNode qgNode = new QuestGraphNode(q, indx);
			chapterGraph.addNode(qgNode);
			questNameToIndx.Add(q.getQuestModel().Name, indx);
		}
		
		for (int i = 0; i < questModels.Count; i++) {
			QuestModel questModel = questModels[i];
			if (string.IsNullOrEmpty(questModel.Dependencies)) {
				continue;
			}
			// Dependencies hold comma-separated quest names matched exactly, with no trimming; an
			// unknown name makes the dictionary lookup throw.
			string[] questDependencies = questModel.Dependencies.Split(new char[]{','});
			int indxQuest = questNameToIndx[questModel.Name];	//The current node 
			for (int j = 0; j < questDependencies.Length; j++) {
				string questDepend = questDependencies[j];
				int questDependIndx = questNameToIndx[questDepend];		//who the is parent and has an edge towards indxQuest
				GraphEdge ge = new GraphEdge(questDependIndx, indxQuest);
				chapterGraph.addEdge(ge);
			}
		}



		//Stage 2 - Create Levels
		IList<QuestGraphNode> nodes = chapterGraph.getNodes();
		// Roots are the nodes with no incoming edges, and each later level holds the distinct
		// successors of the level before it. A node reached at two depths keeps the deeper level
		// because levels are set in order. Example: A->B, A->C and B->C put C first at 1, then at
		// 2. Nodes beyond the fourth level get no level from here.
		IList<QuestGraphNode> rootLevel = getConnectedNodes(chapterGraph, nodes, true);
		IList<QuestGraphNode> level1 = getConnectedNodes(chapterGraph, rootLevel, false);
		IList<QuestGraphNode> level2 = getConnectedNodes(chapterGraph, level1, false);
		IList<QuestGraphNode> level3 = getConnectedNodes(chapterGraph, level2, false);
		bool hasDailyQuests = chapterModel.hasDailyQuests();
		// With daily quests only the root level counts, and every level is set to 0 below.
		if (hasDailyQuests) {
			maxLevels = rootLevel.Count > 0 ? maxLevels + 1 : maxLevels;
		} else {
			maxLevels = rootLevel.Count > 0 ? maxLevels + 1 : maxLevels;
			maxLevels = level1.Count > 0 ? maxLevels + 1 : maxLevels;
			maxLevels = level2.Count > 0 ? maxLevels + 1 : maxLevels;
			maxLevels = level3.Count > 0 ? maxLevels + 1 : maxLevels;
		}
		setLevelOnNodes(rootLevel, hasDailyQuests ? 0 : 0);
		setLevelOnNodes(level1, hasDailyQuests ? 0 : 1);
		setLevelOnNodes(level2, hasDailyQuests ? 0 : 2);
		setLevelOnNodes(level3, hasDailyQuests ? 0 : 3);
	}

	public IList<QuestGraphNode> getNodesAtLevel(int level) {
		IList<QuestGraphNode> nodes = chapterGraph.getNodes();
		IList<QuestGraphNode> ret = new List<QuestGraphNode>(MAX_NODES_PER_LEVEL);
		for (int i = 0; i < nodes.Count; i++) {
			if (nodes[i].getLevel() == level) {
				ret.Add(nodes[i]);
			}
		}
		return ret;
	}

	private IList<QuestGraphNode> getConnectedNodes(SparseGraph<QuestGraphNode, GraphEdge> chapterGraph, IList<QuestGraphNode> nodes, bool findRoots) {
		IList<QuestGraphNode> newLevel = new List<QuestGraphNode>(MAX_NODES_PER_LEVEL);
		for (int i = 0; i < nodes.Count; i++) {
			QuestGraphNode node = nodes[i];
			if (findRoots) {
				//find root
				bool root = chapterGraph.numEdgesTo(node.getIndex()) == 0;
				if (root) {
					newLevel.Add(node);
				}
			} else {
				//find leaves
				IList<QuestGraphNode> neighbours = chapterGraph.getNeighbours(node.getIndex());
				for (int j = 0; j < neighbours.Count; j++) {
					if (!newLevel.Contains(neighbours[j])) {
						newLevel.Add(neighbours[j]);
					}
				}
			}
		}
		return newLevel;
	}

	private void setLevelOnNodes(IList<QuestGraphNode> levelNodes, int level) {
		for (int i = 0; i < levelNodes.Count; i++) {
			levelNodes[i].setLevel(level);
		}
	}

	/// <summary>
	/// True when every graph node is complete, including when the graph has no nodes.
	/// </summary>
	public bool isCompleted() {
		IList<QuestGraphNode> nodes = chapterGraph.getNodes();
		for (int i = 0; i < nodes.Count; i++) {
			if (!nodes[i].isComplete()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An empty last level returns true. With daily quests maxLevels is at most 1, so this checks
	/// every node placed at level 0.
	/// </summary>
	public bool canAdvanceChapter() {	//If all in the last level are complete
		bool isCompleted = true;
		IList<QuestGraphNode> lastNodes = getNodesAtLevel(maxLevels-1);
		for (int i = 0; i < lastNodes.Count; i++) {
			if (!lastNodes[i].isComplete()) {
				isCompleted = false;
				break;
			}
		}
		return isCompleted;
	}

	//Gets
	public SparseGraph<QuestGraphNode, GraphEdge> getGraph() {
		return chapterGraph;
	}

	public IList<int> getPath() {
		return hisCompletePath;
	}

	public int getIndxDoing() {
		return doingQuestIndx;
	}

	public bool isDoingAQuest() {	//Only returns if the quest is being accepted not complete.
		return doingQuestIndx != -1;
	}

	/// <summary>
	/// For a graph quest this adds the quest to the path and refreshes states, but it neither
	/// clears doingQuestIndx nor moves the selection.
	/// </summary>
	public void setQuestClaimed() {
		if (dailyQuestSelected) {
			dailyQuests.setDQClaimed(doingQuestIndx);
			doingDailyQuest = false;
		} else {
			hisCompletePath.Add(doingQuestIndx);
			loadGraphPath(hisCompletePath);
		}
	}

	/// <summary>
	/// Selects first and clears the accepted index afterwards.
	/// </summary>
	public void selectAnotherNode() {	//In case player doesnt wants to accept quest
		bool dailyQuestSel;
		int indx = getNextSelection(out dailyQuestSel);
		selectNodeIndx(indx, dailyQuestSel);
		doingQuestIndx = -1;
	}

	public Quest getQuestDoing() {
		if (dailyQuestSelected) {
			return dailyQuests.arr[doingQuestIndx].node.getQuest();
		}
		return chapterGraph.getNode(doingQuestIndx).getQuest();
	}
	
	private QuestGraphNode getQuestGraphNodeDoing() {
		if (dailyQuestSelected) {
			return dailyQuests.arr[doingQuestIndx].node;
		}
		return chapterGraph.getNode(doingQuestIndx);
	}

	public QuestGraphNode getQuestNodeSelected() {
		return dailyQuestSelected ? dailyQuests.arr[nodeSelIndx].node : chapterGraph.getNode(nodeSelIndx);
	}

	public void setIndxDoing(int indxDoing) {
		doingQuestIndx = indxDoing;
	}

	public void selectNodeIndx(int newNodeSel, bool newSelIsDailyQ) {
		if (newNodeSel != -1) {
			// A -1 target skips this check. A done target leaves the current selection and flags
			// unchanged and raises no event.
			bool curSelIsDoneQuest = newSelIsDailyQ ? dailyQuests.arr[newNodeSel].node.isDone() : chapterGraph.getNode(newNodeSel).isDone();
			if (curSelIsDoneQuest) { //If the quest is complete but not is processed when quests daily update comes. 
				return;	//Dont process since daily quest done quests should be replaced by others
			}
		}

		// The old node must be deselected while dailyQuestSelected still describes it, before the
		// flag is overwritten.
		if (nodeSelIndx != -1) {
			if (dailyQuestSelected) {
				dailyQuests.arr[nodeSelIndx].node.setSelected(false);
			} else {
				chapterGraph.getNode(nodeSelIndx).setSelected(false);
			}
		}

		nodeSelIndx = newNodeSel;
		dailyQuestSelected = newSelIsDailyQ;
		if (newSelIsDailyQ) {
			dailyQuests.arr[nodeSelIndx].node.setSelected(true);
		} else {
			chapterGraph.getNode(nodeSelIndx).setSelected(true);
		}

		if(OnQuestSelectedChanged != null) {
			OnQuestSelectedChanged();
		}
	}

	public Quest getQuestSel() {
		return dailyQuestSelected ? dailyQuests.arr[nodeSelIndx].node.getQuest() : chapterGraph.getNode(nodeSelIndx).getQuest();
	}

	public void printGraph() { //Debug
		StringBuilder sb = new StringBuilder();

		// Writes each node's model, then each node's outgoing edges, both from the last index down
		// to 0.
		int j = chapterGraph.getNumNodes();
		while(j-- > 0) {
			QuestGraphNode qgn = chapterGraph.getNode(j);
			QuestModel db = qgn.getQuest().getQuestModel();
			sb.Append(db).Append("|");
		}

		//-------
		sb.AppendLine().Append("Connections").AppendLine();
		//-------
		j = chapterGraph.getNumNodes();
		while(j-- > 0) {
			//Get the node
			QuestGraphNode qgn = chapterGraph.getNode(j);
			IList<QuestGraphNode> neigh = chapterGraph.getNeighbours(j);
			for (int i = 0; i < neigh.Count; i++) {
				sb.Append(qgn.getQuest().getQuestModel().Name).Append("->").Append(neigh[i].getQuest().getQuestModel().Name);
			}
			sb.AppendLine();
		}
		Debug.Log(sb.ToString());
	}

	public bool isLastChapter() {
		return chapterModel.getNextLevel(chapterModel.TID) == null;
	}

	public Chapter next() {
		QuestChapterModel qcmNext = chapterModel.getNextLevel(chapterModel.TID);
		Chapter ch = null;
		if (qcmNext != null) {
			// The next chapter is built fresh, with an empty path and new daily quests when its
			// model has them.
			ch = new Chapter(qcmNext, chapterPerArea);
		}
		return ch;
	}

	public int getMaxLevels() { //Debug
		return maxLevels;
	}

	public bool isDailyQuest() {
		return doingDailyQuest;
	}

	public DailyQuests getDailyQuests() {
		return dailyQuests;
	}

	public int getIndxSelected(out bool isDailyQSel) {
		isDailyQSel = dailyQuestSelected;
		return nodeSelIndx;
	}

	public void dispose() {
		// Event handlers are dropped last, after the nodes and daily quests are disposed.
		if (chapterModel.hasDailyQuests()) {
			dailyQuests.dispose();
		}
		IList<QuestGraphNode> dis = getGraph().getNodes();
		for (int i = 0; i < dis.Count; i++) {
			dis[i].dispose();
		}
		OnChapterStatusChanged = null;
		OnQuestSelectedChanged = null;
	}

	public bool hasDailyQuestsUpdated() {
		return dailyQuestsUpdated;
	}

	public void resetDailyQuestsUpdated() {
		dailyQuestsUpdated = false;
	}
}
