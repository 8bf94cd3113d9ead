// Stand-in for the AppsFlyer attribution SDK (global AppsFlyer class): init and each event are one
// Debug.Log line; the AppsFlyer id is a fixed stand-in.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    static string customerUserId;
    public static void setIsDebug(bool shouldEnable) { }
    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appleAppId) { }
    public static void setCustomerUserID(string id) => customerUserId = id;
    public static void init(string key) => Debug.Log("[AppsFlyer] init customer=" + customerUserId);
    public static string getAppsFlyerId() => "0000000000000-0000000000000000000";
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        => Debug.Log("[AppsFlyer] " + eventName + string.Concat(eventValues.Select(kv => " " + kv.Key + "=" + kv.Value)));
}
