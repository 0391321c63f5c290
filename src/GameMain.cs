/*
 * Starts a play session in Awake: preloads native sounds, loads game data, prepares the current
 * level and logs a start_game event with it.
 */
using StoneBlast;
using UnityEngine;

public class GameMain : MonoBehaviour
{
    void Awake()
    {
        MonoSingleton<StoneBlastSoundPlayer>.Instance.PreloadAndroidNativeSound();
        Singleton<StoneBlastGameManager>.Instance.LoadGameData();
        // Read after LoadGameData so the level comes from the loaded data.
        int level = Singleton<StoneBlastGameManager>.Instance.CurrentLevel;
        Singleton<StoneBlastGameManager>.Instance.PrepareGame(level);
        Singleton<EventLogger>.Instance.LogEvent("start_game", "result", level.ToString(), null);

    }

}
