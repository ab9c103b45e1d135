/*
 * Stand-in for the software update client library CTSUSDKu.dll. It is not the update client: it
 * reports the client as present, so the Update menu is enabled, checks the application info that
 * src/SoftwareUpdate.cs passes and finds no update for that application. Windows only.
 *
 * Build beside TalbeTor.exe (64-bit): x86_64-w64-mingw32-gcc -shared -o CTSUSDKu.dll CTSUSDKu.c
 */
#include <windows.h>

/* tagCTSUSDKRESULT in src/CTSUSDK.cs */
#define CTSUSDK_ERROR_NONE 0
#define CTSUSDK_ERROR_INVALID_PARAM 2

/* tagCTSUSDKAPPINFO in src/CTSUSDK.cs */
typedef struct
{
    DWORD dwSize;
    LPCWSTR lpszWebSiteCode;
    LPCWSTR lpszRootRegKey;
    LPCWSTR lpszAppName;
    DWORD dwAppLangID;
    LPCWSTR lpszAppTitle;
} CTSUSDKAPPINFO;

__declspec(dllexport) int CTCheckClientExist(void)
{
    return CTSUSDK_ERROR_NONE;
}

__declspec(dllexport) int CTCheckUpdateForSingleApp(CTSUSDKAPPINFO *SUInfo)
{
    if (SUInfo == NULL || SUInfo->dwSize != sizeof(CTSUSDKAPPINFO)
        || SUInfo->lpszAppName == NULL || SUInfo->lpszAppName[0] == 0)
    {
        return CTSUSDK_ERROR_INVALID_PARAM;
    }
    /* No update is known for any application. */
    return CTSUSDK_ERROR_NONE;
}
