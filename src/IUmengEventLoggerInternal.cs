using System.Collections.Generic;

/// <summary>
/// Umeng bridge. Events take a dictionary of parameters instead of a single key and value.
/// </summary>
public interface IUmengEventLoggerInternal
{
	/// <summary>
	/// Takes the app key and channel. logEnabled switches SDK logging.
	/// </summary>
	void ConfigUmeng (string appKey, string channelId, bool logEnabled);

	void LogEvent (string eventName, Dictionary<string,string> dict);
	/// <summary>
	/// Same as LogEvent plus a numeric count.
	/// </summary>
	void CalEvent (string eventName, Dictionary<string,string> dict,int number);

	/// <summary>
	/// Mirrors IEventLogger.SetUserLevel with the same int level.
	/// </summary>
	void SetUserLevel(int level);

	/// <summary>
	/// Notifies backend that a gaming level has started.
	/// </summary>
	/// <param name="level">Level name.</param>
	void OnStartGameLevel (string level);
	/// <summary>
	/// Notifies backend that a gaming level has ended with success.
	/// </summary>
	/// <param name="level">Level name.</param>
	void OnFinishGameLevel (string level);
	/// <summary>
	/// Notifies backend that a gaming level has ended with failure.
	/// </summary>
	/// <param name="level">Level name.</param>
	void OnFailGameLevel (string level);

	/// <summary>
	/// Notifies backend that there is an in-game purchase.
	/// </summary>
	/// <param name="item">In-game item's name.</param>
	/// <param name="number">In-game item's quantity.</param>
	/// <param name="price">Purchase price for a single unit.</param>
	void OnGameBuy (string item, int number, double price);
	/// <summary>
	/// Notifies backend that there is an in-game item has been consumed.
	/// </summary>
	/// <param name="item">In-game item's name.</param>
	/// <param name="number">The quantity of consumed item.</param>
	/// <param name="price">Purchase price for a single unit.</param>
	void OnGameUse (string item, int number, double price);
	/// <summary>
	/// Notifies backend that player recharged with the in game currency.
	/// </summary>
	/// <param name="money">The real world money that was used for recharge.</param>
	/// <param name="coin">The in game currency that was acquired.</param>
	/// <param name="source">Payment method used for recharge: 1-Alipay, 3-TenPay, 4-Alipay WAP, 11-UnionPay, 12-clicking recharge, 99-other.</param>
	void OnGamePay (double money, double coin, int source);
	/// <summary>
	/// Notifies backend that player got some free currency from within the game (like bonus, for example, or a login bonus).
	/// </summary>
	/// <param name="price">The number of given in game currency (virtual gold for example). The backend uses this parameter to calculate user's lifetime value.</param>
	/// <param name="trigger">Values between 1-255 can be used to identify different types of bonuses. 1 = game event bonus. 0 or other value = unknown source.</param>
	/// <param name="num">"Used to describe the quantity of the virtual goods (or bonus item) which the player earns (optional, defaults to 0)."</param>
	/// <param name="item">"Name of the virtual goods (bonus item) that the player earns (optional, defaults to null)."</param>
	void OnGameBonus (double price, int trigger, int num = 0, string item = null);
}
