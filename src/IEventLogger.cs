/// <summary>
/// Analytics interface using single key/value events.
/// </summary>
public interface IEventLogger
{
	void LogEvent (string eventName, string key, string value);
	/// <summary>
	/// Like LogEvent, but also carries a numeric count.
	/// </summary>
	void calEvent (string eventName, string key, string value,int number);

	/// <summary>
	/// The level is an int here, while the level-progress calls take strings.
	/// </summary>
	void SetUserLevel(int level);
	
	/// <summary>
	/// 开始关卡
	/// </summary>
	/// <param name="level">Level.</param>
	void OnStartGameLevel (string level);

	/// <summary>
	/// 結束關卡
	/// </summary>
	/// <param name="level">Level.</param>
	void OnFinishGameLevel (string level);

	/// <summary>
	/// The failure counterpart to OnFinishGameLevel.
	/// </summary>
	void OnFailGameLevel (string level);
	
	/// <summary>
	/// 道具购买
	/// </summary>
	/// <param name="item">道具名称。</param>
	/// <param name="number">道具数量。</param>
	/// <param name="price">单价。</param>
	void OnGameBuy (string item, int number, double price);

	/// <summary>
	/// 道具消费
	/// </summary>
	/// <param name="item">道具名称。</param>
	/// <param name="number">道具数量。</param>
	/// <param name="price">单价。</param>
	void OnGameUse (string item, int number, double price);
	
	/// <summary>
	/// 系统支付
	/// </summary>
	/// <param name="money">价值的人民币，单位元。</param>
	/// <param name="coin">充值获得的游戏币数量。</param>
	/// <param name="source">支付渠道，代表玩家充值的来源。
	///	1-支付宝、3-财付通、4-支付宝wap、11-银联、12-会币、99-其它
	///	</param>
	void OnGamePay (double money, double coin, int source);

	/// <summary>
	/// 系统赠送
	/// </summary>
	/// <param name="price">玩家系统赠送时获得的游戏币数量，该参数用于统计玩家等级和付费的对游戏的影响。</param>
	/// <param name="trigger">trigger 表示赠送方式 ,表示一个byte类型的数值、可定义1-255之间的任意数值代表不同的赠送方式，建议从1开始，例如表1内容所示:<br />
	///	1-活动赠送<br />
	///	0或其他值-其它
	///	</param>
	/// <param name="num">系统赠送主游戏币或虚拟币的数量,默认为0</param>
	/// <param name="item">系统赠送道具时，表示赠送道具的名称，默认为null</param>
	void OnGameBonus (double price, int trigger, int num = 0, string item = null);
}
