/*
 * Turns each analytics call into one text line and writes it through Debug.Log with an
 * "[EventLogger]" prefix; every public method only builds its line and hands it to mWrite.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's analytics log: every event is written through Debug.Log.
/// </summary>
public class EventLogger : Singleton<EventLogger>
{
    // eventId names the event for services that take one id per event.
    public void LogEvent(string eventCategory, string parameterName, string parameterValue, string eventId = null)
    {
        // The id is appended only when given: ("shop", "item", "gem") writes "shop item=gem", and
        // adding eventId "e1" writes "shop item=gem id=e1".
        mWrite(string.Format("{0} {1}={2}{3}", eventCategory, parameterName, parameterValue, eventId != null ? " id=" + eventId : ""));
    }

    public void OnStartGameLevel(string level)
    {
        mWrite("level_start " + level);
    }

    public void OnFinishGameLevel(string level)
    {
        mWrite("level_finish " + level);
    }

    public void OnFailGameLevel(string level)
    {
        mWrite("level_fail " + level);
    }

    public void LogWatchVideo(string platform, string placementId, string position)
    {
        mWrite(string.Format("watch_video platform={0} placement={1} position={2}", platform, placementId, position));
    }

    public void OnGameUse(string item, int number, double price)
    {
        // Formatting the price with invariant culture writes 1.5 as "1.5" rather than "1,5" under
        // locales that use a decimal comma.
        mWrite(string.Format("game_use item={0} number={1} price={2}", item, number, price.ToString(CultureInfo.InvariantCulture)));
    }

    void mWrite(string text)
    {
        Debug.Log("[EventLogger] " + text);
    }
}
