/*
 * RenderOrdeModel has no columns of its own. RenderOrderModel maps a game-object name to a sorting
 * layer and an order within it.
 */
using System;

[System.Serializable]
public class RenderOrdeModel : BaseModel<RenderOrdeModel>
{
    public RenderOrdeModel()
    {
    }
}

[System.Serializable]
public class RenderOrderModel : BaseModel<RenderOrderModel>
{
	public string	Name;
	public string	GameObjectName;
	public string	LayerName;
	public int		OrderInLayer;

    public RenderOrderModel()
    {
    }
}
