/*
 * Tests for Util's command-line splitter and its registry helpers; one test writes to the current
 * user's real key and restores the value afterwards.
 */
using System;
using Microsoft.Win32;
using TalbeTor;
using Xunit;

public class UtilTests
{
    [Fact]
    public void ParseCmdlineStr_SplitsTheRunEntryLikeWindows()
    {
        Assert.Equal(new[] { @"C:\Program Files\TalbeTor\TalbeTor.exe", "/r" },
                     Util.ParseCmdlineStr("\"C:\\Program Files\\TalbeTor\\TalbeTor.exe\" /r"));
        // Runs of spaces collapse and outer spaces give nothing, but "" still yields one empty
        // argument, because a quote sets bHasArg.
        Assert.Equal(new[] { "TalbeTor.exe", "/r", "" }, Util.ParseCmdlineStr("  TalbeTor.exe   /r \"\" "));
    }

    [Fact]
    public void CurrentUserRegistry_RoundTripsTheRunAtStartupFlag()
    {
        // A missing value also reads as "", so the finally block deletes the value instead of
        // writing it back.
        String Previous = Util.GetCurrentUserRegistryKey("DoNotRunAtStartup");
        try
        {
            Util.SetCurrentUserRegistryKey("DoNotRunAtStartup", "1");
            Assert.Equal("1", Util.GetCurrentUserRegistryKey("DoNotRunAtStartup"));
            Util.SetCurrentUserRegistryKey("DoNotRunAtStartup", "0");
            Assert.Equal("0", Util.GetCurrentUserRegistryKey("DoNotRunAtStartup"));
        }
        finally
        {
            if (Previous != "")
            {
                Util.SetCurrentUserRegistryKey("DoNotRunAtStartup", Previous);
            }
            else
            {
                // The Set calls above created the key, so it opens here with write access.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\TalbeTor", true))
                {
                    rk.DeleteValue("DoNotRunAtStartup", false);
                }
            }
        }
    }

    [Fact]
    public void RegistryReads_GiveEmptyTextForMissingValues()
    {
        Assert.Equal("", Util.GetCurrentUserRegistryKey("NoSuchValue"));
        Assert.Equal("", Util.GetHKLMRegistryKey("NoSuchValue"));
    }
}
