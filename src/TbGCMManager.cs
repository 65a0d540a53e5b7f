/*
 * Registers the device for push messages through the GCM plugin and reports the token to a web
 * endpoint. Awake builds a device description, hooks logging callbacks and calls Register. The
 * registered callback stores the token and starts SendToken, which posts it and records the sent
 * token in PlayerPrefs under a per-scene key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbGCMManager : MonoBehaviour
{
	public string		m_strTokenReceiverURL;

	private string		m_strToken;
	private string		m_strID;
	private string		m_strSendResult;

	public string SENDER_ID;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public static bool	IsRegistered = false;

	void Awake()
	{
		// This has to run before Register, because SendToken, started from the registered
		// callback, reads this per-scene key.
		ms_strRegisterPreferenceName = "GCMRegister_ID_" + Application.loadedLevelName;
		if (Application.platform == RuntimePlatform.Android)
		{
			m_strID = SystemInfo.deviceName + SystemInfo.deviceModel + "(" + GetAndroidVersionNumber(SystemInfo.operatingSystem) + ", " + System.TimeZone.CurrentTimeZone.StandardName + ")";
		}
		else
		{
			m_strID = SystemInfo.deviceName + SystemInfo.deviceModel + "(" + SystemInfo.operatingSystem + ", " + System.TimeZone.CurrentTimeZone.StandardName + ")";
		}

		GCM.Initialize();

		GCM.SetErrorCallback((string errorId) => {
			Debug.Log("Error!!! " + errorId);
		});

		GCM.SetMessageCallback((Dictionary<string, object> table) => {
			Debug.Log("Message!!! " + table.ToString());
		});

		GCM.SetRegisteredCallback((string registrationId) => {
			Debug.Log("Registered!!! " + registrationId);

			m_strToken = registrationId;

			StartCoroutine(SendToken());
		});

		GCM.SetUnregisteredCallback((string registrationId) => {
			Debug.Log("Unregistered!!! " + registrationId);
		});

		GCM.SetDeleteMessagesCallback((int total) => {
			Debug.Log("DeleteMessages!!! " + total);
		});

		GCM.Register(SENDER_ID);
	}

	static string ms_strRegisterPreferenceName = "GCMRegister_ID_";
	IEnumerator SendToken()
	{
		if (string.IsNullOrEmpty(m_strTokenReceiverURL)) yield break;

		string strRegIDTemp = PlayerPrefs.GetString(ms_strRegisterPreferenceName);
		// A stored token equal to the new one counts as already sent; a missing or different one
		// is posted again.
		if (!string.IsNullOrEmpty(strRegIDTemp) && strRegIDTemp.CompareTo(m_strToken) == 0)
		{
			Debug.Log("already registered: " + m_strToken);
			yield break;
		}

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("token", m_strToken);
		wwwForm.AddField("param", m_strID);

		// Scenes other than these four send no app field.
		if (Application.loadedLevelName.CompareTo("English") == 0) wwwForm.AddField("app", "alice_en");
		else if (Application.loadedLevelName.CompareTo("lite-English") == 0) wwwForm.AddField("app", "alice_en_lite");
		else if (Application.loadedLevelName.CompareTo("Korean") == 0) wwwForm.AddField("app", "alice_ko");
		else if (Application.loadedLevelName.CompareTo("lite-Korean") == 0) wwwForm.AddField("app", "alice_ko_lite");

		if (Application.platform == RuntimePlatform.Android)
		{
			wwwForm.AddField("os", "ANDROID");
		}

		using (WWW www = new WWW(m_strTokenReceiverURL, wwwForm))
		{
			yield return www;

			// Only a successful request records the token, so a failed post is tried again on the
			// next registered callback.
			if (www.error == null)
			{
				m_strSendResult = www.text;
				Debug.Log("Send Token Success(" + www.text + ")");

				PlayerPrefs.SetString(ms_strRegisterPreferenceName, m_strToken);
			}
		}
	}

	/// <summary>
	/// Returns the first run of digits that contains a dot and is ended by a character that is
	/// neither a digit nor a dot. For example, "Android OS 4.4.2 / API-19" gives "4.4.2". A digit
	/// run broken by another character before any dot is dropped. If the string ends inside the
	/// run, as in "Android 4.4", the empty string is returned.
	/// </summary>
	string GetAndroidVersionNumber(string strOSInfo)
	{
		int begin = -1;
		string strTemp = string.Empty;
		bool dot = false;

		for (int i = 0; i < strOSInfo.Length; i++)
		{
			char ch = strOSInfo[i];
			if (begin < 0)
			{
				if (char.IsDigit(ch))
				{
					begin = i;
				}
			}
			else if (dot)
			{
				if (!(char.IsDigit(ch) || (ch == '.')))
				{
					strTemp = strOSInfo.Substring(begin, i - begin);
					return strTemp;
				}
			}
			else
			{
				if (ch == '.')
				{
					dot = true;
				}
				else if (!char.IsDigit(ch))
				{
					begin = -1;
				}
			}
		}

		return strTemp;
	}
}
