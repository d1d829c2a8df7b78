/*
 * Empty MonoBehaviour with only a public parameterless constructor.
 */
using UnityEngine;

public class DebugGUIScene : MonoBehaviour
{
    public DebugGUIScene ()
    {
    }
}
