/*
 * Declares a result-code enum, numbered from zero in declared order, and an app-information struct
 * whose four string fields marshal as pointers to null-terminated UTF-16 text.
 */
using System.Runtime.InteropServices;

public enum tagCTSUSDKRESULT
{
    CTSUSDK_ERROR_NONE,
    CTSUSDK_ERROR_INCOMPATIBLE,
    CTSUSDK_ERROR_INVALID_PARAM,
    CTSUSDK_ERROR_REGISTRY_CORRUPT,
    CTSUSDK_ERROR_NO_CLIENT,
    CTSUSDK_ERROR_LAUNCH_FAIL
}

public struct tagCTSUSDKAPPINFO
{
    public uint dwSize;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string lpszWebSiteCode;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string lpszRootRegKey;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string lpszAppName;
    public uint dwAppLangID;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string lpszAppTitle;
}
