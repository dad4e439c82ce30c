using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The background layers of one map, in the order MapSpawn lays them.
/// </summary>
[System.Serializable]
public class MapCollection
{
    public List<A_Map> Maplist;
}

/// <summary>
/// One background layer: the piece to lay, how far ahead of the player to keep laying it, the step
/// between pieces with a random extra x, and its scroll factor.
/// </summary>
[System.Serializable]
public class A_Map
{
    public string name;
    public GameObject map;
    public float SpwanDistance;
    public Vector3 AddDistance;
    public Vector2 RandomDistance;
    public float MoveSpeed_Player;
}
