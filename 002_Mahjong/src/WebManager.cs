/*
 * Sends JSON requests to the game's web backend for billing, save sync, purchases and
 * leaderboards. Each public method builds a dictionary, serializes it with MiniJSON and wraps it
 * in a Request, whose WWW starts a POST at once. WaitForRequest then polls the request each frame
 * and calls back with success or failure. The caller's callback gets a parsed response object, or
 * null when the request failed, stalled or returned an empty body. The backend host is read from
 * the "server_web" preference on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class WebManager : MonoBehaviour {
	public static WebManager instance = null;
	/// <summary>
	/// Request counter shared by all instances; each billing, purchase and leaderboard call sends
	/// the current value and then increments it.
	/// </summary>
	public static uint id;
	private string host { get { return PlayerPrefs.GetString("server_web", "http://game-backend.example:10490"); } }

	public WebManager() {
	}

	public void Init(Action<ResponseInit> callback) {
		string url = host + "/billing/mahjong/";
        Dictionary<string, object> dict = new Dictionary<string, object> {
			{ "id", id++ },
			{ "cmd", "init" },
			{ "uid", MainSettings.DeviceUID },
			{ "coins", Mahjong.Model.Model.Values.Coins },
			{ "lives", Mahjong.Model.Model.Values.Lives },
            { "version", MainSettings.BundleVersion },
            { "acc_type", (int)Mahjong.Settings.Social.AuthType },
			{ "acc_id", Mahjong.Settings.Social.Id },
            { "ava_url", Mahjong.Settings.Social.Avatar },
			{ "username", Mahjong.Settings.Social.FirstName },

            { "device", "vernee thor" },
			{ "onesignal", String.Empty },
            { "region", "ru" }
		};

		Request request = new Request(url, Json.Serialize(dict));
		// Invoked by WaitForRequest with false on a stall or an error text, and true otherwise.
		request.callback = (bool result) => {
			if (callback != null) {
				ResponseInit response = null;
				if (result && request.www.text.Length > 0) {
					var json = Json.Deserialize(request.www.text) as Dictionary<string, object>;
					response = new ResponseInit(json);
				}
				callback(response);
			}
		};
		StartCoroutine(WaitForRequest(request));
	}

    public void Sync(string data, Action<ResponseSync> callback) {
        string url = host + "/sync/mahjong/";
        // The hash is computed over data followed by the device UID, in that order.
        Dictionary<string, object> dict = new Dictionary<string, object> {
			{ "uid", MainSettings.DeviceUID },
			{ "version", "1.0" },
			{ "data", data },
            { "hash", HashGenerator.ToString16(HashGenerator.Sha256.GetHash(data + MainSettings.DeviceUID))}
		};

        Request request = new Request(url, Json.Serialize(dict));
        request.callback = (bool result) => {
            if (callback != null) {
                ResponseSync response = null;
                if (result && request.www.text.Length > 0) {
                    var json = Json.Deserialize(request.www.text) as Dictionary<string, object>;
                    response = ResponseSync.Deserialize(json);
                }
                callback(response);
            }
        };
        StartCoroutine(WaitForRequest(request));
    }

    public void Unbind(Action<ResponseUnbind> callback) {
        string url = host + "/billing/mahjong/";
        Dictionary<string, object> dict = new Dictionary<string, object> {
			{ "id", id++ },
			{ "cmd", "unbind" },
			{ "uid", MainSettings.DeviceUID }
		};

        Request request = new Request(url, Json.Serialize(dict));
        // Unlike the other methods, the body is parsed even when no callback is given.
        request.callback = (bool result) => {
            ResponseUnbind response = null;
            if (result && request.www.text.Length > 0) {
                var json = Json.Deserialize(request.www.text) as Dictionary<string, object>;
                response = new ResponseUnbind(json);
            }
            if (callback != null) {
                callback(response);
            }
        };
        StartCoroutine(WaitForRequest(request));
    }

    public void Purchase(string receipt, Action<ResponseReceipt> callback) {
        string url = host + "/store/receipt/mahjong/";

        // receipt must be a JSON object with a Payload field; only that value is forwarded, and a
        // receipt that is not such an object throws here before any request starts.
        Dictionary<string, object> dict = new Dictionary<string, object> {
			{ "id", id++ },
			{ "cmd", "receipt" },
			{ "uid", MainSettings.DeviceUID },
            { "game", "mahjong" },
            { "store", "gp" },
			{ "receipt", (Json.Deserialize(receipt) as Dictionary<string, object>)["Payload"] }
		};

        Request request = new Request(url, Json.Serialize(dict));
        request.callback = (bool result) => {
            if (callback != null) {
                ResponseReceipt response = null;
                if (result && request.www.text.Length > 0) {
                    var json = Json.Deserialize(request.www.text) as Dictionary<string, object>;
                    response = new ResponseReceipt(json);
                }
                callback(response);
            }
        };
        StartCoroutine(WaitForRequest(request));
    }

    public void GetAround(Action<ResponseAround> callback) {
        string url = host + "/lb/mahjong/";
        Dictionary<string, object> dict = new Dictionary<string, object> {
			{ "id", id++ },
			{ "cmd", "get_around" },
			{ "uid", MainSettings.DeviceUID },
            { "count", 10 },
		};

        Request request = new Request(url, Json.Serialize(dict));
        request.callback = (bool result) => {
            if (callback != null) {
                ResponseAround response = null;
                if (result && request.www.text.Length > 0) {
                    var json = Json.Deserialize(request.www.text) as Dictionary<string, object>;
                    response = new ResponseAround(json);
                }
                callback(response);
            }
        };
        StartCoroutine(WaitForRequest(request));
    }

    /// <summary>
    /// The first instance becomes the shared one and survives scene loads; later instances do not
    /// replace it.
    /// </summary>
    private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}

	private IEnumerator WaitForRequest(Request request) {
        float time = 0;
        float lastProgress = 0;
        float maxTime = 3; //Максимальное время ожидания ответа
		while (!request.www.isDone) {
            if (request.www.progress == lastProgress) {
                if (time > maxTime) {
                    if (request.callback != null) {
                        request.callback(false);
                    }
                    request.www.Dispose();
                    yield break;
                }
                time += Time.deltaTime;
            } else {
                time = 0;
            }
            lastProgress = request.www.progress;
			yield return null;
		}

        Debug.Log("RESPONSE: \t" + request.www.text);
        if (request.callback != null) {
			request.callback(string.IsNullOrEmpty(request.www.error));
		}
        request.www.Dispose();
	}

	void OnDestroy() {
		Debug.Log("OnDestroy");
	}

	/// <summary>
	/// Holds one call: the constructor starts the transfer immediately, and the caller assigns
	/// callback afterwards.
	/// </summary>
	public class Request {
		public string url;
		public string body;
		public WWW www;
		public Action<bool> callback;

		public Request(string url, string body) {
			this.url = url;
			this.body = body;
            Debug.Log("REQUEST:  \t" + body + "\n\t"+ url);
			// Encoding.ASCII turns any non-ASCII character into '?', and passing a body makes WWW
			// send a POST.
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(this.body);
            this.www = new WWW(this.url, bytes);
		}
	}
}
