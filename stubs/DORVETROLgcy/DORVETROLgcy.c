/*
 * Stand-in for the About box and language selector library DORVETROLgcy.dll. It is not that
 * library: Windows message boxes show the About strings that Main.ShowAboutBox fills and ask
 * whether to switch the program's language. Windows only.
 *
 * Build beside TalbeTor.exe (64-bit):
 *   x86_64-w64-mingw32-gcc -shared -o DORVETROLgcy.dll DORVETROLgcy.c -luser32
 */
#include <windows.h>

/* Main.structAboutBoxRes in src/TalbeTor/Main.xaml.cs */
typedef struct
{
    LPCWSTR ProductKey;
    LPCWSTR AboutResFile;
    INT32 LangID;
    LPCWSTR strOK;
    LPCWSTR strVersion;
    LPCWSTR strCopyRight;
    LPCWSTR strTitle;
    LPCWSTR strLogoURL;
    LPCWSTR strCredit1;
} ABOUTBOXRES;

static HHOOK hookOK = NULL;
static LPCWSTR textOK = NULL;

/* Gives the message box's button the caller's OK text once the box is activated. */
static LRESULT CALLBACK SetOKText(int nCode, WPARAM wParam, LPARAM lParam)
{
    if (nCode == HCBT_ACTIVATE)
    {
        SetDlgItemTextW((HWND)wParam, IDOK, textOK);
        UnhookWindowsHookEx(hookOK);
        hookOK = NULL;
        return 0;
    }
    return CallNextHookEx(hookOK, nCode, wParam, lParam);
}

__declspec(dllexport) void ShowAboutBox(HWND Hwnd, ABOUTBOXRES *structAbt)
{
    WCHAR text[2048];
    wsprintfW(text, L"%s\n\n%s\n%s\n\n%s", structAbt->strTitle, structAbt->strVersion,
              structAbt->strCopyRight, structAbt->strCredit1);
    textOK = structAbt->strOK;
    hookOK = SetWindowsHookExW(WH_CBT, SetOKText, NULL, GetCurrentThreadId());
    MessageBoxW(Hwnd, text, structAbt->strTitle, MB_OK);
    if (hookOK != NULL)
    {
        UnhookWindowsHookEx(hookOK);
        hookOK = NULL;
    }
}

__declspec(dllexport) INT32 LaunchResourceLanguageSelector(HWND Hwnd, LPCWSTR AppName)
{
    WCHAR text[512];
    wsprintfW(text, L"Switch the language of %s?", AppName);
    return (MessageBoxW(Hwnd, text, AppName, MB_YESNO | MB_ICONQUESTION) == IDYES) ? 1 : 0;
}
