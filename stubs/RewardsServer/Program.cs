// Stands in for the game's rewards server: answers the GiftClient's /api/ paths over HTTP on 127.0.0.1 from its own in-memory state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace RewardsServer{
	// A refused request: its HTTP status and the message of its JSON error body.
	public class ApiError : Exception{
		public int status;
		public ApiError(int status, string message) : base(message){ this.status = status; }
	}

	public class User{
		public static readonly string[] kFields = { "ut", "category", "campaign_id", "af_channel", "media_source", "custom_group", "user_name", "email" };
		public string user_id;
		public long coins;
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public List<WalletCard> wallet = new List<WalletCard>();
		public HashSet<string> transactions = new HashSet<string>();
		public JsonNode data;
		public long data_saved_at;

		public JsonObject ToJson(){
			JsonObject json = new JsonObject();
			foreach(string field in kFields) json[field] = fields.GetValueOrDefault(field);
			json["user_id"] = user_id;
			json["coins"] = coins;
			return json;
		}
	}

	// A redeemed card; its code is claimed when first fetched.
	public class WalletCard{ public string card_type, worth, currency; public int card_timestamp; public bool claimed; }

	// A user's latest score on a board; order breaks ties (who reached the score first).
	public class Score{ public User user; public string number_part, unit_part; public double value; public long order; }

	public class Server{
		// Settings: a new user's coins; the remote config's misc_config (each unlike the client's defaults); the card shop; score units.
		const long kSignUpCoins = 500;
		const int kSaveMeTimes = 2, kFailShowAdsLimitTime = 45, kNoAdsFrequence = 5, kBoardSize = 100;
		static readonly string[] kCardTypes = { "Amazon", "Google Play", "App Store" };
		static readonly string[] kWorths = { "5", "10", "25" };
		static readonly Dictionary<string, long> kCoinsPerUnit = new Dictionary<string, long> { { "USD", 1000 }, { "EUR", 1100 }, { "GBP", 1250 } };
		static readonly string[] kScoreUnits = { "", "K", "M", "B", "T" };

		readonly object mLock = new object();
		// The user each client (Gift-Client-Name) signed in last.
		readonly Dictionary<string, User> mSignedIn = new Dictionary<string, User>();
		// Event id -> sub event id ("" for the event's own board) -> user id -> latest score.
		readonly Dictionary<string, Dictionary<string, Dictionary<string, Score>>> mEvents = new Dictionary<string, Dictionary<string, Dictionary<string, Score>>>();
		int mUserCount;
		long mScoreCount;

		public static void Main(string[] args){
			int port = 8010;
			if(args.Length > 0 && (args.Length != 2 || args[0] != "--port" || !int.TryParse(args[1], out port))){
				Console.Error.WriteLine("usage: RewardsServer [--port N]");
				Environment.Exit(2);
			}
			Server server = new Server();
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("RewardsServer listening on http://127.0.0.1:" + port);
			while(true){
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => server.mServe(client));
			}
		}

		// One request per connection, proxy form (POST http://host/api/...) or plain (POST /api/...); the answer closes it.
		void mServe(TcpClient client){
			using(client){
				client.ReceiveTimeout = 10000;
				BufferedStream stream = new BufferedStream(client.GetStream());
				string requestLine = "", body;
				int status = 200;
				try{
					requestLine = mReadLine(stream);
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for(string line = mReadLine(stream); line != ""; line = mReadLine(stream)){
						int colon = line.IndexOf(':');
						if(colon <= 0) throw new ApiError(400, "bad header line");
						headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
					string[] parts = requestLine.Split(' ');
					if(parts.Length != 3) throw new ApiError(400, "bad request line");
					string lengthText, clientName;
					int length;
					headers.TryGetValue("Content-Length", out lengthText);
					int.TryParse(lengthText, out length);
					byte[] bytes = new byte[Math.Max(0, length)];
					stream.ReadExactly(bytes);
					JsonObject input = null;
					try { input = JsonNode.Parse(Encoding.UTF8.GetString(bytes)) as JsonObject; } catch(Exception) { }
					if(input == null) throw new ApiError(400, "the body is not a JSON object");
					headers.TryGetValue("Gift-Client-Name", out clientName);
					lock(mLock) body = mRoute(mPath(parts[1]), clientName, input).ToJsonString();
				}catch(IOException){
					return;
				}catch(Exception e){
					status = e is ApiError ? ((ApiError)e).status : 500;
					body = new JsonObject { ["error"] = e.Message }.ToJsonString();
				}
				Console.WriteLine(requestLine + " -> " + status);
				byte[] content = Encoding.UTF8.GetBytes(body);
				string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n", status, (HttpStatusCode)status, content.Length);
				stream.Write(Encoding.ASCII.GetBytes(head));
				stream.Write(content);
				stream.Flush();
			}
		}

		static string mReadLine(Stream stream){
			List<byte> line = new List<byte>();
			for(int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte()){
				if(b < 0) throw new IOException("connection closed");
				line.Add((byte)b);
			}
			return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
		}

		// The unescaped segments of the target's path: "http://host/api/leader_board/e%201" -> api, leader_board, "e 1".
		static string[] mPath(string target){
			if(target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)){
				int slash = target.IndexOf('/', 7);
				target = slash < 0 ? "/" : target.Substring(slash);
			}
			if(!target.StartsWith("/")) throw new ApiError(400, "bad request target");
			int query = target.IndexOf('?');
			if(query >= 0) target = target.Substring(0, query);
			return target.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
		}

		JsonObject mRoute(string[] path, string clientName, JsonObject input){
			string op = path.Length >= 2 && path[0] == "api" ? string.Join("/", path.Skip(1)) : "";
			if(path.Length >= 3 && path.Length <= 4 && path[1] == "leader_board") op = "leader_board/*";
			Func<User, JsonObject> handler;
			switch(op){
				case "login": handler = user => mLogin(clientName, input); break;
				case "deduct_coins": handler = user => mDeductCoins(user, input); break;
				case "watch_video": handler = user => mAddCoins(user, mLong(input, "game_reward")); break;
				case "event_feeds": handler = user => mEventFeeds(user); break;
				case "event_update_score": handler = user => mUpdateScore(user, input); break;
				case "leader_board/*": handler = user => mLeaderBoard(user, path[2], path.Length == 4 ? path[3] : ""); break;
				case "refresh_wallet_cards": handler = user => mCards(user, true); break;
				case "redeem_card": handler = user => mRedeemCard(user, input); break;
				case "wallet_card_code": handler = user => mWalletCardCode(user, (int)mLong(input, "card_timestamp")); break;
				case "shop_purchase": handler = user => mShopPurchase(user, input, false); break;
				case "shop_purchase/check_receipt": handler = user => mShopPurchase(user, input, true); break;
				case "sync_time": handler = user => new JsonObject { ["server_time"] = mNow() }; break;
				case "update_current_user": handler = user => mUpdateUser(user, input); break;
				case "load_user_data": handler = user => mSaveUserData(user, input); break;
				case "get_user_data": handler = user => new JsonObject { ["data"] = user.data == null ? null : user.data.DeepClone(), ["saved_at"] = user.data_saved_at }; break;
				default: throw new ApiError(404, "no such path: /" + string.Join("/", path));
			}
			if(clientName == null) throw new ApiError(400, "no Gift-Client-Name header");
			User current;
			if(!mSignedIn.TryGetValue(clientName, out current) && op != "login") throw new ApiError(401, "not signed in");
			return handler(current);
		}

		// sign_in makes a new user from the sent fields; modify_user_type changes the signed-in user's type.
		JsonObject mLogin(string clientName, JsonObject input){
			string action = mString(input, "action");
			JsonObject fields = mObject(input, "user");
			User user;
			if(action == "sign_in"){
				user = new User { user_id = "user-" + (++mUserCount), coins = kSignUpCoins };
				mCopyFields(fields, user);
				mSignedIn[clientName] = user;
			}else if(action == "modify_user_type"){
				if(!mSignedIn.TryGetValue(clientName, out user)) throw new ApiError(401, "not signed in");
				if(string.IsNullOrEmpty(mString(fields, "ut"))) throw new ApiError(400, "no user type");
				mCopyFields(fields, user);
			}else throw new ApiError(400, "unknown login action: " + action);
			JsonObject misc = new JsonObject { ["level_save_me_times"] = kSaveMeTimes, ["level_fail_show_ads_limit_time"] = kFailShowAdsLimitTime, ["no_ads_frequence"] = kNoAdsFrequence };
			return new JsonObject { ["user"] = user.ToJson(), ["remote_config"] = new JsonObject { ["misc_config"] = misc } };
		}

		JsonObject mUpdateUser(User user, JsonObject input){
			if(mString(input, "action") != "update_user") throw new ApiError(400, "unknown action");
			if(mCopyFields(mObject(input, "user"), user) == 0) throw new ApiError(400, "nothing to update");
			return new JsonObject { ["user"] = user.ToJson() };
		}

		// Copies the fields that are given (not null); answers how many.
		static int mCopyFields(JsonObject fields, User user){
			int count = 0;
			foreach(string field in User.kFields){
				string value = mString(fields, field);
				if(value != null){ user.fields[field] = value; count++; }
			}
			return count;
		}

		static JsonObject mDeductCoins(User user, JsonObject input){
			long cost = mLong(input, "cost_coins");
			if(cost <= 0) throw new ApiError(400, "cost_coins must be positive");
			if(user.coins < cost) throw new ApiError(402, string.Format("not enough coins: have {0}, need {1}", user.coins, cost));
			user.coins -= cost;
			Console.WriteLine(string.Format("{0} spent {1} coins: {2}", user.user_id, cost, mString(input, "reason")));
			return new JsonObject { ["user"] = user.ToJson() };
		}

		static JsonObject mAddCoins(User user, long bonus){
			if(bonus <= 0) throw new ApiError(400, "game_reward must be positive");
			user.coins += bonus;
			return new JsonObject { ["user"] = user.ToJson() };
		}

		// The receipt's signature is md5("ServerSec" + receipt + product id + sandbox flag), as the client signs it.
		static JsonObject mShopPurchase(User user, JsonObject input, bool checkOnly){
			JsonObject purchase = mObject(input, "purchase_data");
			string receipt = mString(purchase, "data");
			string signed = "ServerSec" + receipt + mString(purchase, "udid") + mString(purchase, "is_sandbox");
			if(mString(purchase, "sec") != Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(signed)))) throw new ApiError(403, "bad receipt signature");
			if(string.IsNullOrEmpty(receipt)) throw new ApiError(400, "no receipt");
			string transaction = mString(input, "transaction_id");
			if(!checkOnly && string.IsNullOrEmpty(transaction)) throw new ApiError(400, "no transaction id");
			if(!checkOnly && !user.transactions.Add(transaction)) throw new ApiError(409, "transaction already booked: " + transaction);
			return new JsonObject { ["user"] = user.ToJson() };
		}

		JsonObject mEventFeeds(User user){
			JsonArray events = new JsonArray();
			foreach(KeyValuePair<string, Dictionary<string, Dictionary<string, Score>>> item in mEvents){
				Score mine = item.Value.ContainsKey("") ? item.Value[""].GetValueOrDefault(user.user_id) : null;
				JsonArray subEvents = new JsonArray(item.Value.Keys.Where(key => key != "").Select(key => (JsonNode)key).ToArray());
				events.Add(new JsonObject { ["event_id"] = item.Key, ["sub_event_ids"] = subEvents, ["my_score"] = mine == null ? null : (double?)mine.value });
			}
			return new JsonObject { ["events"] = events };
		}

		// A score is its number part times 1000 per step of its unit part ("", K, M, B, T); each user's latest counts.
		JsonObject mUpdateScore(User user, JsonObject input){
			string eventId = mString(input, "event_id"), subEventId = mString(input, "sub_event_id") ?? "";
			string number = mString(input, "score_number_part"), unit = mString(input, "score_unit_part") ?? "";
			double value;
			int step = Array.IndexOf(kScoreUnits, unit.ToUpperInvariant());
			if(string.IsNullOrEmpty(eventId)) throw new ApiError(400, "no event_id");
			if(!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || double.IsNaN(value) || double.IsInfinity(value)) throw new ApiError(400, "bad score_number_part");
			if(step < 0) throw new ApiError(400, "bad score_unit_part: " + unit);
			value *= Math.Pow(1000, step);
			if(!mEvents.ContainsKey(eventId)) mEvents[eventId] = new Dictionary<string, Dictionary<string, Score>>();
			if(!mEvents[eventId].ContainsKey(subEventId)) mEvents[eventId][subEventId] = new Dictionary<string, Score>();
			Dictionary<string, Score> board = mEvents[eventId][subEventId];
			Score old;
			bool same = board.TryGetValue(user.user_id, out old) && old.value == value;
			board[user.user_id] = new Score { user = user, number_part = number, unit_part = unit, value = value, order = same ? old.order : ++mScoreCount };
			return new JsonObject { ["score"] = value, ["rank"] = mRanked(board).FindIndex(score => score.user == user) + 1 };
		}

		JsonObject mLeaderBoard(User user, string eventId, string subEventId){
			Dictionary<string, Dictionary<string, Score>> boards;
			Dictionary<string, Score> board;
			if(!mEvents.TryGetValue(eventId, out boards) || !boards.TryGetValue(subEventId, out board)) throw new ApiError(404, "no such leader board");
			List<Score> ranked = mRanked(board);
			JsonArray entries = new JsonArray();
			for(int i = 0; i < ranked.Count && i < kBoardSize; i++){
				entries.Add(new JsonObject { ["rank"] = i + 1, ["user_name"] = ranked[i].user.fields.GetValueOrDefault("user_name"), ["score_number_part"] = ranked[i].number_part, ["score_unit_part"] = ranked[i].unit_part });
			}
			return new JsonObject { ["leader_board"] = entries, ["my_rank"] = ranked.FindIndex(score => score.user == user) + 1 };
		}

		// Highest first; on a tie, who reached it first.
		static List<Score> mRanked(Dictionary<string, Score> board){
			return board.Values.OrderByDescending(score => score.value).ThenBy(score => score.order).ToList();
		}

		// The shop (every card type, currency and worth) and the user's wallet; the refresh also lists the types and currencies.
		JsonObject mCards(User user, bool withOptions){
			JsonArray cards = new JsonArray();
			foreach(string type in kCardTypes)
				foreach(string currency in kCoinsPerUnit.Keys)
					foreach(string worth in kWorths)
						cards.Add(new JsonObject { ["card_type"] = type, ["worth"] = worth, ["currency"] = currency });
			JsonObject result = new JsonObject { ["card_list"] = cards, ["wallet"] = new JsonArray(user.wallet.Select(card => (JsonNode)mWalletCardJson(user, card)).ToArray()) };
			if(withOptions){
				result["available_currency_list"] = new JsonArray(kCoinsPerUnit.Keys.Select(key => (JsonNode)key).ToArray());
				result["available_card_type_list"] = new JsonArray(kCardTypes.Select(key => (JsonNode)key).ToArray());
			}
			return result;
		}

		// A card costs its worth times its currency's coins per unit; it goes into the wallet under a timestamp of its own.
		JsonObject mRedeemCard(User user, JsonObject input){
			string type = mString(input, "card_type"), worth = mString(input, "worth"), currency = mString(input, "currency");
			long perUnit;
			if(!kCardTypes.Contains(type) || !kWorths.Contains(worth) || currency == null || !kCoinsPerUnit.TryGetValue(currency, out perUnit)) throw new ApiError(404, "no such card");
			long price = long.Parse(worth, CultureInfo.InvariantCulture) * perUnit;
			if(user.coins < price) throw new ApiError(402, string.Format("not enough coins: have {0}, need {1}", user.coins, price));
			user.coins -= price;
			int timestamp = Math.Max((int)mNow(), user.wallet.Count == 0 ? 0 : user.wallet.Max(card => card.card_timestamp) + 1);
			user.wallet.Add(new WalletCard { card_type = type, worth = worth, currency = currency, card_timestamp = timestamp });
			JsonObject result = mCards(user, false);
			result["user"] = user.ToJson();
			return result;
		}

		// Gives the card's claim code; the card is then claimed.
		JsonObject mWalletCardCode(User user, int timestamp){
			WalletCard card = user.wallet.Find(item => item.card_timestamp == timestamp);
			if(card == null) throw new ApiError(404, "no wallet card " + timestamp);
			card.claimed = true;
			return mWalletCardJson(user, card);
		}

		static JsonObject mWalletCardJson(User user, WalletCard card){
			string code = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|", user.user_id, card.card_type, card.worth, card.currency, card.card_timestamp))));
			string status = card.claimed ? "claimed" : "ready";
			string claimCode = card.claimed ? string.Join("-", Enumerable.Range(0, 4).Select(i => code.Substring(i * 4, 4))) : null;
			return new JsonObject { ["card_type"] = card.card_type, ["worth"] = card.worth, ["currency"] = card.currency, ["card_timestamp"] = card.card_timestamp,
				["cool_down_remain_time"] = 0, ["status"] = status, ["claim_code"] = claimCode };
		}

		static JsonObject mSaveUserData(User user, JsonObject input){
			if(!input.ContainsKey("data")) throw new ApiError(400, "no data");
			user.data = input["data"] == null ? null : input["data"].DeepClone();
			user.data_saved_at = mNow();
			return new JsonObject { ["saved_at"] = user.data_saved_at };
		}

		static long mNow(){
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static string mString(JsonObject json, string key){
			JsonNode node = json[key];
			string value = null;
			if(node != null && !(node is JsonValue && node.AsValue().TryGetValue(out value))) throw new ApiError(400, key + " must be a string");
			return value;
		}

		static long mLong(JsonObject json, string key){
			long value = 0;
			if(!(json[key] is JsonValue) || !json[key].AsValue().TryGetValue(out value)) throw new ApiError(400, key + " must be a whole number");
			return value;
		}

		static JsonObject mObject(JsonObject json, string key){
			JsonObject value = json[key] as JsonObject;
			if(value == null) throw new ApiError(400, key + " must be an object");
			return value;
		}
	}
}
