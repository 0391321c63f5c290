/*
 * Static wrapper around the backend API: each call builds one typed request, fills its input or
 * operation from the arguments, and sends it with a success handler and a failure handler. Success
 * handlers first write the returned user, remote config or card data into shared singleton caches
 * and only then call the caller's callback, so that callback sees the caches already updated.
 * Login and ChangeUT wait for the device info fetch to finish before building their request. The
 * static base info holds the two backend domains and the client name, and SetClientName hands it
 * to the base helper.
 */
using GiftDeviceInfo;
using GiftUnityApp;
using GiftUnityNetwork;
using UnityGiftFoundation;

namespace GiftClient
{
	public class Client{

		/// <summary>
		/// Shared by every call. The static constructor fills the domains and SetClientName adds
		/// the name. Within this class it reaches GiftAPIBaseHelper only through SetClientName, so
		/// the domains are not handed on until that method runs.
		/// </summary>
		static GiftAPIBaseInfo baseInfo = new GiftAPIBaseInfo();

		/// <summary>
		/// Runs once, before Client is first used, so both domains are already set when
		/// SetClientName passes baseInfo on.
		/// </summary>
		static Client()
		{
			baseInfo.gift_domain_development = "http://dev-api.rewards-backend.example:8010";
			baseInfo.gift_domain_production = "https://api.rewards-backend.example";
		}

		/// <summary>
		/// The fetch callback ignores its success flag, so the user-type change is sent whether or
		/// not device info was fetched.
		/// </summary>
		public static void ChangeUT(string ut,RequestSuccess<LoginAPOutput> onSuccess,RequestFail onFail)
		{
			GiftDeviceCommonInfoFetcher.StartFetch(delegate(bool success) {
				ChangeUTAfterFetchDeviceInfo(ut,onSuccess,onFail);
			});
		}
		/// <summary>
		/// Can be called directly when device info is already known; the caller then skips the
		/// fetch wait.
		/// </summary>
		public static void ChangeUTAfterFetchDeviceInfo(string ut,RequestSuccess<LoginAPOutput> onSuccess,RequestFail onFail)
		{
			GiftClientRequest<LoginAPIOperation,LoginAPInput,LoginAPOutput> request = new GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput>();
			// Uses the same login operation, input and output as sign-in, told apart only by this
			// action value. The reply is a full login output, so user and remote config are both
			// reloaded, just as after a sign-in.
			request.API.input.action = "modify_user_type";
			request.API.input.user.ut = ut;
			RequestSuccess<LoginAPOutput> successCallback = delegate(LoginAPOutput output) {
				// The user is reloaded before the config and before onSuccess, so the callback
				// reads the new user type and settings from the caches.
				Singleton<GiftUserInfoCache>.Instance.ReloadUser(output.user);
				Singleton<GiftConfigCache>.Instance.ReloadConfig(output.remote_config);
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			// Wraps onFail so that a null failure callback is skipped instead of invoked.
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}

		public static void DeductCoins(long coins,string reason,RequestSuccess<DeductCoinsAPIOutput> onSuccess,RequestFail onFail)
		{
			GiftClientRequest<DeductCoinsAPIOperation,DeductCoinsAPIInput,DeductCoinsAPIOutput> request = new GiftClientRequest<DeductCoinsAPIOperation, DeductCoinsAPIInput, DeductCoinsAPIOutput>();
			// The amount and reason are sent as given; the client does no range check on the long.
			request.API.input.cost_coins = coins;
			request.API.input.reason = reason;
			RequestSuccess<DeductCoinsAPIOutput> successCallback = delegate(DeductCoinsAPIOutput output) {
				// Applies the returned user through the coin update rather than the full reload
				// used after login.
				Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}

		public static void WatchVideoForBonus(int coins,RequestSuccess<WatchVideoAPIOutput> onSuccess,RequestFail onFail)
		{
			GiftClientRequest<WatchVideoAPIOperation,WatchVideoAPIInput,WatchVideoAPIOutput> request = new GiftClientRequest<WatchVideoAPIOperation, WatchVideoAPIInput, WatchVideoAPIOutput>();
			// The int argument is sent in the game_reward field, and the balance comes back in
			// output.user.
			request.API.input.game_reward = coins;
			RequestSuccess<WatchVideoAPIOutput> successCallback = delegate(WatchVideoAPIOutput output) {
				Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}


		/// <summary>
		/// LeaderBoards 
		/// </summary>

		public static void FetchGameEventInfo(RequestSuccess<EventFeedsAPIOutput> onSuccess,RequestFail onFail)
		{
			// The input is left at its defaults, and nothing is cached; the event feed output goes
			// straight to the caller.
			GiftClientRequest<EventFeedsAPIOperation,EventFeedsAPInput,EventFeedsAPIOutput> request = new GiftClientRequest<EventFeedsAPIOperation, EventFeedsAPInput, EventFeedsAPIOutput>();
			RequestSuccess<EventFeedsAPIOutput> successCallback = delegate(EventFeedsAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}

		public static void UpdateUserScoreInGameEvent(string event_id,string score_number_part,string score_unit_part,RequestSuccess<EventUpdateScoreAPIOutput> onSuccess,RequestFail onFail,string sub_event_id = null)
		{
			GiftClientRequest<EventUpdateScoreAPIOperation,EventUpdateScoreAPInput,EventUpdateScoreAPIOutput> request = new GiftClientRequest<EventUpdateScoreAPIOperation, EventUpdateScoreAPInput, EventUpdateScoreAPIOutput>();
			request.API.input.event_id = event_id;
			// The score travels as two strings, a number part and a unit part, and the client does
			// not parse or combine them.
			request.API.input.score_number_part = score_number_part;
			request.API.input.score_unit_part = score_unit_part;
			// When sub_event_id is null, the field is not written and keeps whatever default the
			// input object has.
			if(sub_event_id != null){
				request.API.input.sub_event_id = sub_event_id;
			}
			RequestSuccess<EventUpdateScoreAPIOutput> successCallback = delegate(EventUpdateScoreAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}
		

		/// <summary>
		/// Client
		/// </summary>
		public static void SetClientName(string clientName)
		{
			// Each call overwrites the name and passes the whole base info, domains included, to
			// the helper again.
			baseInfo.gift_client_name = clientName;
			GiftAPIBaseHelper.ConfigAPIBaseInfo(baseInfo);
		}

		public static void FetchLeaderBoardInfo(string event_id,RequestSuccess<LeaderBoardAPIOutput> onSuccess,RequestFail onFail,string sub_event_id = null)
		{
			
			GiftClientRequest<LeaderBoardAPIOperation,LeaderBoardAPInput,LeaderBoardAPIOutput> request = new GiftClientRequest<LeaderBoardAPIOperation, LeaderBoardAPInput, LeaderBoardAPIOutput>();
			
			// Unlike the score update, the leaderboard puts the event ids into the operation's
			// path rather than the input fields. A null sub_event_id is passed through as is.
			request.API.operation.ConfigLeaderBoardPath(event_id,sub_event_id);
			
			RequestSuccess<LeaderBoardAPIOutput> successCallback = delegate(LeaderBoardAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}

		/// <summary>
		/// Login waits for the device fetch and then signs in, whatever the fetch reported.
		/// LoginAfterFetchDeviceInfo can be called directly to skip the wait.
		/// </summary>
		public static void Login(RequestSuccess<LoginAPOutput> onSuccess,RequestFail onFail)
		{
			GiftDeviceCommonInfoFetcher.StartFetch(delegate(bool success) {
				LoginAfterFetchDeviceInfo(onSuccess,onFail);
			});
		}

		public static void LoginAfterFetchDeviceInfo(RequestSuccess<LoginAPOutput> onSuccess,RequestFail onFail)
		{

			UnityEngine.Debug.Log("GiftClient will login");


			GiftClientRequest<LoginAPIOperation,LoginAPInput,LoginAPOutput> request = new GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput>();

			request.API.input.action = "sign_in";
			// The user category, campaign id, channel and media source are read from the data
			// manager singleton when the request is built. If they are not set yet, the request
			// carries whatever values the manager holds at that moment.
			request.API.input.user.category = Singleton<AppsFlyerDataManager>.Instance.UserCategory;
			request.API.input.user.campaign_id = Singleton<AppsFlyerDataManager>.Instance.CampaignID;
			request.API.input.user.af_channel = Singleton<AppsFlyerDataManager>.Instance.AFChannel;
			request.API.input.user.media_source = Singleton<AppsFlyerDataManager>.Instance.MediaSource;
			// custom_group is taken from the device info fetcher, which by this point has finished
			// its fetch when Login was the entry point.
			request.API.input.user.custom_group = GiftDeviceCommonInfoFetcher.UmengChannelString();

			RequestSuccess<LoginAPOutput> successCallback = delegate(LoginAPOutput output) {
				// Sign-in replaces both caches from the reply, the same way as ChangeUT, before
				// the caller's callback runs.
				Singleton<GiftUserInfoCache>.Instance.ReloadUser(output.user);
				Singleton<GiftConfigCache>.Instance.ReloadConfig(output.remote_config);

				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);
		}

		public static void RefreshRedeemAndWalletCard(RequestSuccess<GiftRefreshWalletCardsOutput> onSuccess,RequestFail onFail)
		{

			// Takes no input fields; the reply carries both the card configuration and the user's
			// cards.
			GiftClientRequest<GiftRefreshWalletCardsOperation,GiftRefreshWalletCardsInput,GiftRefreshWalletCardsOutput> request = new GiftClientRequest<GiftRefreshWalletCardsOperation,GiftRefreshWalletCardsInput,GiftRefreshWalletCardsOutput>();

			RequestSuccess<GiftRefreshWalletCardsOutput> successCallback = delegate(GiftRefreshWalletCardsOutput output) {
				// The available currency and card type lists are loaded before the card list and
				// wallet, in that order, each time this reply arrives.
				Singleton<GiftCardsDataCache>.Instance.LoadConfig(output.available_currency_list,output.available_card_type_list);
				Singleton<GiftCardsDataCache>.Instance.LoadCardsInfo(output.card_list,output.wallet);
				if(onSuccess != null){
					onSuccess(output);
				}
			};
			// onFail goes to Request as is, without the null-checking wrapper used elsewhere.
			request.Request(successCallback,onFail);
		}

		public static void RedeemCard(string cardType,string worth,string curreny,RequestSuccess<GiftRedeemCardOutput> onSuccess,RequestFail onFail)
		{
			GiftClientRequest<GiftRedeemCardOperation,GiftRedeemCardInput,GiftRedeemCardOutput> request = new GiftClientRequest<GiftRedeemCardOperation,GiftRedeemCardInput,GiftRedeemCardOutput>();
			// Card type, worth and currency are all strings and are sent unchanged. The reply
			// updates both the coin balance and the card data.
			request.API.input.card_type = cardType;
			request.API.input.worth = worth;
			request.API.input.currency = curreny;


			RequestSuccess<GiftRedeemCardOutput> successCallback = delegate (GiftRedeemCardOutput output)
			{
				// The coin balance is updated before the card list and wallet are reloaded, and
				// both before onSuccess.
				Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
				Singleton<GiftCardsDataCache>.Instance.LoadCardsInfo(output.card_list,output.wallet);
				if (onSuccess != null) {
					onSuccess (output);
				}
			};
			request.Request(successCallback,onFail);

		}

		public static void FetchWalletCardCode(int card_timestamp,RequestSuccess<GiftWalletCardCodeOutput> onSuccess,RequestFail onFail)
		{
			GiftClientRequest<GiftWalletCardCodeOperation,GiftWalletCardCodeInput,GiftWalletCardCodeOutput> request = new GiftClientRequest<GiftWalletCardCodeOperation,GiftWalletCardCodeInput,GiftWalletCardCodeOutput>();
			// The card timestamp is the only input, so it selects which wallet card's code is
			// fetched.
			request.API.input.card_timestamp = card_timestamp;


			RequestSuccess<GiftWalletCardCodeOutput> successCallback = delegate (GiftWalletCardCodeOutput output)
			{
				// The reply is copied field by field into a new GiftWalletCardItem, including
				// status, cooldown and claim code, so the cache gets an item of its own type
				// rather than the API output.
				GiftWalletCardItem walletCard = new GiftWalletCardItem ();
				walletCard.currency = output.currency;
				walletCard.worth = output.worth;
				walletCard.card_type = output.card_type;
				walletCard.card_timestamp = output.card_timestamp;
				walletCard.cool_down_remain_time = output.cool_down_remain_time;
				walletCard.status = output.status;
				walletCard.claim_code = output.claim_code;
				Singleton<GiftCardsDataCache>.Instance.UpdateWalletCardCode (walletCard);
				if (onSuccess != null) {
					onSuccess (output);
				}
			};
			request.Request(successCallback,onFail);
		}


		public static void CommitIAPPurchase(GiftIAPProductInfo product,RequestSuccess<GiftShopPurchaseAPIOutput> onSuccess,RequestFail onFail,bool checkOnly = true)
		{

			GiftClientRequest<GiftShopPurchaseAPIOperation,GiftShopPurchaseAPIInput,GiftShopPurchaseAPIOutput> request = new GiftClientRequest<GiftShopPurchaseAPIOperation, GiftShopPurchaseAPIInput, GiftShopPurchaseAPIOutput>();

			request.API.input.sku = product.sku;
			request.API.input.purchase_method = "cash";
			request.API.input.product_id = product.productId;
			request.API.input.transaction_id = product.transactionId;
			request.API.input.language = GiftDeviceCommonInfoFetcher.LocalLanguageCode();
			request.API.input.price = product.price;

			// The same flag string goes into the hash below and into is_sandbox, so the two always
			// agree. For example, in debug mode both are "true".
			string sandbox = GameSetup.InDebugMode ? "true" : "false";

			// The hash input is a fixed prefix followed by receipt, product id and sandbox flag,
			// with no separators. For receipt "R", product "P" and debug off, that gives the
			// prefix plus "RPfalse".
			string s = string.Format("ServerSec{0}{1}{2}",product.base64Receipt,product.productId,sandbox);

			string sec = StringUtils.Md5Sum(s);

			request.API.input.purchase_data.data = product.base64Receipt;
			// The udid field is filled with the product id, the same value that went into the
			// hash.
			request.API.input.purchase_data.udid = product.productId;
			request.API.input.purchase_data.is_sandbox = sandbox;
			request.API.input.purchase_data.sec = sec;

			UnityEngine.Debug.Log("CommitIAPPurchase receipt for product " + product.productId);

			// checkOnly defaults to true and is handed to the operation, not to the input.
			request.API.operation.CheckReceiptOnly(checkOnly);


			RequestSuccess<GiftShopPurchaseAPIOutput> successCallback = delegate(GiftShopPurchaseAPIOutput output) {
				// A successful purchase refreshes the coin balance from the returned user before
				// onSuccess.
				Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);

		}

		public static void SyncTime(RequestSuccess<SyncTimeAPIOutput> onSuccess,RequestFail onFail)
		{

			// Takes no input and touches no cache; the time output goes straight to the caller.
			GiftClientRequest<SyncTimeAPIOperation,SyncTimeAPIInput,SyncTimeAPIOutput> request = new GiftClientRequest<SyncTimeAPIOperation, SyncTimeAPIInput, SyncTimeAPIOutput>();

			RequestSuccess<SyncTimeAPIOutput> successCallback = delegate(SyncTimeAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};
			request.Request(successCallback,failCallback);
		}

		public static void UpdateCurrentUserInfo(string user_name,string email,RequestSuccess<UpdateCurrentUserAPIOutput> onSuccess,RequestFail onFail)
		{

			GiftClientRequest<UpdateCurrentUserAPIOperation,UpdateCurrentUserAPIInput,UpdateCurrentUserAPIOutput> request = new GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput>();

			// Shares the update_user action with UpdateCurrentUserCustomGroup. This method sets
			// only name and email, and the other user fields stay at their defaults.
			request.API.input.action = "update_user";
			request.API.input.user.user_name = user_name;
			request.API.input.user.email = email;
			// The reply is not written to the user cache, so cached user data stays as it was
			// until the next reload.
			RequestSuccess<UpdateCurrentUserAPIOutput> successCallback = delegate(UpdateCurrentUserAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);

		}

		public static void UpdateCurrentUserCustomGroup(string group,RequestSuccess<UpdateCurrentUserAPIOutput> onSuccess,RequestFail onFail)
		{

			GiftClientRequest<UpdateCurrentUserAPIOperation,UpdateCurrentUserAPIInput,UpdateCurrentUserAPIOutput> request = new GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput>();

			request.API.input.action = "update_user";
			// Only custom_group is set, so this request sends no name or email.
			request.API.input.user.custom_group = group;
			RequestSuccess<UpdateCurrentUserAPIOutput> successCallback = delegate(UpdateCurrentUserAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);

		}

		public static void UploadUserData(object data,RequestSuccess<LoadUserDataAPIOutput> onSuccess,RequestFail onFail, bool checkOnly = true)
		{
			GiftClientRequest<LoadUserDataAPIOperation,LoadUserDataAPIInput,LoadUserDataAPIOutput> request = new GiftClientRequest<LoadUserDataAPIOperation, LoadUserDataAPIInput, LoadUserDataAPIOutput>();

			// The data object is passed in untouched, and how it is serialized is left to the
			// request.
			request.API.input.data = data;

			RequestSuccess<LoadUserDataAPIOutput> successCallback = delegate(LoadUserDataAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);
		}

		public static void GetUserData(RequestSuccess<GetUserDataAPIOutput> onSuccess,RequestFail onFail, bool checkOnly = true)
		{
			// Takes no input; the stored user data comes back to the caller without being cached.
			GiftClientRequest<GetUserDataAPIOperation,GetUserDataAPIInput,GetUserDataAPIOutput> request = new GiftClientRequest<GetUserDataAPIOperation, GetUserDataAPIInput, GetUserDataAPIOutput>();

			RequestSuccess<GetUserDataAPIOutput> successCallback = delegate(GetUserDataAPIOutput output) {
				if(onSuccess != null){
					onSuccess(output);
				}
			};

			RequestFail failCallback = delegate(NetworkError error) {
				if(onFail != null){
					onFail(error);
				}
			};

			request.Request(successCallback,failCallback);
		}
	}
}
