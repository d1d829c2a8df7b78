/*
 * Empty MonoBehaviour with only a public parameterless constructor.
 */
using UnityEngine;

public class DebugGUICaravan : MonoBehaviour
{
    public DebugGUICaravan ()
    {
    }
}
