using System.Collections.Generic;
using GiftUnityApp;

namespace GiftClient
{
	/// <summary>
	/// The server's remote config; its defaults hold until a login brings the server's.
	/// </summary>
	public class GiftConfigCache : Singleton<GiftConfigCache>{
		public GiftRemoteConfig RemoteConfig = new GiftRemoteConfig();

		public void ReloadConfig(GiftRemoteConfig remote_config)
		{
			if(remote_config != null && remote_config.misc_config != null){
				RemoteConfig = remote_config;
			}
		}
	}

	/// <summary>
	/// The signed-in user, with the coin balance of the server's latest answer.
	/// </summary>
	public class GiftUserInfoCache : Singleton<GiftUserInfoCache>{
		public GiftUserInfo User;

		public void ReloadUser(GiftUserInfo user)
		{
			if(user != null){
				User = user;
			}
		}

		public void UpdateCoinsInfo(GiftUserInfo user)
		{
			if(user == null){
				return;
			}
			if(User == null){
				User = user;
			}else{
				User.coins = user.coins;
			}
		}
	}

	/// <summary>
	/// The redeemable cards and their options, and the wallet of redeemed cards.
	/// </summary>
	public class GiftCardsDataCache : Singleton<GiftCardsDataCache>{
		public List<string> Currencies = new List<string>();
		public List<string> CardTypes = new List<string>();
		public List<GiftCardItem> Cards = new List<GiftCardItem>();
		public List<GiftWalletCardItem> Wallet = new List<GiftWalletCardItem>();

		public void LoadConfig(List<string> currencies,List<string> cardTypes)
		{
			Currencies = currencies ?? new List<string>();
			CardTypes = cardTypes ?? new List<string>();
		}

		public void LoadCardsInfo(List<GiftCardItem> cards,List<GiftWalletCardItem> wallet)
		{
			Cards = cards ?? new List<GiftCardItem>();
			Wallet = wallet ?? new List<GiftWalletCardItem>();
		}

		// Replaces the wallet card with the same timestamp, or adds it.
		public void UpdateWalletCardCode(GiftWalletCardItem walletCard)
		{
			int index = Wallet.FindIndex(card => card.card_timestamp == walletCard.card_timestamp);
			if(index >= 0){
				Wallet[index] = walletCard;
			}else{
				Wallet.Add(walletCard);
			}
		}
	}
}
