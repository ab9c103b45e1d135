/*
 * Declares native entry points that check for the update client and query one application's
 * updates.
 */
using System.Runtime.InteropServices;

internal class SoftwareUpdate
{
    [DllImport("CTSUSDKu.dll")]
    public static extern tagCTSUSDKRESULT CTCheckClientExist();

    [DllImport("CTSUSDKu.dll")]
    public static extern tagCTSUSDKRESULT CTCheckUpdateForSingleApp(ref tagCTSUSDKAPPINFO SUInfo);
}
