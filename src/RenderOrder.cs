/*
 * Applies sorting layers and orders from RenderOrderModel to a transform hierarchy. It walks the
 * tree depth-first from the root. For each node with a Renderer it looks up the model named
 * defaultName + "_" + the node's name, and sets that Renderer's layer and order; nodes without a
 * match are left unchanged.
 */
using UnityEngine;

public static class RenderOrder
{

    public static void renderOrder(Transform root, string defaultName)
    {
        renderOrderHelper(root, defaultName);
    }

    private static void renderOrderHelper(Transform tranform, string name)
    {
        if (tranform.GetComponent<Renderer>() != null)
        {
            // Example: defaultName "hut" and a child named "roof" look up "hut_roof". The same
            // prefix is used at every depth, including the root itself.
            RenderOrderModel rom = RenderOrderModel.findByProperty("Name", name + "_" + tranform.name);
            if (rom != null)
            {
                tranform.GetComponent<Renderer>().sortingLayerName = rom.LayerName;
                tranform.GetComponent<Renderer>().sortingOrder = rom.OrderInLayer;
            }
        }
        // Recurses into every child, including those under nodes without a Renderer.
        for (int i = 0; i < tranform.childCount; i++)
        {
            renderOrderHelper(tranform.GetChild(i), name);
        }
    }

}
