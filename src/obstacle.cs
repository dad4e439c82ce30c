using UnityEngine;

/// <summary>
/// A rock, cliff or water on the road. MapSpawn moves it and returns it to the pool past x = -20.
/// </summary>
public class obstacle : ObjBase
{
    public Vector3 SpawnOffset;

    /// <summary>
    /// Takes the obstacle off the road; it stays in MapSpawn's list until the pool takes it back.
    /// </summary>
    public void Ruin()
    {
        M_Gameobjct.SetActive(false);
    }
}
