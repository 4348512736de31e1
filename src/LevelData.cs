/*
 * Holds asset data for chapters. Each Chapter has three flags and a list of Level entries, and
 * each Level stores an unlock item, character prefabs, money and heart targets, a time and a
 * family chance.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData : ScriptableObject
{
    public List<Chapter> chapters = new List<Chapter>();
}

[System.Serializable]
public class Chapter
{
    public string name;
    public int id;
    public bool moatHinGar = false;
    public bool ohnMilk = false;
    public bool coffee = false;
    public List<Level> levels = new List<Level>();
}

[System.Serializable]
public class Level
{
    public string name;

    public enum UnlockItem
    {
        NOONE,
        PEL_KYAW,
        BUUTEE_KYAW,
        MDY_PEL_KYAW,
        PEL_TWAY,
        OH_EGG,
        EKYAR_KWAY,
        OHM_MILK,
        COFFEE
    }

    public UnlockItem unlockItem;

    public GameObject[] chars;

    public int targetMoney;
    public int targetHeart;
    public int time;

    //for unlock family chance
    public int familyChance = 50;
}
