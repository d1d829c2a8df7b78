/*
 * Holds, per player level, the XP needed to finish that level and the level's item capacities.
 * Rows are looked up by Name, which holds the level number as text.
 */
using System;

[System.Serializable]
public class PowerLevelExperienceModel : BaseModel<PowerLevelExperienceModel>
{
	public string	Name;
	public int		MaxExp;
	public int		AttackItemCapacity;
	public int		DefenseItemCapacity;
	public int		BuffItemCapacity;
	public int		DonateHS;

    public PowerLevelExperienceModel()
    {
    }

    /// <summary>
    /// Sums MaxExp over the rows named "1" through level. With MaxExp 10 and 20, level 2 gives 30;
    /// level 0 or below gives 0.
    /// </summary>
    public static int getAcumXP(int level)
    {
        int acumXP = 0;

        for (int i = 1; i <= level; ++i)
        {
            acumXP += findByProperty("Name",  i.ToString()).MaxExp;
        }

        return acumXP;
    }

    public static int getMaxXP(int level)
    {
        PowerLevelExperienceModel rowToFind = findByProperty("Name",  level.ToString());

        return rowToFind.MaxExp;
    }

    /// <summary>
    /// Walks the rows in order and subtracts each MaxExp while the remainder covers it. Given 35 XP
    /// against 10, 20, 40, the result is level 3 with 5 XP left. If totalXP covers every row, level
    /// ends at the row count plus one.
    /// </summary>
    public static void getLevelAndRemainingXP(int totalXP, out int level, out int xp)
    {
        level = 1;
        xp = totalXP;

        PowerLevelExperienceModel[] rows = getAllExcelRows();
        bool parada = false;
        for (int i = 0; i < rows.Length && !parada; ++i)
        {
            if (rows[i].MaxExp <= xp)
            {
                xp -= rows[i].MaxExp;
                level += 1;
            }
            else
            {
                parada = true;
            }
        }
    }
}
