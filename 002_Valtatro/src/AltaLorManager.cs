/*
 * Sends account and reward requests to a web API and reports each outcome through a Responder.
 * Every public request method creates a responder, attaches OnError and any state handler, starts
 * a coroutine and returns the responder at once. Get or Post then builds an HTTP request against
 * the configured host, and CallService waits for it, stores any returned cookies and turns the
 * reply into a success or an error result. Login, logout, user fetches and session-expiry errors
 * update the session singleton and raise this class's events. The host comes from the site setting
 * and the loaded config section, which is read again whenever Config reports a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using LitJson;

public class AltaLorManager : Singleton<AltaLorManager>
{

	public const string SiteAltaLor = "altalor";
	public const string SiteLandaZa = "landaza";

	private const string AltaLorConfigSectionKey = "altalor";
	private const string LandaZaConfigSectionKey = "landaza";
	/// <summary>
	/// Holds the API host: Start seeds its Url, it is passed to Config.LoadSection, and
	/// GetUrlFromPath reads it for every request.
	/// </summary>
	private AltaLorConfig config = new AltaLorConfig();
	

	public event AltaLorManagerEventHandler OnConfigChanged;
    public event EventHandler SessionExpired;
	public event EventHandler LoggedOut;
	public event EventHandler LoggedIn;

	/// <summary>
	/// Setting the site also saves the settings at once, but it does not reload the config section
	/// or change the host.
	/// </summary>
	public string Site {
		get{
			return Singleton<SettingsManager>.Instance.Settings.Site;
		}
		set{
			Singleton<SettingsManager>.Instance.Settings.Site = value;
			Singleton<SettingsManager>.Instance.Settings.Save();
		}
	}

	//Awake is called only once and before any of the Start functions
	void Awake () 
	{
		//force to altalor always
		Settings settings = Singleton<SettingsManager>.Instance.Settings;
		settings.Site = AltaLorManager.SiteAltaLor;
		
		// Makes sure the session object exists before any Start runs, because the request
		// callbacks write login state into it.
		AltaLorSession.Init();
	}
	
	//Start is called once everything has been initialized via Awake
	void Start()
	{
		Settings settings = Singleton<SettingsManager>.Instance.Settings;
		// The default host is chosen from the site before the section is loaded, and
		// AltaLorConfig.FromJson replaces Url only when the JSON has one.
		if(settings.Site == SiteLandaZa)
		{
			config.Url = AltaLorConfig.DEFAULT_URL_LANDAZA;
		}else{
			config.Url = AltaLorConfig.DEFAULT_URL_ALTALOR;
		}
		ReadConfigSection();
		// Subscribed after the first load, so each later config change reads the section again and
		// raises OnConfigChanged.
		Singleton<Config>.Instance.OnConfigChanged += OnAltaLorConfigChanged;
	}

	private void SetDefaultSite()
	{
		Settings settings = Singleton<SettingsManager>.Instance.Settings;
		// A Portuguese system language selects the other site and any other language the default
		// one; the choice is saved immediately.
		if(settings.Language == SystemLanguage.Portuguese)
		{
			settings.Site = SiteLandaZa;
		}else{
			settings.Site = SiteAltaLor;
		}
		Singleton<SettingsManager>.Instance.Settings.Save();
	}




	public Responder<Texture2D> LoadTexture(string url, int width, int height)
	{
		Responder<Texture2D> responder = new Responder<Texture2D>();
		// OnError goes on every responder here so that session expiry and logging happen whatever
		// the caller attaches. Handlers are attached before StartCoroutine because Unity runs the
		// coroutine up to its first yield inside that call.
		responder.Error += OnError;
		StartCoroutine(GetTexture(url, width, height, responder));
		return responder;
	}


	/* **************************** **
	 *          User Methods        *
	 * **************************** */

	public Responder<UserJson> Me()
	{
		Responder<UserJson> responder = new Responder<UserJson>();
		responder.Error += OnError;
		// On success the returned user is stored in the session singleton.
		responder.Success += UpdateUser;
		StartCoroutine(Get<UserJson>("user/me", new UserJson(), responder));
		return responder;
	}

	/* **************************** **
	 *          Auth Methods        *
	 * **************************** */

	public Responder<UserJson> Login(LoginJson loginJson)
	{
		Responder<UserJson> responder = new Responder<UserJson>();
		responder.Error += OnError;
		responder.Success += OnLogin;
		// The new UserJson is filled by FromJson on success and then handed to OnLogin.
		StartCoroutine(Post<UserJson>("auth/login", loginJson, new UserJson(), responder));
		return responder;
	}

	public Responder<ServiceResult> Logout()
	{
		Responder<ServiceResult> responder = new Responder<ServiceResult>();
		responder.Error += OnError;
		responder.Success += OnLogout;
		// Logout sends no body; on success it clears the login flag and raises LoggedOut.
		StartCoroutine(Post<ServiceResult>("auth/logout", null, new ServiceResult(), responder));
		return responder;
	}

	public Responder<ServiceResult> ForgotPassword(string email)
	{
		Responder<ServiceResult> responder = new Responder<ServiceResult>();
		responder.Error += OnError;
		// The email is wrapped in a StringJson so that Post can serialize it as the request body.
		StringJson stringJson = new StringJson();
		stringJson.Value = email;
		StartCoroutine(Post<ServiceResult>("auth/forgotpassword", stringJson, new ServiceResult(), responder));
		return responder;
	}

	/* **************************** **
	 *         Reward Methods       *
	 * **************************** */

	public Responder<ServiceResult> Redeem(string token)
	{
		Responder<ServiceResult> responder = new Responder<ServiceResult>();
		responder.Error += OnError;
		RewardTokenJson rewardTokenJson = new RewardTokenJson();
		rewardTokenJson.Token = token;
		// The signature hashes, through MD5Util, the current user's Id, the token and a fixed
		// suffix. A user must therefore already be stored by Me or Login, or reading Id has
		// nothing to read from.
		rewardTokenJson.Sig = MD5Util.Hash(Singleton<AltaLorSession>.Instance.User.Id + token + "REWARD_SIGNATURE_SECRET");
		StartCoroutine(Post<ServiceResult>("reward/redeem", rewardTokenJson, new ServiceResult(), responder));
		return responder;
	}
	
	/* **************************** **
	 *         Helper Methods       *
	 * **************************** */

	public string GetErrorMessage(int errorCode)
	{
		// Unknown codes, for example 999, keep this generic text; codes 301 and 400 map to the
		// same message.
		string errorMessage = "An error has occurred. Please try again later.";
		switch(errorCode)
		{
		case 1: 
			errorMessage = "An error has occurred. Please try again later.";
			break;
		case 2: 
			// Code 2 also makes OnError clear the login flag and raise SessionExpired.
			errorMessage = "Your session has expired.";
			break;
		case 100: 
			errorMessage = "Invalid parameter.";
			break;
		case 4: 
			// Code 4 is what both coroutines set when the request throws a transport exception.
			errorMessage = "Service is taking too long to respond. You might be offline.";
			break;
		case 5: 
			errorMessage = "You do not have the required permissions to complete this action.";
			break;
		case 301: 
			errorMessage = "Email not found.";
			break;
		case 302: 
			errorMessage = "Your account needs to be activated, please check your email.";
			break;
		case 303: 
			errorMessage = "Invalid password.";
			break;
		case 304: 
			errorMessage = "Too many login attempts.";
			break;
		case 305: 
			errorMessage = "Account is banned.";
			break;
		case 306: 
			errorMessage = "Account has been deactivated.";
			break;
		case 400: 
			errorMessage = "Email not found.";
			break;
		}
		return errorMessage;
	}


	/* **************************** **
	 *    Low level network calls   *
	 * **************************** */

	private IEnumerator GetTexture(string url, int width, int height, Responder<Texture2D> responder)
	{
		HTTP.Request request = new HTTP.Request("GET", url);
		// The cache is off, so each call downloads the image again.
		request.useCache = false;
		request.Send();
		while(!request.isDone)
		{
			// Polls once per frame instead of blocking the main thread.
			yield return new WaitForEndOfFrame();
		}
		if(request.exception != null)
		{
			ErrorResult errorResult = new ErrorResult();
			errorResult.Code = 4;
			errorResult.InternalMessage = "Network communication error: " + request.exception;
			responder.RespondError(errorResult);
			yield break;
		}
		// LoadImage resizes the texture to the decoded image, so width and height only set the
		// size it is created with.
		Texture2D texture = new Texture2D(width, height);
		texture.LoadImage(request.response.Bytes);
		responder.RespondSuccess(texture);
	}

	private IEnumerator Get<S> (string path, S successResult, Responder<S> responder) where S : JsonSerializable
	{
		// Get is not an iterator, so Command is set and the request is built as soon as it is
		// called; StartCoroutine steps through CallService's enumerator.
		responder.Command = path;
		string url = GetUrlFromPath(path);
		HTTP.Request request = new HTTP.Request("GET", url);
		request.useCache = false;
		request.enableCookies = true;
		return CallService<S> (request, successResult, responder);
	}

	private IEnumerator Post<S> (string path, JsonSerializable parameter, S successResult, Responder<S> responder) where S : JsonSerializable
	{
		responder.Command = path;
		responder.Parameter = parameter;
		
		string url = GetUrlFromPath(path);
		HTTP.Request request = new HTTP.Request("POST", url);
		// A null parameter, as in Logout, sends the POST without body text.
		if(parameter != null){
			request.Text = parameter.ToJson();
		}
		request.useCache = false;
		request.enableCookies = true;
		request.headers.Set("Content-type", "application/json");
		return CallService<S> (request, successResult, responder);
	}

	private IEnumerator CallService<S> (HTTP.Request request, S successResult, Responder<S> responder) where S : JsonSerializable
	{
		request.Send();
		while(!request.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		// A transport failure is reported as code 4, and the response is not examined.
		if(request.exception != null)
		{
			ErrorResult errorResult = new ErrorResult();
			errorResult.Code = 4;
			errorResult.InternalMessage = "Network communication error: " + request.exception;
			responder.RespondError(errorResult);
			yield break;
		}

		// Cookies are stored before the status is checked, so Set-Cookie headers on error replies
		// are kept as well.
		ProcessResponseCookies(request.response);
		if(request.response.IsOK)
		{
			string responseText = request.response.Text;
			JsonData data = new JsonData();
			// A body that is not valid JSON produces an ErrorResult with its default fields.
			try{ 
				data = JsonMapper.ToObject(responseText);
			}catch(Exception){
				ErrorResult errorResult = new ErrorResult();
				responder.RespondError(errorResult);
				yield break;
			}
			// When success is false, the whole body is read into an ErrorResult; otherwise it is
			// read into the caller-supplied result object.
			if(data["success"] != null && !((bool) data["success"]))
			{
				ErrorResult errorResult = new ErrorResult();
				errorResult.FromJson(responseText);
				responder.RespondError(errorResult);
				yield break;
			}else{
				successResult.FromJson(responseText);
				responder.RespondSuccess(successResult);
			}
		}else{
			// For a non-OK HTTP status, the status message is logged and code 1 is reported.
			Debug.LogError(request.response.message);
			ErrorResult error = new ErrorResult();
			error.Code = 1;
			responder.RespondError(error);
		}
	}

	private string GetUrlFromPath(string path)
	{
		return "https://" + config.Url + "/" + path;
	}

	private void ProcessResponseCookies(HTTP.Response response)
	{
		// Each Set-Cookie header is split on semicolons. Recognized attributes fill cookie fields,
		// and the first unrecognized pair becomes the name and value. For example, sid=abc;
		// Path=/; HttpOnly gives name sid, value abc and path /, while HttpOnly is ignored because
		// a name is already set.
		foreach(string cookieString in response.headers.GetAll("Set-Cookie"))
		{
			string name = null;
			string value = null;
			string path = null;
			string domain = null;
			bool secure = false;
			bool expireDateFound = false;
			DateTime expireDate = DateTime.Now;
			foreach(string valuePair in cookieString.Split(';'))
			{
				// Splitting into at most two parts keeps any later = inside the value; only the
				// attribute name is trimmed.
				string[] cookieValueArray = valuePair.Split(new char[] { '=' }, 2);
				string attribute = cookieValueArray[0].Trim();
				string attributeValue = null;
				if(cookieValueArray.Length > 1)
				{
					attributeValue = cookieValueArray[1];
				}
				if(attribute == "Path")
				{
					path = attributeValue;
				}
				else if(attribute == "Domain")
				{
					// A bare domain gets a leading dot so the cookie also matches subdomains.
					if(attributeValue == "altalor.com")
					{
						attributeValue = ".altalor.com";
					}
					domain = attributeValue;
				}
				else if(attribute == "Expires")
				{
					expireDate = DateTime.Parse(attributeValue);
					expireDateFound = true;
				}
				else if(attribute == "Secure")
				{
					// Secure with no value yields null, which counts as true; only an explicit
					// false turns it off.
					secure = attributeValue != "false";
				}
				else
				{
					if(name == null)
					{
						name = attribute;
						value = attributeValue;
					}
				}
			}
			Cookie cookie = new Cookie(name, value, path, domain);
			if(expireDateFound)
			{
				cookie.Expires = expireDate;
			}
			if(secure)
			{
				cookie.Secure = true;
			}
			// Added to the static cookie collection on HTTP.Request.
			HTTP.Request.cookies.Add(cookie);
		}
	}

	private void ReadConfigSection()
	{
		// The section key follows the site setting, matching the host choice Start made.
		string configSectionKey = AltaLorManager.AltaLorConfigSectionKey;	
		Settings settings = Singleton<SettingsManager>.Instance.Settings;
		if(settings.Site == SiteLandaZa)
		{
			configSectionKey = AltaLorManager.LandaZaConfigSectionKey;
		}
		Singleton<Config>.Instance.LoadSection(configSectionKey, config);
		if (OnConfigChanged != null) 
		{
			// Listeners are notified only after the section has been loaded into config.
			OnConfigChanged ();
		}
	}

	private void OnError(ErrorResult error)
	{
		// Code 2 means the server rejected the session, so the login flag is cleared and
		// SessionExpired is raised before the warning is logged.
		if(error.Code == 2)
		{
			Singleton<AltaLorSession>.Instance.LoggedIn = false;
			if (SessionExpired != null) 
			{
				SessionExpired (this, System.EventArgs.Empty);
			}
		}
		Debug.LogWarning("Service Error. Code: " + error.Code + " Message:" + error.InternalMessage + " Stack: " + error.StackTrace + ".");
	}

	private void OnLogin(UserJson user)
	{
		// The flag is set and the user stored before LoggedIn fires, so listeners see both.
		Singleton<AltaLorSession>.Instance.LoggedIn = true;
		UpdateUser(user);
		if (LoggedIn != null) 
		{
			LoggedIn (this, System.EventArgs.Empty);
		}
	}

	private void OnLogout(ServiceResult result)
	{
		Singleton<AltaLorSession>.Instance.LoggedIn = false;
		if (LoggedOut != null) 
		{
			LoggedOut (this, System.EventArgs.Empty);
		}
	}

	private void UpdateUser(UserJson user)
	{
		Singleton<AltaLorSession>.Instance.User = user;
	}

	private void OnAltaLorConfigChanged()
	{
		ReadConfigSection();
	}

}
