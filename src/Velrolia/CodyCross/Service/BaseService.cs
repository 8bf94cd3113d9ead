/*
 * Shared base for the service classes. Post sends form data to the game server through BestHTTP
 * and returns the parsed Response on the main thread, or null on any failure. Start must run
 * before anything reads the stored path and database name. The parse helpers turn Response records
 * into dictionaries, and the Deserialize variants decrypt each record string before parsing its
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Cryptography;
using Velrolia.MiniJSON;
using UniRx;
using UnityEngine;

namespace Velrolia.CodyCross.Service {
	public class BaseService {
		// The server is read from the GAME_SERVER setting where set; the placeholder stays the default.
		private static string SERVER = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "https://game-api.example/";

		public static string APLICATION_PERSISTENT_DATA_PATH { get; private set; }
		public static string DATABASE_NAME { get; private set; }

		/// <summary>
		/// Sets the two static properties; they stay null until this runs.
		/// </summary>
		public static void Start() {
			APLICATION_PERSISTENT_DATA_PATH = Application.persistentDataPath;
			DATABASE_NAME = "LiteDB.db";
		}

		/// <summary>
		/// The url is a path relative to SERVER. Every request also carries the locale, a fixed
		/// device type and the app version. On error, timeout or abort, an internet check is
		/// started and the callback receives null.
		/// </summary>
		public static void Post(string url, WWWForm postData, Action<Response> callback, int timeoutInSeconds = 16) {
			url = SERVER + url;

			//Construct the HTTP Request
			HTTPRequest request = new HTTPRequest(new Uri (url), HTTPMethods.Post, (req, resp) => {
				bool b = false;

				switch (req.State) {
					case HTTPRequestStates.Error:
						break;

					case HTTPRequestStates.ConnectionTimedOut:
						break;

					case HTTPRequestStates.TimedOut:
						break;

					case HTTPRequestStates.Aborted:
						break;

					// The request finished without any problem.
					case HTTPRequestStates.Finished:
						b = true;
						// Only a finished request is parsed; a parse failure still ends in a null
						// response through ProcessReponse.
						ProcessReponse(req.Uri, resp.DataAsText, callback);
						break;
					default:
						break;
				}

				if (!b) {
					InternetService.Instance.StartCheckInternetRoutine();
					callback (null);
				}
			});

			if(postData == null) {
				postData = new WWWForm();
			}

			postData.AddField("androidLang", LanguageService.GetLanguage().Locale);

			postData.AddField("deviceType", "Android");
			postData.AddField("appVersion", Application.version);

			request.SetFields(postData);

			// Only the connect timeout is set from timeoutInSeconds, which defaults to 16 seconds.
			request.ConnectTimeout = TimeSpan.FromSeconds (timeoutInSeconds);

			request.Send();
		}

		private static void ProcessReponse (Uri url, string responseRaw, Action<Response> callback) {
			Dictionary<string, object> respJson = null;

			// JSON parsing runs off the main thread through Observable.Start, and the result is
			// delivered back on the main thread. A parse exception yields a null Response, so the
			// callback receives null in that case too.
			Observable.ObserveOnMainThread<Response> (Observable.Start<Response> (() => {
				Response response = null;

				try {
					respJson = Json.DeserializeObject (responseRaw);
					response = new Response(respJson);
				} catch (Exception) {
					return response;
				}

				return response;
			})).Subscribe ((Response response) => {
				callback(response);
			}, (Exception exception) => {
				callback(null);
			});
		}

		#region Parse Response
		protected static List<Dictionary<string, object>> ParseRecords(Response response) {
			return response.Records.Select(x => x.AsDictionary()).ToList();
		}

		/// <summary>
		/// The index defaults to 0, the first record.
		/// </summary>
		protected static Dictionary<string, object> ParseRecord(Response response, int index = 0) {
			return response.Records[index].AsDictionary();
		}

		/// <summary>
		/// Each record is a string that is decrypted with Crypto.Decrypt and then parsed as JSON
		/// into a dictionary.
		/// </summary>
		protected static List<Dictionary<string, object>> DeserializeRecords(Response response) {
			return response.Records.Select(x => {
				string tempData = Crypto.Decrypt(x.AsString());
				var data = Json.DeserializeObject(tempData);
				return data.AsDictionary();
			}).ToList();
		}

		protected static Dictionary<string, object> DeserializeRecord(Response response, int index = 0) {
			string tempData = Crypto.Decrypt(response.Records[index].AsString());
			var data = Json.DeserializeObject(tempData);
			return data.AsDictionary();
		}
		#endregion

		protected static void DeleteAll<T>() where T : new() {
			using (var session = new Session()) {
				session.DeleteAll<T>();
			}
		}
	}
}
