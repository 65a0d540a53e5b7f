// Stand-in for the GCM push plug-in's GCM: no push service is rebuilt. Register raises the registered callback at once with
// this device's registration id; the other callbacks are held and never raised.
using System;
using System.Collections.Generic;

public static class GCM
{
	static Action<string> s_onError;
	static Action<Dictionary<string, object>> s_onMessage;
	static Action<string> s_onRegistered;
	static Action<string> s_onUnregistered;
	static Action<int> s_onDeleteMessages;

	/// <summary>The stand-in's own (not the plug-in's): the registration id of this device. The host may set it; when it is
	/// null the id is derived from the sender ids, so every start of the player gets the same one.</summary>
	public static string DeviceRegistrationId;

	public static void Initialize()
	{
	}

	public static void SetErrorCallback(Action<string> callback) { s_onError = callback; }
	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { s_onMessage = callback; }
	public static void SetRegisteredCallback(Action<string> callback) { s_onRegistered = callback; }
	public static void SetUnregisteredCallback(Action<string> callback) { s_onUnregistered = callback; }
	public static void SetDeleteMessagesCallback(Action<int> callback) { s_onDeleteMessages = callback; }

	public static void Register(params string[] senderIds)
	{
		string id = DeviceRegistrationId ?? "stand-in-registration-" + string.Join(",", senderIds ?? new string[0]);
		if (s_onRegistered != null) s_onRegistered(id);
	}
}
