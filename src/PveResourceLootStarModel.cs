/*
 * A row type with no columns of its own beyond BaseModel.
 */
using System;

[System.Serializable]
public class PveResourceLootStarModel : BaseModel<PveResourceLootStarModel>
{
    public PveResourceLootStarModel()
    {
    }
}
