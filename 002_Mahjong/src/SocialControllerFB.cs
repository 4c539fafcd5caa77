/*
 * Drives the login screen. It signs the player in or out through the Facebook SDK, or as a guest
 * through the web manager, and stores the resulting identity in the social settings. Start
 * initializes or activates the SDK, wires the message popup and labels the buttons from the
 * current auth type. A successful login fetches the profile, records it as a Facebook account,
 * leaves for the Lobby and re-inits the web session. Further helpers post screenshots, share
 * links, and send app requests and invites, logging results or reporting them through events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Mahjong;
using UnityEngine.UI;
using System.Collections;
using Mahjong.Model;
using Facebook.Unity;

public class SocialControllerFB : ViewManager
{
    // Awake function from Unity's MonoBehavior
    void Awake()
    {
        imageFore.gameObject.SetActive(true);
    }

    /// <summary>
    /// The one button toggles: bound to Facebook or VK it logs out, in every other auth state it
    /// starts a Facebook login.
    /// </summary>
    public void OnButtonVK(string message)
    {
        if (Mahjong.Settings.Social.AuthType == AuthType.Facebook || Mahjong.Settings.Social.AuthType == AuthType.Vkontakte)
            ClickLogout();
        else
            ClickLogin();
    }

    public void OnButtonGuest(string message)
    {
        // Guest mode is recorded before webManager.Init runs, and ClickEscape runs at once without
        // waiting for InitResponse.
        Mahjong.Settings.Social.AuthType = AuthType.Self;
        webManager.Init(InitResponse);
        ClickEscape();
    }

    void InitResponse(ResponseInit response)
    {
        // A null response leaves the stored name and the SendInit flag untouched.
        if(response != null)
        {
            Mahjong.Settings.Social.FirstName = response.username;
            Mahjong.Model.Model.Values.SendInit = true;
        }
    }

    public void OnButtonEscape()
    {
        ClickEscape();
    }

    void ClickLogin()
    {
        Debug.Log("ClickLogin ()");
        LogIn();
    }

    void ClickLogout()
    {
        Debug.Log("ClickLogout X");
        LogOut();
    }

    void ClickEscape()
    {
        SwitchScene("Lobby", Mahjong.Settings.View.TimeBlackoutSceneSwitching);
        SetFore(Mahjong.Settings.View.TimeBlackoutSceneSwitching, 1);
    }

    public event Action<object> OnProfileResult;
    public event Action<object> OnDeepLinkResult;
    public event Action<object> OnRequestResult;

    /// <summary>
    /// Read permissions requested on each Facebook login, from both LogIn and AppInvite.
    /// </summary>
    List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
    public WorldMessage message;

    public Text textButtonVk;
    public Text textButtonGuest;
    public WebManager webManager;
    public Button buttonVk;
    public Button buttonGuest;

    void Start()
    {
        SetFore(0.5f, 0);
        // FB.Init is called only while the SDK is uninitialized; otherwise only the activation
        // event is sent.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();

        }

        message.OnClick += Message_OnClick;
        textButtonGuest.text = TextManager.GetString("PlayGuest");

        SetButtonVkText();
    }

    /// <summary>
    /// Only Facebook and VK sessions hide the guest button; an unlisted auth type leaves its
    /// visibility unchanged and shows the raw enum value on the label.
    /// </summary>
    void SetButtonVkText()
    {
        switch (Mahjong.Settings.Social.AuthType)
        {
            case AuthType.Vkontakte:
                buttonGuest.gameObject.SetActive(false);
                textButtonVk.text = TextManager.GetString("LogoutVK");
                break;
            case AuthType.None:
            case AuthType.Self:
                buttonGuest.gameObject.SetActive(true);
                textButtonVk.text = TextManager.GetString("LoginFB");
                break;
            case AuthType.Facebook:
                buttonGuest.gameObject.SetActive(false);
                textButtonVk.text = TextManager.GetString("LogoutFB");
                break;
            default:
                textButtonVk.text = "Error: " + Mahjong.Settings.Social.AuthType;
                break;
        }
    }

    void Message_OnClick()
    {
        message.Hide();
    }

    void Update()
    {
        // Escape, which Unity also reports for the Android back key, leaves for the Lobby.
        if (Input.GetKeyDown(KeyCode.Escape))
            ClickEscape();
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    public void LogIn()
    {
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public void LogOut()
    {
        // Local identity is cleared and the button relabelled at once; the unbind reply later
        // overwrites FirstName and Avatar with the values it returns.
        FB.LogOut();

        Mahjong.Settings.Social.Id = string.Empty;
        Mahjong.Settings.Social.FirstName = string.Empty;
        Mahjong.Settings.Social.LastName = string.Empty;
        Mahjong.Settings.Social.Avatar = string.Empty;
        Mahjong.Settings.Social.AuthType = AuthType.None;

        SetButtonVkText();

        webManager.Unbind((ResponseUnbind response)=> {
            Mahjong.Settings.Social.FirstName = response.username;
            Mahjong.Settings.Social.Avatar = response.avatar;
        });
    }

    void AuthCallback(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn, not by the result object, so an already active login
        // also counts.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log(aToken.UserId);
            // Reveal the message text
            message.Show();
            // The popup stays up until Profile succeeds and hides it, or until the user clicks it.
            message.Message = TextManager.GetString("LoginSucces");
            SetButtonVkText();
            Profile();

        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    void Profile()
    {
        // Asks for the id, name, normal-size picture and up to 100 friend ids, but only the id,
        // name and picture URL are read back.
        FB.API("/me?fields=id,name,picture.type(normal),friends.limit(100).fields(id)", HttpMethod.GET, result => {
            Debug.Log("Profile result = " + result.RawResult);
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                var id = string.Empty;
                result.ResultDictionary.TryGetValue("id", out id);
                var name = string.Empty;
                result.ResultDictionary.TryGetValue("name", out name);

                string url = string.Empty;

                if (result.ResultDictionary.ContainsKey("picture"))
                {
                    // The picture URL is nested as picture.data.url and is unpacked here with
                    // casts.
                    var pic = (Dictionary<string, object>)result.ResultDictionary["picture"];
                    var pData = (Dictionary<string, object>)pic["data"];
                    url = (string)pData["url"];
                }

                Mahjong.Settings.Social.Id = id;
                Mahjong.Settings.Social.FirstName = name;
                Mahjong.Settings.Social.Avatar = url;
                // After the settings are written, the UI leaves for the Lobby, and
                // webManager.Init(null) starts the web session with no callback.
                Mahjong.Settings.Social.AuthType = AuthType.Facebook;

                ClickEscape();
                message.Hide();
                SetButtonVkText();
                webManager.Init(null);
            }
        });
    }

    private void DeepLink()
    {
        FB.Mobile.FetchDeferredAppLinkData(result => {
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                string tag = "?id=fb";

                // Everything after the first "?id=fb" in the target URL is passed on: for
                // ".../x?id=fb123", start points just past the tag and the payload is "123".
                if (!string.IsNullOrEmpty(result.TargetUrl) && result.TargetUrl.IndexOf(tag) > -1)
                {
                    var start = result.TargetUrl.IndexOf(tag) + tag.Length;
                    int length = result.TargetUrl.Length - start;
                    Debug.Log(result.TargetUrl.Substring(start, length));
                    OnDeepLinkResult(new object[] { result.TargetUrl.Substring(start, length) });
                }
            }
        });
    }

    public void AppInvite()
    {
        Debug.Log("App invite " + FB.IsLoggedIn);
        // When logged out, it logs in first; on success it fetches the profile, reads the deferred
        // deep-link data and calls itself again, taking the invite branch if the login holds.
        if (FB.IsLoggedIn)
        {
            FB.Mobile.AppInvite(new System.Uri(@"http://203.0.113.10:3000/invites/fb/spades/?id=fb" + AccessToken.CurrentAccessToken.UserId),
                new System.Uri(@"https://scontent.xx.fbcdn.net/t31.0-8/14976519_606184016234597_2985315058356721832_o.png"), result => {
                    Debug.Log(result.RawResult);
                });
        }
        else
        {
            FB.LogInWithReadPermissions(perms, result =>
            {
                Debug.Log(result.RawResult);
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    Profile();
                    DeepLink();

                    AppInvite();
                }
            });
        }
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    public void Share(string title, string description, string photoUrl)
    {
        FB.ShareLink(new System.Uri("https://fb.me/1807105449532333"), title, description, new System.Uri(photoUrl), result => {
            Debug.Log(result.Error);
            Debug.Log(result.RawResult);
        });
    }

    public void Feed()
    {
        StartCoroutine("ShareImageShot");
    }


    IEnumerator ShareImageShot()
    {
        // ReadPixels must run after rendering has finished, hence the wait for the end of the
        // frame.
        yield return new WaitForEndOfFrame();

        Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // Copies the whole screen into an RGB texture without mipmaps; the texture is destroyed
        // once encoded, so only the JPEG bytes are kept.
        snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        snap.Apply();
       
        byte[] screenshot = snap.EncodeToJPG();
        Destroy(snap);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
        wwwForm.AddField("message", "Screenshot from The Real King of Spades.");
        wwwForm.AddField("no_story", "true");

        // Runs two calls in a chain: upload the photo, then ask for its picture URL without a
        // redirect, and share a link that uses that URL as the photo.
        FB.API("me/photos", HttpMethod.POST, result => {
            Debug.Log(result.RawResult);
            if(string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                if (result.RawResult.Contains("id"))
                {
                    FB.API(result.ResultDictionary["id"]+ "/picture?redirect=false", HttpMethod.GET, res =>
                    {
                        Debug.Log(res.RawResult);

                        if (string.IsNullOrEmpty(res.Error) && !res.Cancelled)
                        {
                            Debug.Log(((Dictionary<string, object>)res.ResultDictionary["data"])["url"]);
                            string url = (string)((Dictionary<string, object>)res.ResultDictionary["data"])["url"];
                            Share("Victory!", "I have just won the game in The Real King of Spades.", url);
                        }
                    });
                }
        }, wwwForm);

        
    }

    public void Like()
    {
        // Joins a fixed game group through the SDK; the result is only logged.
        FB.GameGroupJoin("603164989869833", result => {
            Debug.Log(result.RawResult);
        });
    }

    public void Request(string objectId)
    {
        FB.AppRequest(message: "Please, give me an item!", filters: new[] { "app_users" }, title: "Request item", callback: result => {
            Debug.Log(result.RawResult);
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                // Reports the requested object id together with the recipients chosen in the
                // dialog.
                OnRequestResult(new object[] { objectId, result.To });
            }
        });
    }

    public void Send(string friendId)
    {
        // Sends a request addressed to one given friend id; the outcome is only logged.
        FB.AppRequest("Take it and make it!", new[] { friendId }, title: "Send item", callback: result => {
            Debug.Log(result.RawResult);
        });
    }
}
