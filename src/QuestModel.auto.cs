using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quest row; chapter quests carry Chapter and ChapterLvl, daily chapter quests also QualityTag.
/// </summary>
[System.Serializable]
public class QuestModel : BaseModel<QuestModel>
{
	public string	Name;
	public TID		TID;
 	public string   TitleTID;
    public string   TaskSummaryTID;    //carrega a string da TID que descreve a task da quest que será dada ao jogador. Ex.:"Mate 1 Golem."
	public string	Action;
	public int		ActionCount;
	public string	ActionData;
	public int		ActionDataFromLevel;
	public int		ActionDataToLevel;
 	public int		GemsReward;
 	public string   IconExportName;
 	public string   NodeImage;
 	public string   NodeImageExportNameBase;
 	public string   Chapter;
 	public int	    ChapterLvl;
 	public string 	Dependencies;
    // IsDaily representa a quest que não tem relação com as quests de capítulos
    public bool		IsDailyQuest;
 	public bool     UsesGenericNode;
 	public bool     TargetNodes;
 	public bool     FindTargetButton;
 	public bool     IsVolcanoBoss;
    public bool     IsDailyChapterQuest; // true for daily quests that are generated per chapter (part of a daily choosable chapter)
    public bool     IsEmpty;
    public string   QualityTag;
    
    public QuestModel()
    {
    }

    /// <summary>
    /// Builds a new list on every call, so callers can remove from it without touching the table.
    /// </summary>
    private static IList<QuestModel> getDailyChapterQuests()
    {
        IList<QuestModel> dailyChapterQuests = new List<QuestModel>();
        for (int i = 0; i < rowsDoc.Length; i++)
        {
            if (((QuestModel)rowsDoc[i]).IsDailyChapterQuest)
            {
                dailyChapterQuests.Add((QuestModel)rowsDoc[i]);
            }
        }
        return dailyChapterQuests;
    }

    /// <summary>
    /// O chapterName Deve ser o NAME do QuestChapterModel
    /// </summary>
    /// <param name="wantedTag">Array da ordem que deseja-se que as quests sejam retornadas..
    /// A quantidade de elementos deste array deve ser igual a quantidade de quests que se deseja que sejam retornadas
    /// respeitando o filtro wantedTag, chapterName e chapeterLevel.</param>
    /// <param name="notAllowed">Quest que não pode ser retornada.</param>
    public static QuestModel[] getRandChapterQuestModels(TID[] wantedTag, string chapterName, int chapterLvl, params QuestModel[] notAllowed)
    {
		IList<QuestModel> dailyChapterQuests = getDailyChapterQuests();
        return getRandChapterQuestModels(dailyChapterQuests, wantedTag, chapterName, chapterLvl, notAllowed);
    }

    /// <summary>
    /// Picks one quest per wanted tag, never giving two picks the same Action.
    /// </summary>
    private static QuestModel[] getRandChapterQuestModels(IList<QuestModel> dailyChapterQuests, TID[] wantedTag, string chapterName, int chapterLevel, params QuestModel[] notAllowed)
    {
        int countNotAllowed = notAllowed.Length;
        int i = 0;
        int howMany = wantedTag.Length;
        // Drops every quest sharing an Action with any not-allowed quest.
        while (countNotAllowed-- > 0)
        {
            i = dailyChapterQuests.Count;
            while (i-- > 0)
            {
                if (notAllowed[countNotAllowed].Action.Equals(dailyChapterQuests[i].Action))
                {
                    dailyChapterQuests.RemoveAt(i);
                }
            }
        }

        // Keeps only the given chapter name and level.
        i = dailyChapterQuests.Count;
        while (i-- > 0)
        {
            QuestModel qModel = dailyChapterQuests[i];
            if (!qModel.Chapter.Equals(chapterName) ||
                qModel.ChapterLvl != chapterLevel)
            {
                dailyChapterQuests.RemoveAt(i);
                continue;
            }
        }

        // removendo quests de tags nao procuradas
        i = dailyChapterQuests.Count;
        while (i-- > 0)
        {
            QuestModel qModel = dailyChapterQuests[i];
            string tagStr = qModel.QualityTag;
            bool found = false;
            for (int k = 0; k < wantedTag.Length; k++)
            {
                // Compares QualityTag with the enum name, so sheet text must match the TID name
                // exactly.
                if (tagStr.Equals(wantedTag[k].ToString()))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                dailyChapterQuests.RemoveAt(i);
            }
        }

        QuestModel[] result = new QuestModel[howMany];
        IList<QuestModel> qs = new List<QuestModel>(dailyChapterQuests.Count);
        int z;
        // for each tag we populating the results array
        for (int counterWanted = 0; counterWanted < howMany; )
        {
            i = dailyChapterQuests.Count;
            while (i-- > 0)
            {
                // verifying that this quest is not equals to the quest[i]    
                for (z = 0; z < counterWanted; z++)
                {
                    if (result[z].Action == dailyChapterQuests[i].Action)
                    {
                        break;
                    }
                }
                // z reaching counterWanted means no earlier pick shares this Action.
                if (z == counterWanted && dailyChapterQuests[i].QualityTag.Equals(wantedTag[counterWanted].ToString()))
                    qs.Add(dailyChapterQuests[i]);
            }
            if (qs.Count > 0)
            {
                result[counterWanted++] = qs[UnityEngine.Random.Range(0, qs.Count)];
                // Cleared so each slot draws only from its own candidates.
                qs.Clear();
            }
            else
            {
                // With no candidate left, the slot gets the IsEmpty row, and may still be filled
                // the same way if more slots remain.
                result[counterWanted++] = (QuestModel) findByProperty("IsEmpty", true);
                Debug.LogError("No dialy quests found, using default quest");
            }
        }

        return result;
    }

    /// <summary> Preenche os slots de quest(QuestHistory) entre 0 e 2..
    /// @returns true se consguiu cumprir o pedido para playerLvl e qHis.
    ///</summary>
    public static bool fillRandomGivenPlayerLevel(int playerLvl, QuestHistory qHis)
    {
        bool result = false;
        // Each daily quest at the player's level, or at its last level below it.
        IList<QuestModel> forLevel = new List<QuestModel>();
        foreach (QuestModel row in getAllExcelRowsFirstLevel())
        {
            if (row.IsDailyQuest)
            {
                IList<QuestModel> levels = getAllLevelsByTID(row.TID);
                forLevel.Add(levels[Mathf.Clamp(playerLvl, 1, levels.Count) - 1]);
            }
        }
        // A slot being done or done keeps its quest, and so does one that holds a quest of the level.
        QuestModel[] old = qHis.getQuestRound();
        QuestModel[] round = new QuestModel[3];
        for (int i = 0; i < round.Length && forLevel.Count > 0; i++)
        {
            if (i < old.Length && (i == qHis.getSelected() || qHis.isComplete(i) || forLevel.Contains(old[i])))
                round[i] = old[i];
            else
            {
                round[i] = forLevel[UnityEngine.Random.Range(0, forLevel.Count)];
                result = true;
            }
        }
        if (result)
            qHis.setQuestRound(round);
        return result;
    }

    /// <summary>
    /// Retorna uma lista ordenada com todas as quests que fazem parte do capitulo passado por parametro.
    /// obs: Quests diárias de capítulo não entram nesta lista.
    /// </summary>
    public static IList<QuestModel> getQuests(QuestChapterModel chModel)
    {
        IList<QuestModel> allQuests = new List<QuestModel>(5);
        QuestModel[] rows = getAllExcelRows();
        string chapterName = chModel.Name;
        // Level is the chapter level from the base model and must match ChapterLvl.
        int chapterLevel = chModel.Level;
        foreach (QuestModel row in rows)
        {
            // Keeps sheet order, leaving out daily chapter quests.
            if (!row.IsDailyChapterQuest && row.Chapter.Equals(chapterName) && row.ChapterLvl == chapterLevel)
                allQuests.Add(row);
        }
        return allQuests;
    }

    /// <summary>
    /// Retorna as recompensas que deverão ser dadas ao jogador.
    /// Quest diária de capítulo: <rewardTidOther, valor> e <TID_GEMS, valor>, com valores vindos do QuestChapterModel
    /// conforme a QualityTag da quest.
    /// Demais quests: apenas <TID_GEMS, GemsReward>.
    /// </summary>
    public Dictionary<TID, int> getRewards(TID rewardTidOther)
    {
        Dictionary<TID, int> res = new Dictionary<TID, int>(4);
        if (IsDailyChapterQuest)
        {
            QuestChapterModel chapterModel = QuestChapterModel.FindByName(Chapter, ChapterLvl);
            // Throws if QualityTag or rewardTidOther has no amount in the chapter.
            int countRewardOther = chapterModel.getRewardLoot(this.QualityTag, rewardTidOther);
            res.Add(rewardTidOther, countRewardOther);
            // If rewardTidOther is TID_GEMS, the key is already taken and Add throws.
            res.Add(TID.TID_GEMS, chapterModel.getRewardLoot(this.QualityTag, TID.TID_GEMS));
            return res;
        }
        res.Add(TID.TID_GEMS, GemsReward);
        return res;
    }
}
