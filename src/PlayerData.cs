/*
 * Holds private per-player values: stone and coin score, life, level, stage and chest count.
 */
using UnityEngine;

public class PlayerData {
    private int getStoneScore;
    private int currentLife;
    private int getCoinScore;
    private int currentLevel;
    private int currentStage;
    private int getChestNum;

    public void SavePlayerData() {
    }

    public void ReadPlayerData() {
    }
}
