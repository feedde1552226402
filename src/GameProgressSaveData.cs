/*
 * Serializable sound flag and score, stored inside SaveData.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameProgressSaveData
{
    [Header("游戏声音")] 
    public bool Sound;
    [Header("游戏积分")] 
    public int Score;
}
