/*
 * Helpers without WPF types: the command-line keys, the program's own registry values in HKLM and
 * HKCU, and a command-line splitter for the Run entry that GetRunAtStartup checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

namespace TalbeTor
{
    internal static class Util
    {
        public const String CmdLineEpID = "/epid";
        public const String CmdLineSpkMode = "/spkmode";
        public const String CmdLineSpeaker = "/speaker";

        private const String RegistryPath = @"SOFTWARE\TalbeTor";

        /// <summary>
        /// The string value under the program's key in HKLM, or "" when key or value is missing.
        /// </summary>
        public static String GetHKLMRegistryKey(String AName)
        {
            return GetRegistryKey(Registry.LocalMachine, AName);
        }

        /// <summary>
        /// The string value under the program's key in HKCU, or "" when key or value is missing.
        /// </summary>
        public static String GetCurrentUserRegistryKey(String AName)
        {
            return GetRegistryKey(Registry.CurrentUser, AName);
        }

        /// <summary>
        /// Writes the value under the program's key in HKCU, creating the key when it is missing.
        /// </summary>
        public static void SetCurrentUserRegistryKey(String AName, String AValue)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                rk.SetValue(AName, AValue);
            }
        }

        private static String GetRegistryKey(RegistryKey ARoot, String AName)
        {
            using (RegistryKey rk = ARoot.OpenSubKey(RegistryPath))
            {
                Object Value = (rk == null) ? null : rk.GetValue(AName);
                return (Value == null) ? "" : Value.ToString();
            }
        }

        /// <summary>
        /// Splits a command line as Windows does: spaces separate the arguments, and double quotes
        /// group text with spaces into one argument and are removed.
        /// </summary>
        public static String[] ParseCmdlineStr(String ACmdLine)
        {
            List<String> listArgs = new List<String>();
            StringBuilder sbArg = new StringBuilder();
            Boolean bInQuotes = false;
            Boolean bHasArg = false;
            foreach (Char c in ACmdLine)
            {
                if (c == '"')
                {
                    bInQuotes = !bInQuotes;
                    bHasArg = true;
                }
                else if (Char.IsWhiteSpace(c) && !bInQuotes)
                {
                    if (bHasArg)
                    {
                        listArgs.Add(sbArg.ToString());
                        sbArg.Clear();
                        bHasArg = false;
                    }
                }
                else
                {
                    sbArg.Append(c);
                    bHasArg = true;
                }
            }
            if (bHasArg)
            {
                listArgs.Add(sbArg.ToString());
            }
            return listArgs.ToArray();
        }
    }
}
