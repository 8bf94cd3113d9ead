/*
 * Declares shared definitions with no behaviour of their own: three empty marker attributes for
 * methods, a four-level context priority enum, and a static table of integer error codes. The
 * attributes carry no data, so code that finds them can only check whether a method has them. The
 * enum and the constants are plain values, and their meaning comes from whatever code compares or
 * reports them. The error codes fall into three numeric blocks by name prefix: LAUNCH_ names in
 * 9001 to 9021, SERVICE_ names in 8001 to 8010, and the rest in 7001 to 7027.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Security;


/// <summary>
/// Each of the three attributes may be placed only on methods, and AllowMultiple = false makes the
/// compiler reject a second copy of the same attribute on one method.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public sealed class UITestAttribute : Attribute { }

[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple=false)]
public sealed class UISetUpAttribute : Attribute { }

[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple=false)]
public sealed class UITearDownAttribute : Attribute { }


/// <summary>
/// The values are set explicitly, so casting to int gives 0 to 3 and numeric comparisons stay the
/// same even if the members are reordered.
/// </summary>
public enum ContextPriority
{
    PRELOADER = 0,
    MODAL     = 1,
    INTERNAL  = 2,
    SCENE     = 3
}

/// <summary>
/// Each value is const, so it is copied into calling code at compile time, and changing a number
/// needs those callers rebuilt; no two codes share a value.
/// </summary>
public static class ErrorCode
{
    public const int LAUNCH_CONFIGSERVICE_UPDATEGLOBALSETTINGS = 9001;
    public const int LAUNCH_LANGUAGESERVICE_UPDATELANGUAGES = 9002;
    public const int LAUNCH_SERVERSTRINGSERVICE_FIXSERVERSTRINGS = 9003;
    public const int LAUNCH_PUZZLESERVICE_UPDATEMUNDOSRESUMO = 9004;
    public const int LAUNCH_COUNTRYSERVICE_UPDATECOUNTRIES = 9005;
    public const int LAUNCH_PUZZLESERVICE_FIXGETPRIMEIROMUNDO = 9006;
    public const int LAUNCH_PLAYERSERVICE_FIXLOCALWITHFIRSTLOGIN = 9007;
    public const int LAUNCH_PLAYERSERVICE_APPABERTO = 9008;
    public const int LAUNCH_DNASERVICE_UPDATE = 9009;
    public const int LAUNCH_ACHIEVEMENTSERVICE_UPDATE = 9010;
    public const int LAUNCH_PRODUCTSERVICE_UPDATEPRODUCTS = 9011;
    public const int LAUNCH_USERDEFAULTSSERVICE_UPDATEVERSION = 9012;
    public const int LAUNCH_PROMOSERVICE_UPDATE = 9013;
    public const int LAUNCH_GDPRSERVICE_UPDATE = 9014;
    public const int LAUNCH_GDPRSERVICE_ACCEPT = 9015;
    public const int LAUNCH_GRUPOABSERVICE_UPDATE = 9016;
    public const int LAUNCH_USERDEFAULTSSERVICE_FIX_VALUES = 9017;
    public const int LAUNCH_HOMETEMATICASERVICE_UPDATE = 9018;
    public const int LAUNCH_PLAYERSERVICE_GET_PUZZLE_SETTINGS = 9019;
    public const int LAUNCH_GDPRSERVICE_CONSENT_MODAL = 9020;
    public const int LAUNCH_ANALYTICS_INIT = 9021;
    /// <summary>
    /// Codes in this block run without gaps from 8001 to 8010.
    /// </summary>
    public const int SERVICE_FACEBOOK_LOGINGETUSERDATA = 8001;
    public const int SERVICE_FACEBOOK_LOGIN = 8002;
    public const int SERVICE_FACEBOOK_GETUSERDATA_RESOLVEHOST = 8003;
    public const int SERVICE_FACEBOOK_SHARELINK = 8004;
    public const int SERVICE_FACEBOOK_APPINVITE = 8005;
    public const int SERVICE_FACEBOOK_LOGOUT_PLAYERLOGIN = 8006;
    public const int SERVICE_FACEBOOK_APPINVITE2 = 8007;
    public const int SERVICE_FACEBOOK_APPINVITE3 = 8008;
    public const int SERVICE_FACEBOOK_APPINVITE4 = 8009;
    public const int SERVICE_SHARE_APPINVITE = 8010;
    /// <summary>
    /// This block runs without gaps to 7027 at the end of the class.
    /// </summary>
    public const int ACHIEVEMENT_CONTROLLER_ONCLAIMREWARD = 7001;
    public const int DAILYTAB_ONCLAIMREWARD = 7002;
    public const int MAPSCENE_LOADWORLD = 7003;
    public const int MAPSCENE_ASSETBUNDLELOAD = 7004;
    public const int RESETPROGRESSMODAL_RESETPROGRESS = 7005;
    public const int PUZZLEPACKCOLL_NOCOLLECTIONS = 7006;
    public const int PUZZLEPACK_NULLPACK = 7007;
    public const int SETTINGS_FBLOGOUT_NOINTERNET = 7008;
    public const int SHOPMENU_FACEBOOKLOGIN = 7009;
    public const int SHOPMENU_FACEBOOKINVITE = 7010;
    public const int SHOPMENU_FACEBOOKSHARE = 7011;
    public const int MAPSCENE_ASSETBUNDLE_UNABLETOBUILDMAP = 7012;
    public const int FACEBOOKSPECIAL_LOGIN = 7013;
    public const int CLAIM_REWARD_PUZZLE_COMPLETE = 7014;
    public const int CLAIM_REWARD_PUZZLE_START = 7015;
    public const int CLAIM_REWARD_INVITE = 7016;
    public const int CLAIM_REWARD_INVITED = 7017;
    public const int CLAIM_REWARD_DAILY = 7018;
    public const int CLAIM_REWARD_DDR = 7019;
    public const int CLAIM_REWARD_FREE_TOKENS = 7020;
    public const int SETTINGS_COUNTRY_NOINTERNET = 7021;
    public const int SETTINGS_LANGUAGE_NOINTERNET = 7022;
    public const int SETTINGS_HARDMODE_NOINTERNET = 7023;
    public const int SETTINGS_GET_MUNDO = 7024;
    public const int FREERWD_BTNCLICK_NOINTERNET = 7025;
    public const int MODALSUB_BUYPRODUCT_NOINTERNET = 7026;
    public const int MODALFREETRIAL_PURCHASE_NOINTERNET = 7027;
}
