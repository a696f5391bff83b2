using System;

// The saved progress, read and written by SaveAndLoad.
[Serializable]
public class DataManager
{
    public static DataManager Instance;

    public int gateLevel;
    public bool[] tutorial = new bool[2];
    public int[] upgradeLevel = new int[9];
    public int[] consumableItem = new int[5];
    public bool[] hatPossess = new bool[80];
    public int wearHatNumber = -1;
    public double currentGold;
    public float farthestDistance;
    public int playNumber;
    // The ad-free purchase: never saved, so only a purchase in the running game could set it.
    [NonSerialized]
    public bool adbreakerON;
    public bool bgmOff;
    public bool sfxOff;
    public bool reviewPanelOpen;
    public float sumOfPlayTime;
}
