using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quest chapter row: Prob E/R/N weight quality tags, Prob G/F/S weight reward resource, and the
/// *Rew columns give amounts per tag and resource.
/// </summary>
[System.Serializable]
public class QuestChapterModel : BaseModel<QuestChapterModel>
{
	public string	Name;
	public TID		TID;
	public string	TitleTID;
	public string	Areas;
	public int		ProbE;
	public int		ProbR;
	public int		ProbN;
	public bool		AtLeastOneNormal;
	public int		ProbG;
	public int		ProbF;
	public int		ProbS;
	public int		GemsERew;
	public int		GemsRRew;
	public int		GemsNRew;
	public int		GoldERew;
	public int		GoldRRew;
	public int		GoldNRew;
	public int		FoodERew;
	public int		FoodRRew;
	public int		FoodNRew;
	public int		StoneERew;
	public int		StoneRRew;
	public int		StoneNRew;

    public QuestChapterModel()
    {
    }

    /// <summary>
    /// Returns if this chapter has any chance of generating daily quests.
    /// </summary>
    /// <returns><c>true</c>, if daily quests have a chance above 0, <c>false</c> otherwise.</returns>
    public bool hasDailyQuests()
    {
        // Percentages; a chapter with all three at zero yields no daily quests.
        return ((ProbE + ProbR + ProbN) > 0);
    }

    /// <summary>
    /// Algoritmo do jogo.
    /// </summary>
    /// <returns>Qualidade do quest em formato TID</returns>
    /// <param name="others">qualidades das outras quests ja sorteadas</param>
    public TID getRndQuestTagTID(params TID[] others)
    {
        // aqui temos que garantir que se as regras definem, pelo menos, uma quest normal seja retornada
        if (AtLeastOneNormal && others.Length == 2)
        {
            // True once a normal quest is already among the others.
            bool idDontNeedExtraTag = false;
            for (int i = 0; i < others.Length; ++i)
            {
                if (others[i] == TID.TID_TAG_NORMAL)
                {
                    idDontNeedExtraTag = true;
                    break;
                }
            }
            // Forces a normal only on the third roll, when the first two had none; any other count
            // of others skips the rule.
            if (!idDontNeedExtraTag)
                return TID.TID_TAG_NORMAL;
        }
        List<ProportionValue<TID>> options = new List<ProportionValue<TID>>(3);
        // Percent to fraction, e.g. ProbN 60 gives 0.6; weights are meant to sum to 100.
        options.Add(ProportionValue.Create<TID>(((float)ProbN) / 100, TID.TID_TAG_NORMAL));
        options.Add(ProportionValue.Create<TID>(((float)ProbR) / 100, TID.TID_TAG_RARE));
        options.Add(ProportionValue.Create<TID>(((float)ProbE) / 100, TID.TID_TAG_EPIC));
        return ProportionValue.ChooseByRandom(options);
    }

    /// <summary>
    /// Sorteia o recurso de recompensa da quest diaria.
    /// </summary>
    /// <returns>Recompensa da quest</returns>
	public TID getRndRewardTID()
	{
        // Same percent-to-fraction weighting, used for the reward resource.
        List<ProportionValue<TID>> options = new List<ProportionValue<TID>>(3);
		options.Add(ProportionValue.Create<TID>(((float)ProbG)/100, TID.TID_GOLD));
		options.Add(ProportionValue.Create<TID>(((float)ProbF)/100, TID.TID_FOOD));
		options.Add(ProportionValue.Create<TID>(((float)ProbS)/100, TID.TID_STONES));

		return ProportionValue.ChooseByRandom(options);
	}

	public int getRewardLoot(string tagStr, TID resource)
	{
		// Unparseable tag strings fall back to the normal tag.
		TID tag = ParseUtils.parseEnum(tagStr, TID.TID_TAG_NORMAL);

		switch (tag)
		{
			case TID.TID_TAG_NORMAL:
				switch (resource)
				{
                    case TID.TID_GEMS: return GemsNRew;
                    case TID.TID_GOLD: return GoldNRew;
                    case TID.TID_FOOD: return FoodNRew;
                    case TID.TID_STONES: return StoneNRew;
				}
				break;
			case TID.TID_TAG_RARE:
				switch (resource)
				{
                    case TID.TID_GEMS: return GemsRRew;
					case TID.TID_GOLD: return GoldRRew;
					case TID.TID_FOOD: return FoodRRew;
					case TID.TID_STONES: return StoneRRew;
				}
				break;
			case TID.TID_TAG_EPIC:
				switch (resource)
				{
                    case TID.TID_GEMS: return GemsERew;
					case TID.TID_GOLD: return GoldERew;
					case TID.TID_FOOD: return FoodERew;
					case TID.TID_STONES: return StoneERew;
				}
				break;
		}

		// Reached for a resource that is not gems, gold, food or stones.
		throw new ArgumentException("getRewardLoot:: Wrong arguments provided  TAG: " + tag + " resource " + resource);
	}
}
