using System;
using System.Collections.Generic;
using GiftUnityNetwork;
using LitJson;

namespace GiftUnityApp
{
	/// <summary>
	/// The user fields a request sends: sign_in fills the attribution ones, update_user the profile ones.
	/// </summary>
	public class GiftUserFields{
		public string ut;
		public string category;
		public string campaign_id;
		public string af_channel;
		public string media_source;
		public string custom_group;
		public string user_name;
		public string email;
	}

	/// <summary>
	/// The user as the server answers it: the sent fields plus its id and coin balance.
	/// </summary>
	public class GiftUserInfo : GiftUserFields{
		public string user_id;
		public long coins;
	}

	/// <summary>
	/// The server's tuning of the game. These defaults hold until a login brings the server's.
	/// </summary>
	public class GiftMiscConfig{
		// Continues (watching a video) offered per level attempt.
		public int level_save_me_times = 1;
		// Least seconds between two interstitials shown after failed levels.
		public int level_fail_show_ads_limit_time = 60;
		// Wins between two forced offers of the ad removal (0 or below: every win).
		public int no_ads_frequence = 3;
	}

	public class GiftRemoteConfig{
		public GiftMiscConfig misc_config = new GiftMiscConfig();
	}

	/// <summary>
	/// A card the coins can be redeemed for.
	/// </summary>
	public class GiftCardItem{
		public string card_type;
		public string worth;
		public string currency;
	}

	/// <summary>
	/// A redeemed card in the wallet, known by its timestamp; its claim code comes after the cool-down.
	/// </summary>
	public class GiftWalletCardItem : GiftCardItem{
		public int card_timestamp;
		public int cool_down_remain_time;
		public string status;
		public string claim_code;
	}

	/// <summary>
	/// A store purchase as the billing service reports it.
	/// </summary>
	public class GiftIAPProductInfo{
		public string sku;
		public string productId;
		public string transactionId;
		public double price;
		public string base64Receipt;
	}

	// Login: sign_in, modify_user_type
	public class LoginAPIOperation : GiftAPIOperation{ public LoginAPIOperation() : base("/api/login"){} }
	public class LoginAPInput{
		public string action;
		public GiftUserFields user = new GiftUserFields();
	}
	public class LoginAPOutput{
		public GiftUserInfo user;
		public GiftRemoteConfig remote_config;
	}

	public class DeductCoinsAPIOperation : GiftAPIOperation{ public DeductCoinsAPIOperation() : base("/api/deduct_coins"){} }
	public class DeductCoinsAPIInput{
		public long cost_coins;
		public string reason;
	}
	public class DeductCoinsAPIOutput{
		public GiftUserInfo user;
	}

	public class WatchVideoAPIOperation : GiftAPIOperation{ public WatchVideoAPIOperation() : base("/api/watch_video"){} }
	public class WatchVideoAPIInput{
		public int game_reward;
	}
	public class WatchVideoAPIOutput{
		public GiftUserInfo user;
	}

	public class EventFeedsAPIOperation : GiftAPIOperation{ public EventFeedsAPIOperation() : base("/api/event_feeds"){} }
	public class EventFeedsAPInput{}
	/// <summary>
	/// A running event: its sub events and the caller's own score on its board (null before the first).
	/// </summary>
	public class GiftGameEventItem{
		public string event_id;
		public List<string> sub_event_ids;
		public double? my_score;
	}
	public class EventFeedsAPIOutput{
		public List<GiftGameEventItem> events;
	}

	public class EventUpdateScoreAPIOperation : GiftAPIOperation{ public EventUpdateScoreAPIOperation() : base("/api/event_update_score"){} }
	public class EventUpdateScoreAPInput{
		public string event_id;
		public string sub_event_id;
		public string score_number_part;
		public string score_unit_part;
	}
	public class EventUpdateScoreAPIOutput{
		// The score as the server counts it (number part times its unit) and the caller's rank on the board.
		public double score;
		public int rank;
	}

	public class LeaderBoardAPIOperation : GiftAPIOperation{
		const string kPath = "/api/leader_board";

		public LeaderBoardAPIOperation() : base(kPath){}

		// The board of an event, or of a sub event within it: /api/leader_board/<event>[/<sub event>]
		public void ConfigLeaderBoardPath(string event_id,string sub_event_id)
		{
			path = kPath + "/" + Uri.EscapeDataString(event_id);
			if(sub_event_id != null){
				path += "/" + Uri.EscapeDataString(sub_event_id);
			}
		}
	}
	public class LeaderBoardAPInput{}
	public class GiftLeaderBoardItem{
		public int rank;
		public string user_name;
		public string score_number_part;
		public string score_unit_part;
	}
	public class LeaderBoardAPIOutput{
		public List<GiftLeaderBoardItem> leader_board;
		// 0 when the caller has no score on the board.
		public int my_rank;
	}

	public class GiftRefreshWalletCardsOperation : GiftAPIOperation{ public GiftRefreshWalletCardsOperation() : base("/api/refresh_wallet_cards"){} }
	public class GiftRefreshWalletCardsInput{}
	public class GiftRefreshWalletCardsOutput{
		public List<string> available_currency_list;
		public List<string> available_card_type_list;
		public List<GiftCardItem> card_list;
		public List<GiftWalletCardItem> wallet;
	}

	public class GiftRedeemCardOperation : GiftAPIOperation{ public GiftRedeemCardOperation() : base("/api/redeem_card"){} }
	public class GiftRedeemCardInput : GiftCardItem{}
	public class GiftRedeemCardOutput{
		public GiftUserInfo user;
		public List<GiftCardItem> card_list;
		public List<GiftWalletCardItem> wallet;
	}

	public class GiftWalletCardCodeOperation : GiftAPIOperation{ public GiftWalletCardCodeOperation() : base("/api/wallet_card_code"){} }
	public class GiftWalletCardCodeInput{
		public int card_timestamp;
	}
	public class GiftWalletCardCodeOutput : GiftWalletCardItem{}

	public class GiftShopPurchaseAPIOperation : GiftAPIOperation{
		const string kPath = "/api/shop_purchase";

		public GiftShopPurchaseAPIOperation() : base(kPath){}

		// Only verifies the receipt, without booking the purchase.
		public void CheckReceiptOnly(bool checkOnly)
		{
			path = checkOnly ? kPath + "/check_receipt" : kPath;
		}
	}
	public class GiftPurchaseData{
		public string data;
		public string udid;
		public string is_sandbox;
		public string sec;
	}
	public class GiftShopPurchaseAPIInput{
		public string sku;
		public string purchase_method;
		public string product_id;
		public string transaction_id;
		public string language;
		public double price;
		public GiftPurchaseData purchase_data = new GiftPurchaseData();
	}
	public class GiftShopPurchaseAPIOutput{
		public GiftUserInfo user;
	}

	public class SyncTimeAPIOperation : GiftAPIOperation{ public SyncTimeAPIOperation() : base("/api/sync_time"){} }
	public class SyncTimeAPIInput{}
	public class SyncTimeAPIOutput{
		// Unix seconds.
		public long server_time;
	}

	// update_user
	public class UpdateCurrentUserAPIOperation : GiftAPIOperation{ public UpdateCurrentUserAPIOperation() : base("/api/update_current_user"){} }
	public class UpdateCurrentUserAPIInput{
		public string action;
		public GiftUserFields user = new GiftUserFields();
	}
	public class UpdateCurrentUserAPIOutput{
		public GiftUserInfo user;
	}

	// Uploads the user's saved data.
	public class LoadUserDataAPIOperation : GiftAPIOperation{ public LoadUserDataAPIOperation() : base("/api/load_user_data"){} }
	public class LoadUserDataAPIInput{
		public object data;
	}
	public class LoadUserDataAPIOutput{
		public long saved_at;
	}

	public class GetUserDataAPIOperation : GiftAPIOperation{ public GetUserDataAPIOperation() : base("/api/get_user_data"){} }
	public class GetUserDataAPIInput{}
	public class GetUserDataAPIOutput{
		public JsonData data;
		public long saved_at;
	}
}
