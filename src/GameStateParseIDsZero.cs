/*
 * Takes a JSON map node in its constructor and in parse, and does nothing with it.
 */
using UnityEngine;
using SimpleJSON;

public class GameStateParseIDsZero
{
    public GameStateParseIDsZero(JSONNode mapNode)
    {
    }

    public void parse(JSONNode mapNode)
    {
    }

}
