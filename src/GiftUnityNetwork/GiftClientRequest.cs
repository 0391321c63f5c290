using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace GiftUnityNetwork
{
	public delegate void RequestSuccess<T>(T output);
	public delegate void RequestFail(NetworkError error);

	/// <summary>
	/// Why a request failed: the HTTP status (0 when no answer came) and a message.
	/// </summary>
	public class NetworkError{
		public int code;
		public string message;

		public NetworkError(int code,string message)
		{
			this.code = code;
			this.message = message;
		}
	}

	/// <summary>
	/// The rewards server's addresses and the name the client sends with every request.
	/// </summary>
	public class GiftAPIBaseInfo{
		public string gift_domain_development;
		public string gift_domain_production;
		public string gift_client_name;
	}

	public static class GiftAPIBaseHelper{
		public static GiftAPIBaseInfo BaseInfo;

		public static void ConfigAPIBaseInfo(GiftAPIBaseInfo info)
		{
			BaseInfo = info;
		}
	}

	/// <summary>
	/// An operation is the server path its request is posted to.
	/// </summary>
	public class GiftAPIOperation{
		public string path;

		public GiftAPIOperation(string path)
		{
			this.path = path;
		}
	}

	public class GiftAPI<TOperation,TInput> where TOperation : new() where TInput : new(){
		public TOperation operation = new TOperation();
		public TInput input = new TInput();
	}

	/// <summary>
	/// Posts API.input as JSON to the configured domain plus the operation's path, and answers
	/// on the main thread, on a later frame, with the parsed output or a NetworkError.
	/// </summary>
	public class GiftClientRequest<TOperation,TInput,TOutput> where TOperation : GiftAPIOperation, new() where TInput : new(){
		static readonly HttpClient mHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		public GiftAPI<TOperation,TInput> API = new GiftAPI<TOperation,TInput>();

		public void Request(RequestSuccess<TOutput> onSuccess,RequestFail onFail)
		{
			MonoSingleton<DelayInvokeUtils>.Instance.StartCoroutine(mWaitResponse(mPost(),onSuccess,onFail));
		}

		// Ends with the status code and the body.
		async Task<KeyValuePair<int,string>> mPost()
		{
			GiftAPIBaseInfo info = GiftAPIBaseHelper.BaseInfo;
			string domain = GameSetup.InDebugMode ? info.gift_domain_development : info.gift_domain_production;
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post,domain + API.operation.path);
			message.Headers.Add("Gift-Client-Name",info.gift_client_name);
			message.Content = new StringContent(JsonMapper.ToJson(API.input),Encoding.UTF8,"application/json");
			using(HttpResponseMessage response = await mHttpClient.SendAsync(message).ConfigureAwait(false)){
				string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				return new KeyValuePair<int,string>((int)response.StatusCode,body);
			}
		}

		IEnumerator mWaitResponse(Task<KeyValuePair<int,string>> task,RequestSuccess<TOutput> onSuccess,RequestFail onFail)
		{
			do{
				yield return null;
			}while(!task.IsCompleted);

			NetworkError error = null;
			TOutput output = default(TOutput);
			if(task.IsFaulted){
				error = new NetworkError(0,task.Exception.GetBaseException().Message);
			}else if(task.IsCanceled){
				error = new NetworkError(0,"request timed out");
			}else if(task.Result.Key < 200 || task.Result.Key >= 300){
				error = new NetworkError(task.Result.Key,task.Result.Value);
			}else{
				try{
					output = JsonMapper.ToObject<TOutput>(task.Result.Value);
				}catch(Exception e){
					error = new NetworkError(task.Result.Key,"unparsable response: " + e.Message);
				}
				if(error == null && output == null){
					error = new NetworkError(task.Result.Key,"empty response");
				}
			}

			if(error == null){
				if(onSuccess != null){
					onSuccess(output);
				}
			}else{
				UnityEngine.Debug.Log(string.Format("GiftClient request {0} failed: {1} {2}",API.operation.path,error.code,error.message));
				if(onFail != null){
					onFail(error);
				}
			}
		}
	}
}
