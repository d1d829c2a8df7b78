/*
 * Describes one tutorial step as a serializable BaseModel record. It holds up to three text lines,
 * an image, music and sound names, a start delay, start and end dependency strings and display
 * flags.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialEventModel : BaseModel<TutorialEventModel>
{

    public string Name;
    /// <summary>
    /// Fixed event names are kept as constants, in the same string form as the Name field.
    /// </summary>
    public const string BATTLE_CAGED_OLD_GUY_1 = "Battle Caged old guy 1";
    public const string BIG_MAP_OLD_GUY_1_THANK_YOU = "Big map old guy 1 thank you";
    public const string BIG_MAP_OLD_GUY_2_PREPARE_IN_VILLAGE = "Big map old guy 2 prepare in village";
    public const string VILLAGE_OLD_GUY_1_COLLECT_CARAVAN = "Village old guy 1 collect caravan";
    public const string VILLAGE_OLD_GUY_2_TRAIN_ARMY = "Village old guy 2 train army";
    public const string VILLAGE_OLD_GUY_3_RECHARGE_MANA = "Village old guy 3 recharge mana";
    public const string VILLAGE_OLD_GUY_4_BUILD_TOWER = "Village old guy 4 build tower";
    public const string VILLAGE_OLD_GUY_5_CHOSE_A_NAME = "Village old guy 5 Chose a name";
    public const string VILLAGE_OLD_GUY_6_ACHIEVEMENT = "Village old guy 6 Achievements";
    public const string TID_ENDING_TUTORIAL_1 = "Finish tutorial 1";
    public string TutorialText1;
    public string TutorialText2;
    public string TutorialText3;
    public bool Darken;
    public string OldGuyImage;

    public string RightAlignTextBox;
    public string TutorialMusic;
    public string TutorialSound;
    public int StartDelay;
    /// <summary>
    /// Dependencies are held as raw strings, and this class does no parsing of them.
    /// </summary>
    public string DependenciesStart;
    public string DependenciesEnd;
    public bool TapForNextText;
}
