using UnityEngine;

/// <summary>
/// A player's saved state, written by SvPlayer.Save with SvNetMan.formatter to
/// PlayerData/username.dat under Application.persistentDataPath and read back at login.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string version;
    public string username;
    public string password;
    public short skinEntityIndex;
    public Vector3 position;
    public Quaternion rotation;
    public int spaceIndex;
    public bool hasJob;
    public bool jailed;
    public float jailTimeLeft;
    public byte[] myItems;
    public byte[] wearables;
    public byte[] offenses;
    public short equipableIndex;
    public int bankBalance;
    public float health;
    public float[] stats;
    public float addictionRate;
    public long timestamp;
}
