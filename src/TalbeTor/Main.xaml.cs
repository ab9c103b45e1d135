/*
 * Drives a WPF window that reads and writes audio effect settings through CTSetAPO. One power
 * checkbox switches four effects together, a slider sets the crystalizer level, and left and right
 * buttons cycle the speaker mode with animated transitions. On load the window either applies
 * command-line settings and hides, or initializes the device with its window handle, registers a
 * callback and pulls each effect's state into the controls. The AppLvlUpdateUI flag separates the
 * two directions of flow: while it is set, the Set* methods called with UpdateUI false skip device
 * writes, so refreshing controls from the device never echoes back. Closing may hide the window
 * instead of exiting, and an .ini file beside the executable both sets that choice and turns on a
 * test mode that tolerates device failures.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Interop;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;

namespace TalbeTor
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Marshalled by reference to the native ShowAboutBox with sequential layout and Unicode
        /// strings, so the field order and types here must stay as they are; ShowAboutBox() fills
        /// every field before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct structAboutBoxRes
        {
            [MarshalAs(UnmanagedType.LPWStr)]public String ProductKey;
            [MarshalAs(UnmanagedType.LPWStr)]public String AboutResFile;
            public Int32 LangID;

            [MarshalAs(UnmanagedType.LPWStr)]public String strOK;
            [MarshalAs(UnmanagedType.LPWStr)]public String strVersion;
            [MarshalAs(UnmanagedType.LPWStr)]public String strCopyRight;
            [MarshalAs(UnmanagedType.LPWStr)]public String strTitle;
            [MarshalAs(UnmanagedType.LPWStr)]public String strLogoURL;
            [MarshalAs(UnmanagedType.LPWStr)]public String strCredit1;
        }
        #region Variables
        /// <summary>
        /// Set in OnLoaded to whether the executable's .ini file exists. While true, failed effect
        /// reads still count as available, a failed device init does not close the window, and an
        /// empty speaker list is filled with all three modes.
        /// </summary>
        private Boolean IsDebugTest = false;
        /// <summary>
        /// Set when the user declines device selection for an unsupported device, or when a device
        /// event arrives while the window is minimized or hidden. OnWindowStateChanged and ShowApp
        /// rerun InitializeAllControls while it is true, and only a supported device clears it
        /// again.
        /// </summary>
        private Boolean DelayDeviceInit;                    // Delay device init if no devices found
        private Boolean IsDORVETROMasterEnable = true;           // Keep track of DORVETRO main power button
        private Grid CurrentSpkImgGrid = null;
        private Grid CurrentSpkLabelGrid = null;
        /// <summary>
        /// While true, Set* calls with UpdateUI false and SetSpeakerMode(false) skip writing to the
        /// device, so control changes made while loading device state are not sent back. It stays
        /// true after a device event that was deferred, until InitializeAllControls runs.
        /// </summary>
        private Boolean AppLvlUpdateUI = false;             // Used to check if we are in AppLvlSettingChnaged state, the UI change effect is different during that state
        /// <summary>
        /// True only after CTSetAPO.Init succeeded. Every device call in this class checks it
        /// first, and OnClosed calls UnInit only when it is set.
        /// </summary>
        private Boolean DllInitSuccess = false;
        /// <summary>
        /// Stays empty unless ShowUpgradeLink finds an upgrade query in the registry;
        /// LaunchUpgradeWebPage does nothing while it is empty.
        /// </summary>
        private String strUpgradeLink = "";
        private UInt32 AppLang = 1033;  // Init with English and then switch to selected language as soon as possible
        /// <summary>
        /// Full path of the executable's .ini file, set in OnLoaded. Its presence alone turns on
        /// IsDebugTest, and it is also read for the close behaviour.
        /// </summary>
        private String iniFile;
        /// <summary>
        /// OnLoaded overwrites this from the .ini file, and InitializeCTSetAPO forces it true on a
        /// fatal startup failure. While it is false, OnClosing hides the window instead of letting
        /// it close.
        /// </summary>
        private Boolean CanCloseApp = true;                 // Default we can quit completed

        #region EffList Group Data
        /// <summary>
        /// Holds the power checkbox's enabled state saved by EnableMenuButtons(false, true), so
        /// that EnableMenuButtons(true, true) can put it back.
        /// </summary>
        private Boolean IsPowerBtnEnabled;
        private Boolean bCrystalizer;
        private Boolean bXBass;
        private Double nCrystalizer;
        private Boolean bSimpleSurround;
        /// <summary>
        /// Snapshot of the effect flags and crystalizer level, taken by RestoreAllValues(false)
        /// before everything is switched off and written back by RestoreAllValues(true).
        /// </summary>
        private Boolean bCrystalizerDORVETRO = false;
        private Boolean bXBassDORVETRO = false;
        private Double nCrystalizerDORVETRO = 0;
        private Boolean bSimpleSurroundDORVETRO = false;
        /// <summary>
        /// The Default button inside the slider's template, found in OnLoaded. Its Tag holds the
        /// device's default crystalizer level, set by SetCrystalizer(true).
        /// </summary>
        Button btnSliderCrystalizer;
        /// <summary>
        /// The navigation button that started the last speaker animation; focus returns to it when
        /// the animation completes.
        /// </summary>
        Button btnCurrentSpkNav;
        #endregion

        private String spkExternal;
        private String spkBuildIn;
        private String spkHeadphones;
        /// <summary>
        /// Localized names of the speaker modes the device reports, in the order the device
        /// enumerates them. Modes are identified by comparing these strings, so the three resource
        /// strings must differ from each other for the mappings below to work.
        /// </summary>
        private List<String> listSpeakerMode;
        /// <summary>
        /// Index into listSpeakerMode of the shown mode, or -1 when none matches. Navigation wraps
        /// it around the list, and SpeakerNavigation_Completed writes the mode it points to.
        /// </summary>
        private Int32 nSelSpeaker;

        private String sAppName;
        /// <summary>
        /// Set by ShowAsCmdLine before Show, so that OnLoaded applies the command-line settings and
        /// hides instead of building the UI.
        /// </summary>
        private Boolean RunAsCmdLine = false;

        /// <summary>
        /// Created in OnLoaded for the interactive path, or in SetCommandlineDORVETROMode for the
        /// command-line path; only one of them runs per window.
        /// </summary>
        private CTSetAPO mCTSetAPO = null;

        #region Registry
        /// <summary>
        /// The return buffer is declared as a string; GetIniFileString passes a preallocated
        /// 1024-character string for it and reads the result back from that string.
        /// </summary>
        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(
            string     lpAppName,
            string     lpKeyName,
            string     lpDefault,
            string     lpReturnString,
            int        nSize,
            string     lpFilename);
        #endregion

        #region About Box
        /// <summary>
        /// The struct goes by reference, so every string field must be filled before the call;
        /// ShowAboutBox() sets each one, using an empty logo string.
        /// </summary>
        [DllImport("DORVETROLgcy.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void ShowAboutBox(System.IntPtr Hwnd, ref structAboutBoxRes structAbt);
        #endregion

        #region CT
        [DllImport("DORVETROLgcy.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Int32 LaunchResourceLanguageSelector(IntPtr Hwnd, [MarshalAs(UnmanagedType.LPWStr)] string AppName); // Return : 0= nothing changed, 1 = user select another language

        /// <summary>
        /// Created once in OnLoaded and kept in this field, so the same delegate instance stays
        /// referenced for as long as it is registered through SetAPOCallBackFn.
        /// </summary>
        private AppLevelCallBack myDelegate = null;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// ShowInTaskbar starts false so that the hidden command-line run never shows a taskbar
        /// button; OnLoaded turns it on only on the interactive path.
        /// </summary>
        public Main()
        {
            InitializeComponent();

            // Windows requires Close button is enabled.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => Close()));

            ShowInTaskbar = false;
        }
        #endregion

        #region Window Event Handlers

        /// <summary>
        /// Runs once the window has a handle, which both CTSetAPO.Init and the template lookup
        /// below need. The interactive path reads configuration and resources, initializes the
        /// device, and only then shows the window in the taskbar.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Command-line mode applies the settings, reports the result through the process exit
            // code and hides; none of the UI setup below runs.
            if (RunAsCmdLine == true)
            {
                Environment.ExitCode = SetCommandlineDORVETROMode();
                this.Hide();
                return;
            }

            Boolean InitDevice = true;
            // A /r argument, which GetRunAtStartup also looks for in the startup entry, makes an
            // init failure keep the current close behaviour instead of forcing a full exit.
            if (App.CommandLineArgs.ContainsKey("/r"))
            {
                InitDevice = false;
            }

            iniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, App.ExeName + ".ini");
            IsDebugTest = File.Exists(iniFile);

            sAppName = App.AppFriendlyName;
            this.Title = sAppName;

            // These localized names are both the labels of the speaker modes and their keys in
            // listSpeakerMode, so they must be loaded before InitializeSpeakerMode runs.
            spkExternal = GetResourceString("resStrExternalSpeakers");
            spkBuildIn = GetResourceString("resStrBuildInSpeakers");
            spkHeadphones = GetResourceString("resStrHeadphones");

            miRunAtStartup.IsChecked = GetRunAtStartup();
            // The Update menu item is enabled only when the update client check succeeds.
            miUpdate.IsEnabled = CheckSoftwareUpdateSDK();
            // Without an upgrade link the label is collapsed and the speaker grid's top margin is
            // removed, so the speaker area moves up into the label's place.
            if (ShowUpgradeLink() == false)
            {
                this.lblUpgrade.Visibility = System.Windows.Visibility.Collapsed;
                this.gridSpeakerMode.Margin = new Thickness(0, 0, 0, 0);
            }

            // The slider template has been applied by the time the window is loaded, so its named
            // part can be found here. If it is missing, the click handler is not attached.
            btnSliderCrystalizer = sldrControl.Template.FindName("BtnDefault", sldrControl) as Button;
            if (btnSliderCrystalizer != null)
            {
                btnSliderCrystalizer.Click += OnDefaultButtonClick;
            }

            // Determin if we can quit the app completely by closing window, default is NO.
            CanCloseApp = (GetDoNotRunAtSystemTrayWhenCloseFromIni() == 1);

            // nSelSpeaker starts at -1, meaning no mode is shown until SetSpeakerMode(true) or the
            // test fallback picks one.
            listSpeakerMode = new List<String>();
            nSelSpeaker = -1;

            // Hide all grid at beginning
            gridSpkBuildInImg.Visibility = System.Windows.Visibility.Hidden;
            // The external speaker grids are left visible, so that mode shows by default until
            // ShowSelectedSpeakerMode picks another.
            gridSpkBuildInLabel.Visibility = System.Windows.Visibility.Hidden;
            gridSpkHeadphoneImg.Visibility = System.Windows.Visibility.Hidden;
            gridSpkHeadphoneLabel.Visibility = System.Windows.Visibility.Hidden;

            // The delegate must exist before InitializeCTSetAPO, which registers it once Init
            // succeeds.
            mCTSetAPO = new CTSetAPO();
            myDelegate = new AppLevelCallBack(ApplicationLevelCallBack);
            InitializeCTSetAPO(InitDevice);
            ShowInTaskbar = true;

            // Activation happens only on success; on failure InitializeCTSetAPO has already shown
            // an error and closed or hidden the window.
            if (DllInitSuccess)
            {
                this.Activate();
            }

        }

        /// <summary>
        /// Builds strUpgradeLink by appending the HKLM "Upgrade" value to a fixed query prefix, and
        /// leaves it unchanged when that value is empty. The result tells OnLoaded whether to keep
        /// the upgrade label.
        /// </summary>
        public Boolean ShowUpgradeLink()
        {
            // First check if we can find any link from HKLM
            const String strUpgradeLinkPath = "http://www.vendor.example/swredir/sws/go.aspx?";
            String qstring = Util.GetHKLMRegistryKey("Upgrade");

            if (qstring != "")
            {
                strUpgradeLink = strUpgradeLinkPath + qstring;
            }
            
            return (strUpgradeLink != "");
        }

        /// <summary>
        /// Show raises Loaded, and OnLoaded then takes the command-line branch because RunAsCmdLine
        /// is already set.
        /// </summary>
        public void ShowAsCmdLine()
        {
            RunAsCmdLine = true;
            this.Show();    // This will trigger OnLoaded()
        }


        /// <summary>
        /// Restore setting from cmdline.
        /// </summary>
        /// <returns>
        ///    -1 : nothing set
        ///     0 : all setting success
        ///     1 : epID not exist
        ///     x : bit pattern for setting value not found
        /// </returns>
        public int SetCommandlineDORVETROMode()
        {
            string cmdEpID = (string)App.CommandLineArgs[Util.CmdLineEpID];
            string cmdSpkMode = (string)App.CommandLineArgs[Util.CmdLineSpkMode];
            string cmdSpeaker = (string)App.CommandLineArgs[Util.CmdLineSpeaker];
            // The result stays -1 when Init or SetAppID fails, or when no argument is given. An
            // endpoint failure returns 1 and nothing else is tried. Otherwise it is 0, plus 2 when
            // the speaker mode fails and 4 when the speaker fails. For example, a failing mode and
            // a failing speaker give 6, and a speaker argument alone that fails goes from -1 to 0
            // to 4.
            int Result = -1;

            // On the command-line path OnLoaded returns before creating CTSetAPO, so the field is
            // still null here and this block always runs there.
            if (mCTSetAPO == null)
            {
                mCTSetAPO = new CTSetAPO();
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                HwndSource hwndSrc = HwndSource.FromHwnd(hWnd);
                // The window has been shown, so its handle exists for Init.
                if (mCTSetAPO.Init(hwndSrc.Handle, AppLang))
                {
                    DllInitSuccess = true;
                    sAppName = App.AppFriendlyName;
                    // The application ID must be registered before any endpoint or effect call; if
                    // it fails the result stays -1.
                    if (mCTSetAPO.SetAppID(App.AppID, sAppName))
                    {
                        if (cmdEpID != null)
                        {
                            // An endpoint, when given, is selected first, so the following
                            // settings apply to that device instead of the current one.
                            if (mCTSetAPO.SetEndpointID(cmdEpID) != CTSetAPO.CTSETAPOPROP_RESULT_Success)
                            {
                                Result = 1; // Endpoint cannot set
                            }
                        }

                        if (Result != 1)
                        {
                            if (cmdSpkMode != null)
                            {
                                if (SetCmdlineSpeakerMode(cmdSpkMode) == CTSetAPO.CTSETAPOPROP_RESULT_Success)
                                {
                                    Result = 0; // Success
                                }
                                else
                                {
                                    Result = 2; // SpkMode cannot set
                                }
                            }
                            if (cmdSpeaker != null)
                            {
                                // A speaker argument without a speaker mode starts from 0, so that
                                // only its own failure adds 4.
                                if (Result == -1) Result = 0; // No speaker mode specified, success
                                if (SetCmdlineSpeaker(cmdSpeaker) != CTSetAPO.CTSETAPOPROP_RESULT_Success)
                                {
                                    Result += 4; // Speaker cannot set
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }


        /// <summary>
        /// Initializes the device against this window's handle, loads every control, and registers
        /// the callback only after the controls hold device state. On failure outside test mode it
        /// reports the error and closes, which ends the app when ACloseIfFail forces CanCloseApp,
        /// and otherwise leaves it hidden.
        /// </summary>
        private void InitializeCTSetAPO(Boolean ACloseIfFail)
        {
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            HwndSource hwndSrc = HwndSource.FromHwnd(hWnd);
            if (mCTSetAPO.Init(hwndSrc.Handle, AppLang))
            {
                DllInitSuccess = true;
                InitializeAllControls();
                mCTSetAPO.SetAPOCallBackFn(myDelegate);
            }
            if (DllInitSuccess == false)
            {
                // UnInit runs here on failure, which is why OnClosed only uninitializes after
                // success.
                mCTSetAPO.UnInit();
                if (IsDebugTest == false)
                {
                    // Controls are disabled before the message box, so nothing can be used while
                    // the error shows.
                    EnableMenuButtons(false, false);
                    miDevice.IsEnabled = false;
                    this.Activate();
                    MessageBox.Show(GetResourceString("resStrErrMissingComp"), sAppName);
                    if (ACloseIfFail)
                    {
                        CanCloseApp = true; // Prevent show into System Tray
                    }
                    this.Close();
                }
                else
                {
                    // In test mode the window stays open, and InitializeSpeakerMode falls back to
                    // all three modes.
                    this.InitializeSpeakerMode();
                }
            }
        }


        /// <summary>
        /// Releases the device only when Init succeeded; the failure path in InitializeCTSetAPO has
        /// already called UnInit.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (DllInitSuccess == true)
            {
                mCTSetAPO.UnInit();
            }
        }


        /// <summary>
        /// With CanCloseApp false, a close request becomes a hide and the window object stays
        /// alive, so ShowApp can bring it back.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (CanCloseApp == false)
            {
                try
                {
                    this.Hide(); //make sure the app disappears           
                    e.Cancel = true; //force the window to remain open  
                }
                catch
                {
                }
            }

        }

        private void OnWindowKeyDown(object sender, System.Windows.Input.KeyEventArgs  e)
        {
        }

        /// <summary>
        /// Restoring the window from minimized retries a deferred InitializeAllControls, for
        /// example after a device event that arrived while minimized.
        /// </summary>
        private void OnWindowStateChanged(object sender, System.EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                if (DelayDeviceInit == true)
                {
                    InitializeAllControls();
                }
            }
        }
        #endregion

        #region Title Bar Event Handlers

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }


        private void OnTitleBarLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }
        #endregion

        #region Menus
        /// <summary>
        /// SetRunAtStartup writes only the per-user flag, so the check mark is reread from
        /// GetRunAtStartup, which also needs the Run entry. Without that entry the item stays
        /// unchecked even after it is enabled.
        /// </summary>
        private void MenuItemRunAtStartupClick(object sender, RoutedEventArgs e)
        {
            SetRunAtStartup(!miRunAtStartup.IsChecked);
            miRunAtStartup.IsChecked = GetRunAtStartup();
            cmboxOptions.IsDropDownOpen = false;
        }

        private void MenuItemRestoreClick(object sender, RoutedEventArgs e)
        {
            ShowRestoreDefault();
            cmboxOptions.IsDropDownOpen = false;
        }

        private void MenuItemDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowDeviceSelection();
            cmboxOptions.IsDropDownOpen = false;
        }

        private void MenuItemLanguageClick(object sender, RoutedEventArgs e)
        {
            ShowLanguageSelection();
            cmboxOptions.IsDropDownOpen = false;
        }

        private void MenuItemUpdateClick(object sender, RoutedEventArgs e)
        {
            ActivateSoftwareUpdate();
            cmboxOptions.IsDropDownOpen = false;
        }

        private void MenuItemAboutClick(object sender, RoutedEventArgs e)
        {
            ShowAboutBox();
            cmboxOptions.IsDropDownOpen = false;
        }

        /// <summary>
        /// Setting the slider to the device default stored in the Tag raises ValueChanged, which
        /// writes that level to the device.
        /// </summary>
        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            if (btn == btnSliderCrystalizer)
            {
                sldrControl.Value = Convert.ToDouble(btn.Tag);
            }
        }
        #endregion
        #region Public Functions

        /// <summary>
        /// Brings the window back, for example from the tray. If Init never succeeded outside test
        /// mode, it retries without forcing an exit and shows the window only on success. Otherwise
        /// it shows the window and reruns any deferred control initialization.
        /// </summary>
        public void ShowApp()
        {
            if ((DllInitSuccess == false) && (IsDebugTest == false))
            {
                InitializeCTSetAPO(false);
                if (DllInitSuccess == true)
                {
                    this.Show();
                    this.Activate();
                }
            }
            else if ((DllInitSuccess == true) || IsDebugTest)
            {
                this.Show();
                this.Activate();
                if (DelayDeviceInit == true)
                {
                    InitializeAllControls();
                }
            }
        }
        #endregion

        #region Private Functions

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Read the .ini file to tell whether User want to get closed completely at System Tray
        /// </summary>
        /// <returns>
        ///     -1 : Not sure, default
        ///     1 : Yes
        ///     0 : No
        /// </returns>
        private int GetDoNotRunAtSystemTrayWhenCloseFromIni()
        {
            // Reads DoNotRunAtSystemTrayWhenClose from the [Settings] section. It returns -1 when
            // the file or key is missing or the text is not an integer, otherwise the number.
            // OnLoaded treats only 1 as permission to exit on close, so "1" lets the app exit
            // while "abc" gives -1 and the window hides instead.
            const int decResult = -1;
            int keyValue;
            String defval;

            if (File.Exists(iniFile) == true)
            {
                defval = "";
                String retVal = GetIniFileString(iniFile, "Settings", "DoNotRunAtSystemTrayWhenClose", defval);
                if (retVal != "")
                {
                    try
                    {
                        keyValue = Convert.ToInt32(retVal);
                    }
                    catch (Exception)
                    {
                        keyValue = decResult;
                    }
                }
                else
                {
                    return decResult;
                }
            }
            else
            {
                return decResult;
            }
            return keyValue;
        }

        /// <summary>
        /// A per-user value of "1" or "0" takes precedence; any other per-user value, including
        /// none, falls back to the machine-wide value, which is returned as read.
        /// </summary>
        public static String CheckDoNotRunAtStartupFromRegistry()
        {
            String keyName = "DoNotRunAtStartup";
            String keyValue = Util.GetCurrentUserRegistryKey(keyName);
            if ((keyValue != "1") && (keyValue != "0"))
            {
                keyValue = Util.GetHKLMRegistryKey(keyName);
            }
            return keyValue;
        }

        /// <summary>
        /// Reports true only when startup is not switched off by the DoNotRunAtStartup flag, the
        /// machine Run entry named by App.AppID exists, its first argument's file name matches this
        /// executable case-insensitively, and one argument is exactly /r. For example, "app.exe /r"
        /// for this executable gives true, and "app.exe" without /r gives false.
        /// </summary>
        private Boolean GetRunAtStartup()
        {
            Boolean retVal = false;

            if (CheckDoNotRunAtStartupFromRegistry() != "1")
            {
                String Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                String Value = "";
                try
                {
                    // A missing Run key or value, or a failure while reading it, leaves Value
                    // empty or null, and the result stays false.
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(Path);
                    if (rk != null)
                    {
                        Value = (String)rk.GetValue(App.AppID);
                    }
                    rk.Close();
                }
                catch (Exception) { }
                if ((Value != null) && (Value != ""))
                {
                    String[] argv = Util.ParseCmdlineStr(Value);
                    if (argv.Length > 0)
                    {
                        String CompFileName = System.IO.Path.GetFileName(Assembly.GetExecutingAssembly().Location);
                        if (System.IO.Path.GetFileName(argv[0]).ToLower() == CompFileName.ToLower())
                        {
                            foreach (String Arg in argv)
                            {
                                if (Arg == "/r")
                                {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Stores "0" to allow startup or "1" to block it, in the per-user key that
        /// CheckDoNotRunAtStartupFromRegistry reads first. The machine Run entry itself is never
        /// changed here.
        /// </summary>
        private void SetRunAtStartup(Boolean bEnable)
        {
            if (bEnable == true)
            {
                Util.SetCurrentUserRegistryKey("DoNotRunAtStartup", "0");
            }
            else
            {
                Util.SetCurrentUserRegistryKey("DoNotRunAtStartup", "1");
            }
        }

        /// <summary>
        /// Registers the application ID and, with device writes suppressed, loads each effect into
        /// the controls. The power box is checked only when all four effects are on, and enabled
        /// when any effect could be read. If nothing is usable, the user may open device selection
        /// or defer initialization. The result is whether SetAppID succeeded.
        /// </summary>
        private Boolean InitializeAllControls()
        {
            Boolean bDeviceNotSupported = false;
            Boolean bIsSetAppIDSucceed = mCTSetAPO.SetAppID(App.AppID, sAppName);
            if (bIsSetAppIDSucceed)
            {
                this.SetSpkEQByPassGain();
                AppLvlUpdateUI = true;
                Boolean b1 = this.SetCrystalizer(true);
                Boolean b2 = this.SetXBass(true);
                Boolean b3 = this.SetTHXEQ(true);
                Boolean b4 = this.SetSimpleSurround(true);
                this.SetCrossoverFrequency(true);
                // Setting IsChecked raises ckboxPower_Checked, whose device writes are skipped
                // because AppLvlUpdateUI is true here, but which overwrites all four flags with the
                // box's state; saving and restoring them keeps the values just read from the device.
                Boolean bTempCrystalizer = bCrystalizer;
                Boolean bTempXBass = bXBass;
                Boolean bTempTHXEQ = IsDORVETROMasterEnable;
                Boolean bTempSimpleSurround = bSimpleSurround;
                this.ckboxPower.IsChecked = (bCrystalizer && bXBass && IsDORVETROMasterEnable && bSimpleSurround);
                this.ckboxPower.IsEnabled = (b1 || b2 || b3) || b4;
                bCrystalizer = bTempCrystalizer;
                bXBass = bTempXBass;
                IsDORVETROMasterEnable = bTempTHXEQ;
                bSimpleSurround = bTempSimpleSurround;
                // The list must be built before SetSpeakerMode(true) maps the device's mode to an
                // index in it.
                this.InitializeSpeakerMode();
                this.SetSpeakerMode(true);

                // Cleared only after every control holds device state, so later user changes are
                // written again.
                this.AppLvlUpdateUI = false;
                // A disabled power box means none of the four effect reads succeeded, so the
                // device counts as not supported.
                bDeviceNotSupported = (this.ckboxPower.IsEnabled == false);
            }
            else
            {
                if (IsDebugTest == false)
                {
                    UncheckAllSettings();
                    EnableMenuButtons(false, false);
                    bDeviceNotSupported = true;
                }
                else
                {
                    this.InitializeSpeakerMode();
                }
            }

            if (bDeviceNotSupported)
            {
                if (System.Windows.MessageBox.Show(GetResourceString("resStrErrDeviceNotSup"),
                                            sAppName, System.Windows.MessageBoxButton.YesNo)
                                            == System.Windows.MessageBoxResult.Yes)
                {
                    ShowDeviceSelection();
                }
                else
                {
                    // Declining defers initialization; restoring or reshowing the window retries
                    // it.
                    DelayDeviceInit = true;
                }
            }
            else
            {
                DelayDeviceInit = false;
            }
            return bIsSetAppIDSucceed;
        }

        /// <summary>
        /// Unchecks the power box with device writes suppressed, so its Unchecked handler changes
        /// only local state, then restores the previous suppression state.
        /// </summary>
        private void UncheckAllSettings()
        {
            Boolean TempBool = AppLvlUpdateUI;
            AppLvlUpdateUI = true;
            ckboxPower.IsChecked = false;
            AppLvlUpdateUI = TempBool;
        }


        /// <summary>
        /// Rebuilds listSpeakerMode by asking the device for mode 0, 1, 2 and so on until a call
        /// fails. Each known mode value adds its localized name and unknown values are skipped.
        /// When the list ends up empty in test mode, all three names are added and the first is
        /// shown.
        /// </summary>
        private void InitializeSpeakerMode()
        {
            listSpeakerMode.Clear();
            if (DllInitSuccess == true)
            {
                UInt32 hr = CTSetAPO.CTSETAPOPROP_RESULT_Success;
                tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();
                tagEffect.nEnable = 0;
                tagEffect.nCurValue = 0;
                tagEffect.nMinValue = 0;
                tagEffect.nMaxValue = 0;
                tagEffect.nGranity = 0;
                tagEffect.nDefault = 0;
                uint i = 0;
                while (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
                {
                    // The index rises on every pass, including skipped unknown modes; the first
                    // non-success result ends the enumeration.
                    hr = mCTSetAPO.GetSpeakerModeInfo(i, ref tagEffect);
                    if (hr != CTSetAPO.CTSETAPOPROP_RESULT_Success)
                    {
                        break;
                    }
                    switch (tagEffect.nCurValue)
                    {
                        case (int)enumEffGrpSpkMode.eEE_Speaker:
                            {
                                listSpeakerMode.Add(spkExternal);
                                break;
                            }
                        case (int)enumEffGrpSpkMode.eEE_Hp:
                            {
                                listSpeakerMode.Add(spkBuildIn);
                                break;
                            }
                        case (int)enumEffGrpSpkMode.eEE_Hps:
                            {
                                listSpeakerMode.Add(spkHeadphones);
                                break;
                            }
                    }
                    i++;
                }
            }
            if ((listSpeakerMode.Count == 0) && IsDebugTest)
            {
                listSpeakerMode.Add(spkExternal);
                listSpeakerMode.Add(spkBuildIn);
                listSpeakerMode.Add(spkHeadphones);
                nSelSpeaker = 0;
                ShowSelectedSpeakerMode();
            }
        }

        /// <summary>
        /// Reads the current mode first, so the other fields keep the device's values, then
        /// replaces only the mode. The argument "1" selects eEE_Hp, "2" eEE_Speaker and "3"
        /// eEE_Hps; any other text fails without writing anything.
        /// </summary>
        private uint SetCmdlineSpeakerMode(string ASpkMode)
        {
            if (DllInitSuccess == false)
            {
                return CTSetAPO.CTSETAPOPROP_RESULT_Failed;
            }
            tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();
            tagEffect.nEnable = 0;
            tagEffect.nCurValue = 0;
            tagEffect.nMinValue = 0;
            tagEffect.nMaxValue = 0;
            tagEffect.nGranity = 0;
            tagEffect.nDefault = 0;
            mCTSetAPO.GetSpeakerMode(ref tagEffect);

            if (ASpkMode == "1")
            {
                tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hp;
            }
            else if (ASpkMode == "2")
            {
                tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Speaker;
            }
            else if (ASpkMode == "3")
            {
                tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hps;
            }
            else
            {
                return CTSetAPO.CTSETAPOPROP_RESULT_Failed;
            }

            return mCTSetAPO.SetSpeakerMode(tagEffect);
        }

        /// <summary>
        /// Maps "1" to enabled and "0" to disabled and sends that through SetXBassEnable; any other
        /// text fails without writing anything.
        /// </summary>
        private uint SetCmdlineSpeaker(string ASpeaker)
        {
            if (DllInitSuccess == false)
            {
                return CTSetAPO.CTSETAPOPROP_RESULT_Failed;
            }
            tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();

            if (ASpeaker == "1")
            {
                tagEffect.nEnable = 1;
            }
            else if (ASpeaker == "0")
            {
                tagEffect.nEnable = 0;
            }
            else
            {
                return CTSetAPO.CTSETAPOPROP_RESULT_Failed;
            }

            return mCTSetAPO.SetXBassEnable(tagEffect);
        }

        /// <summary>
        /// With UpdateUI true, reads the device's mode, finds its name in listSpeakerMode and shows
        /// it, leaving nSelSpeaker at -1 if the read fails or the mode is not listed. With UpdateUI
        /// false, writes the selected name's mode unless writes are suppressed or the index is out
        /// of range, using eEE_Speaker for an unmatched name.
        /// </summary>
        private void SetSpeakerMode(Boolean UpdateUI)
        {
            if (DllInitSuccess == false)
            {
                return;
            }

            tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();

            if (UpdateUI)
            {
                tagEffect.nEnable = 0;
                tagEffect.nCurValue = 0;
                tagEffect.nMinValue = 0;
                tagEffect.nMaxValue = 0;
                tagEffect.nGranity = 0;
                tagEffect.nDefault = 0;
                nSelSpeaker = -1;
                if (mCTSetAPO.GetSpeakerMode(ref tagEffect))
                {
                    switch (tagEffect.nCurValue)
                    {
                        case (int)enumEffGrpSpkMode.eEE_Speaker:
                            nSelSpeaker = listSpeakerMode.IndexOf(spkExternal);
                            break;
                        case (int)enumEffGrpSpkMode.eEE_Hp:
                            nSelSpeaker = listSpeakerMode.IndexOf(spkBuildIn);
                            break;
                        case (int)enumEffGrpSpkMode.eEE_Hps:
                            nSelSpeaker = listSpeakerMode.IndexOf(spkHeadphones);
                            break;
                    }
                }
                ShowSelectedSpeakerMode();
            }
            else
            {
                if (!AppLvlUpdateUI)
                {
                    if ((nSelSpeaker >= 0) && (nSelSpeaker < listSpeakerMode.Count))
                    {
                        String curSpkMode = listSpeakerMode[nSelSpeaker];
                        if (curSpkMode == spkExternal)
                        {
                            tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Speaker;
                        }
                        else if (curSpkMode == spkBuildIn)
                        {
                            tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hp;
                        }
                        else if (curSpkMode == spkHeadphones)
                        {
                            tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hps;
                        }
                        else 
                        {
                            tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Speaker;
                        }
                        mCTSetAPO.SetSpeakerMode(tagEffect);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the grids for nSelSpeaker and does nothing if the image grid did not change.
        /// Otherwise one storyboard hides all six speaker grids and makes the two current ones
        /// visible, or the external ones, shown by default at start, when the mode is not listed.
        /// All timelines are at time zero, so the visible timelines, which come later in the
        /// storyboard, decide what shows.
        /// </summary>
        private void ShowSelectedSpeakerMode()
        {
            Grid gridCurrentSpkImg = CurrentSpkImgGrid;
            GetSpeakerModeGrid(nSelSpeaker, ref CurrentSpkImgGrid, ref CurrentSpkLabelGrid);
            if (gridCurrentSpkImg == CurrentSpkImgGrid)
            {
                return;
            }
            Storyboard sb = (Storyboard)this.FindResource("storybrdShowSelectedSpeaker");
            foreach (AnimationTimeline tl in sb.Children)
            {
                if (tl.Name == "ani_showspk_invisible1")
                {
                    Storyboard.SetTargetName(tl, gridSpkBuildInImg.Name);
                }
                else if (tl.Name == "ani_showspk_invisible2")
                {
                    Storyboard.SetTargetName(tl, gridSpkBuildInLabel.Name);
                }
                else if (tl.Name == "ani_showspk_invisible3")
                {
                    Storyboard.SetTargetName(tl, gridSpkExtImg.Name);
                }
                else if (tl.Name == "ani_showspk_invisible4")
                {
                    Storyboard.SetTargetName(tl, gridSpkExtLabel.Name);
                }
                else if (tl.Name == "ani_showspk_invisible5")
                {
                    Storyboard.SetTargetName(tl, gridSpkHeadphoneImg.Name);
                }
                else if (tl.Name == "ani_showspk_invisible6")
                {
                    Storyboard.SetTargetName(tl, gridSpkHeadphoneLabel.Name);
                }
                else if (tl.Name == "ani_showspk_visible1")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkImgGrid ?? gridSpkExtImg).Name);
                }
                else if (tl.Name == "ani_showspk_visible2")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkLabelGrid ?? gridSpkExtLabel).Name);
                }
            }
            sb.Begin(this);
        }

        /// <summary>
        /// Both outputs are cleared first, so an index outside the list or an unmatched name yields
        /// null for both, which the navigation methods use as their failure signal.
        /// </summary>
        private void GetSpeakerModeGrid(int nIndex, 
            ref Grid gridSpkImage, 
            ref Grid gridSpkLabel)
        {
            gridSpkImage = null;
            gridSpkLabel = null;
            if ((nIndex >= 0) && (nIndex < listSpeakerMode.Count))
            {
                String spkMode = listSpeakerMode[nIndex];
                if (spkMode == spkExternal)
                {
                    gridSpkImage = gridSpkExtImg;
                    gridSpkLabel = gridSpkExtLabel;
                }
                else if (spkMode == spkBuildIn)
                {
                    gridSpkImage = gridSpkBuildInImg;
                    gridSpkLabel = gridSpkBuildInLabel;
                }
                else if (spkMode == spkHeadphones)
                {
                    gridSpkImage = gridSpkHeadphoneImg;
                    gridSpkLabel = gridSpkHeadphoneLabel;
                }
            }
        }

        /// <summary>
        /// Wraps past the end: with three modes, index 2 goes to 0. With an empty list, index 0
        /// finds no grids and the result is -1.
        /// </summary>
        private int GetNextSpeakerMode(ref Grid gridNextImage, ref Grid gridNextLabel)
        {
            int nNextMode = nSelSpeaker + 1;
            if (nNextMode >= listSpeakerMode.Count)
            {
                nNextMode = 0;
            }
            GetSpeakerModeGrid(nNextMode, ref gridNextImage, ref gridNextLabel);
            if ((gridNextImage == null) && (gridNextLabel == null))
            {
                return -1;
            }
            return nNextMode;
        }

        /// <summary>
        /// Wraps before the start: index 0 goes to Count - 1, so 2 for three modes. With an empty
        /// list that is -1, no grids are found, and the result is -1.
        /// </summary>
        private int GetPrevSpeakerMode(ref Grid gridPrevImage, ref Grid gridPrevLabel)
        {
            int nPrevMode = nSelSpeaker - 1;
            if (nPrevMode < 0)
            {
                nPrevMode = listSpeakerMode.Count - 1;
            }
            GetSpeakerModeGrid(nPrevMode, ref gridPrevImage, ref gridPrevLabel);
            if ((gridPrevImage == null) && (gridPrevLabel == null))
            {
                return -1;
            }
            return nPrevMode;
        }

        /// <summary>
        /// Handles device events. The effect events reread all effects into the controls; the
        /// speaker mode event rereads the speaker mode and crossover; the endpoint event
        /// reinitializes everything, or defers it while the window is minimized or hidden. Writes stay suppressed throughout, and stay
        /// suppressed afterwards when initialization is deferred. It always reports success once
        /// Init has succeeded.
        /// </summary>
        private UInt32 ApplicationLevelCallBack(UInt32 eEvent, UInt32 eHint, UInt32 dwArg, IntPtr lpClientData)
        {
            if (DllInitSuccess == false)
            {
                return CTSetAPO.CTSETAPOPROP_RESULT_Failed;
            }
            AppLvlUpdateUI = true;
            switch (eEvent)
            {
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_THXCRYSTALIZER:
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_THXBASS:
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_THXSPEAKEREQ:
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_SIMPLESURROUND:
                    {
                        Boolean b1 = SetCrystalizer(true);
                        Boolean b2 = SetXBass(true);
                        Boolean b3 = SetTHXEQ(true);
                        Boolean b4 = SetSimpleSurround(true);
                        this.SetCrossoverFrequency(true);
                        // Setting IsChecked below runs ckboxPower_Checked, which overwrites all
                        // four flags with the box's state; saving and restoring them keeps the
                        // individual values just read from the device.
                        Boolean bTempCrystalizer = bCrystalizer;
                        Boolean bTempXBass = bXBass;
                        Boolean bTempTHXEQ = IsDORVETROMasterEnable;
                        Boolean bTempSimpleSurround = bSimpleSurround;
                        ckboxPower.IsChecked = (bCrystalizer && bXBass && IsDORVETROMasterEnable && bSimpleSurround);
                        ckboxPower.IsEnabled = (b1 || b2 || b3) || b4;
                        bCrystalizer = bTempCrystalizer;
                        bXBass = bTempXBass;
                        IsDORVETROMasterEnable = bTempTHXEQ;
                        bSimpleSurround = bTempSimpleSurround;
                        break;
                    }
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_SPEAKERMODE:
                    {
                        this.SetSpeakerMode(true);
                        this.SetCrossoverFrequency(true);
                        break;
                    }
                case CTSetAPO.CADISPI_EVENT_ACTIVITY_ENDPOINTENUM:
                    if ((WindowState == WindowState.Minimized) || !this.IsVisible)
                    {
                        DelayDeviceInit = true;
                    }
                    else
                    {
                        InitializeAllControls();
                    }
                    break;

                default:
                    break;
            }
            if (!DelayDeviceInit)
            {
                AppLvlUpdateUI = false;
            }
            return CTSetAPO.CTSETAPOPROP_RESULT_Success;
        }


        //------------------------------------------------------------------------
        private Boolean SetCrystalizer(Boolean UpdateUI)
        {
            // With UpdateUI true, reads the crystalizer and loads its enable flag, level, slider
            // range and default, returning false only when a read fails outside test mode. With
            // UpdateUI false, writes the flag and the level, truncated to an integer, unless
            // writes are suppressed. It returns false only when Init never succeeded.
            if (DllInitSuccess == false)
            {
                return false;
            }

            tagEFFECT_INFO tagEffCrystal = new tagEFFECT_INFO();
            if (UpdateUI)
            {
                tagEffCrystal.nEnable = 0;
                tagEffCrystal.nCurValue = 0;
                tagEffCrystal.nMinValue = 0;
                tagEffCrystal.nMaxValue = 0;
                tagEffCrystal.nGranity = 0;
                tagEffCrystal.nDefault = 0;

                if (mCTSetAPO.GetCrystalizer(ref tagEffCrystal))
                {
                    // The converter's maximum is set before the slider value changes, so the scale
                    // bound to the slider in the layout uses the device's maximum when it reruns.
                    SliderToCrystalizerScaleConverter.MaxSliderValue = tagEffCrystal.nMaxValue;
                    bCrystalizer = (tagEffCrystal.nEnable == 1);
                    nCrystalizer = tagEffCrystal.nCurValue;
                    // Setting the value raises sldrControl_ValueChanged, whose write is suppressed
                    // during a device refresh.
                    sldrControl.Value = tagEffCrystal.nCurValue;
                    sldrControl.Minimum = tagEffCrystal.nMinValue;
                    sldrControl.Maximum = tagEffCrystal.nMaxValue;
                    btnSliderCrystalizer.Tag = tagEffCrystal.nDefault;

                }
                else
                {
                    bCrystalizer = true;
                    return IsDebugTest;
                }
            }
            else
            {
                if (!AppLvlUpdateUI)
                {
                    if (bCrystalizer)
                    {
                        tagEffCrystal.nEnable = 1;
                    }
                    else
                    {
                        tagEffCrystal.nEnable = 0;
                    }
                    tagEffCrystal.nCurValue = (Int32)nCrystalizer;
                    mCTSetAPO.SetCrystalizer(tagEffCrystal);
                }
            }

            return true;
        }


        /// <summary>
        /// Follows SetCrystalizer with only an enable flag: reading fills bXBass, a failed read
        /// sets it true and returns IsDebugTest, and writing sends bXBass unless writes are
        /// suppressed.
        /// </summary>
        private Boolean SetXBass(Boolean UpdateUI)
        {
            if (DllInitSuccess == false)
            {
                return false;
            }

            tagEFFECT_INFO tagEffXBass = new tagEFFECT_INFO();
            if (UpdateUI)
            {
                tagEffXBass.nEnable = 0;
                tagEffXBass.nCurValue = 0;
                tagEffXBass.nMinValue = 0;
                tagEffXBass.nMaxValue = 0;
                tagEffXBass.nGranity = 0;
                tagEffXBass.nDefault = 0;

                if (mCTSetAPO.GetXBassEnable(ref tagEffXBass))
                {
                    bXBass = (tagEffXBass.nEnable == 1);
                }
                else
                {
                    bXBass = true;
                    return IsDebugTest;
                }
            }
            else
            {
                if (!AppLvlUpdateUI)
                {
                    if (bXBass)
                    {
                        tagEffXBass.nEnable = 1;
                    }
                    else
                    {
                        tagEffXBass.nEnable = 0;
                    }

                    mCTSetAPO.SetXBassEnable(tagEffXBass);
                }
            }
            return true;
        }

        private void SetCrossoverFrequency(Boolean UpdateUI)
        {
            if (DllInitSuccess == false)
            {
                return;
            }

            tagEFFECT_INFO tagEffXO = new tagEFFECT_INFO();
            if (UpdateUI)
            {
                tagEffXO.nEnable = 0;
                tagEffXO.nCurValue = 0;
                tagEffXO.nMinValue = 0;
                tagEffXO.nMaxValue = 0;
                tagEffXO.nGranity = 0;
                tagEffXO.nDefault = 0;

                mCTSetAPO.GetCrossoverFrequency(ref tagEffXO);
            }
        }

        /// <summary>
        /// Same read and write pattern as SetXBass, for the simple surround flag held in
        /// bSimpleSurround.
        /// </summary>
        private Boolean SetSimpleSurround(Boolean UpdateUI)
        {
            if (DllInitSuccess == false)
            {
                return false;
            }

            tagEFFECT_INFO tagEffSimpleSurround = new tagEFFECT_INFO();
            if (UpdateUI)
            {
                tagEffSimpleSurround.nEnable = 0;
                tagEffSimpleSurround.nCurValue = 0;
                tagEffSimpleSurround.nMinValue = 0;
                tagEffSimpleSurround.nMaxValue = 0;
                tagEffSimpleSurround.nGranity = 0;
                tagEffSimpleSurround.nDefault = 0;

                if (mCTSetAPO.GetSimpleSurround(ref tagEffSimpleSurround))
                {
                    bSimpleSurround = (tagEffSimpleSurround.nEnable == 1);
                }
                else
                {
                    bSimpleSurround = true;
                    return IsDebugTest;
                }
            }
            else
            {
                if (!AppLvlUpdateUI)
                {
                    if (bSimpleSurround)
                    {
                        tagEffSimpleSurround.nEnable = 1;
                    }
                    else
                    {
                        tagEffSimpleSurround.nEnable = 0;
                    }

                    mCTSetAPO.SetSimpleSurround(tagEffSimpleSurround);
                }
            }
            return true;
        }


        /// <summary>
        /// Same read and write pattern as SetXBass, using IsDORVETROMasterEnable as the flag, which the
        /// power checkbox also sets.
        /// </summary>
        private Boolean SetTHXEQ(Boolean UpdateUI)
        {
            if (DllInitSuccess == false)
            {
                return false;
            }

            tagEFFECT_INFO tagEffTHXEQ = new tagEFFECT_INFO();
            if (UpdateUI)
            {
                tagEffTHXEQ.nEnable = 0;
                tagEffTHXEQ.nCurValue = 0;
                tagEffTHXEQ.nMinValue = 0;
                tagEffTHXEQ.nMaxValue = 0;
                tagEffTHXEQ.nGranity = 0;
                tagEffTHXEQ.nDefault = 0;

                if (mCTSetAPO.GetTHXEQ(ref tagEffTHXEQ))
                {
                    IsDORVETROMasterEnable = (tagEffTHXEQ.nEnable == 1);
                }
                else
                {
                    IsDORVETROMasterEnable = true;
                    return IsDebugTest;
                }
            }
            else
            {
                if (!AppLvlUpdateUI)
                {
                    if (IsDORVETROMasterEnable)
                    {
                        tagEffTHXEQ.nEnable = 1;
                    }
                    else
                    {
                        tagEffTHXEQ.nEnable = 0;
                    }
                    mCTSetAPO.SetTHXEQ(tagEffTHXEQ);
                }
            }
            return true;
        }
        #region v3.1
        private void SetSpkEQByPassGain()
        {
            if (DllInitSuccess == false)
            {
                return;
            }
            int nSpkEqBpGainValue = GetSpkEQByPassGainFromIni();
            if (nSpkEqBpGainValue > -1)
            {
                tagEFFECT_INFO tagEffTmp = new tagEFFECT_INFO();
                tagEffTmp.nCurValue = nSpkEqBpGainValue;
                mCTSetAPO.SetSpkEQByPassGain(tagEffTmp);
            }
        }
        /// <summary>
        /// Reads BPG from the [SEQ] section of the .ini file; a missing file, an empty value or
        /// non-numeric text all give -1.
        /// </summary>
        private int GetSpkEQByPassGainFromIni()
        {
            const int decResult = -1;
            int keyValue;
            String defval;

            if (File.Exists(iniFile) == true)
            {
                defval = "";
                String retVal = GetIniFileString(iniFile, "SEQ", "BPG", defval);
                if (retVal != "")
                {
                    try
                    {
                        keyValue = Convert.ToInt32(retVal);
                    }
                    catch (Exception)
                    {
                        keyValue = decResult;
                    }
                }
                else
                {
                    return decResult;
                }
            }
            else
            {
                return decResult;
            }
            return keyValue;
        }
        #endregion
        #endregion

        #region Menu Actions

        /// <summary>
        /// Asks for confirmation and restores the device defaults only on OK and after a successful
        /// Init; the controls are not reread here.
        /// </summary>
        private void ShowRestoreDefault()
        {
            if (System.Windows.MessageBox.Show(GetResourceString("resStrConfirmToRestore"),
                                        sAppName,
                                        System.Windows.MessageBoxButton.OKCancel)
                                        == System.Windows.MessageBoxResult.OK)
            {
                if (DllInitSuccess)
                {
                    mCTSetAPO.RestoreDefault();
                }
            }
        }

        /// <summary>
        /// Opens the device selection dialog and shows a no-device message when it does not report
        /// success; before a successful Init it does nothing.
        /// </summary>
        private void ShowDeviceSelection()
        {
            if (DllInitSuccess)
            {
                if (mCTSetAPO.ShowDeviceSelection(sAppName, GetResourceString("resStrDeviceSelectionMsg"))
                                                    != CTSetAPO.CTSETAPOPROP_RESULT_Success)
                {
                    System.Windows.MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), sAppName);
                }
            }
        }

        /// <summary>
        /// The selector returns 1 when the user picked another language, and the message then asks
        /// for a restart. Any exception, such as a missing library, is swallowed and the menu
        /// simply does nothing.
        /// </summary>
        private void ShowLanguageSelection()
        {
            try
            {
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                HwndSource hwndSrc = HwndSource.FromHwnd(hWnd);
                if (LaunchResourceLanguageSelector(hwndSrc.Handle, sAppName) == 1)
                {
                    System.Windows.MessageBox.Show(GetResourceString("resStrResetAppLangByRestart"), sAppName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True only when the update client check returns no error; an exception, for example when
        /// the library cannot be loaded, gives false and keeps the Update menu disabled.
        /// </summary>
        private Boolean CheckSoftwareUpdateSDK()
        {
            try
            {
                if (SoftwareUpdate.CTCheckClientExist() == tagCTSUSDKRESULT.CTSUSDK_ERROR_NONE)
                {
                    return true;
                }

            }
            catch (Exception)
            {
                // DLL is not exist
            }
            return false;
        }


        private void ActivateSoftwareUpdate()
        {
            tagCTSUSDKAPPINFO tagCTSUSDKAppInfo = new tagCTSUSDKAPPINFO();
            tagCTSUSDKAppInfo.lpszWebSiteCode = "CTL";
            tagCTSUSDKAppInfo.dwAppLangID = (uint)App.AppLangID;
            tagCTSUSDKAppInfo.lpszAppName = App.AppID;
            tagCTSUSDKAppInfo.lpszRootRegKey = null;
            tagCTSUSDKAppInfo.lpszAppTitle = null;
            // dwSize is filled last from the marshalled size of the struct, so the native side
            // receives the struct's own size.
            tagCTSUSDKAppInfo.dwSize = (uint)Marshal.SizeOf(tagCTSUSDKAppInfo);

            try
            {
                switch (SoftwareUpdate.CTCheckUpdateForSingleApp(ref tagCTSUSDKAppInfo))
                {
                    // Only the registry and launch failures produce a message; the other results
                    // are ignored.
                    case tagCTSUSDKRESULT.CTSUSDK_ERROR_REGISTRY_CORRUPT:
                        MessageBox.Show(GetResourceString("resStrErrRegReinstall"),
                                                sAppName);
                        break;
                    case tagCTSUSDKRESULT.CTSUSDK_ERROR_LAUNCH_FAIL:
                        MessageBox.Show(GetResourceString("resStrErrWebService"),
                                                sAppName);
                        break;
                    case tagCTSUSDKRESULT.CTSUSDK_ERROR_NONE:
                        break;
                    case tagCTSUSDKRESULT.CTSUSDK_ERROR_INCOMPATIBLE:
                        break;
                    case tagCTSUSDKRESULT.CTSUSDK_ERROR_INVALID_PARAM:
                        break;
                }
            }
            catch (Exception)
            {
                // DLL is not exist
            }
        }

        /// <summary>
        /// Fills the about box structure with localized strings and the resource file beside the
        /// executable, then shows the native dialog owned by this window. Failures are swallowed,
        /// so the menu item then does nothing.
        /// </summary>
        private void ShowAboutBox()
        {
            try
            {
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                HwndSource hwndSrc = HwndSource.FromHwnd(hWnd);
                structAboutBoxRes structAbt = new structAboutBoxRes();
                structAbt.ProductKey = App.AppID;
                structAbt.AboutResFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, App.ExeName + ".bff");
                structAbt.LangID = (Int32)AppLang;

                structAbt.strOK = GetResourceString("resStrOK");
                structAbt.strVersion = GetResourceString("resStrVersion");
                structAbt.strCopyRight = GetResourceString("resStrCopyright");
                structAbt.strTitle = sAppName;
                structAbt.strLogoURL = "";
                structAbt.strCredit1 = GetResourceString("resStrLogoCredit1");
                ShowAboutBox(hwndSrc.Handle, ref structAbt);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Resources

        /// <summary>
        /// Returns an empty string when the key is missing or the resource is not a string, since
        /// FindResource throws for an unknown key and the exception is caught.
        /// </summary>
        public String GetResourceString(String ResName)
        {
            String tempResStr = "";
            try
            {
                tempResStr = (String)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return tempResStr;
        }

        #endregion

        #region Registry Reading Functions
        /// <summary>
        /// This return the value of a key in an INI file section, up to the first null character.
        /// </summary>
        /// <returns>STRING WITH NO LINEBREAK</returns>
        private static String GetIniFileString(String iniFile, String category, String key, String defaultValue)
        {
            // The call fills this 1024-character buffer, and the text before the first null
            // character is returned; with an empty default, a missing key gives an empty string.
            String value = new String(' ', 1024);

            GetPrivateProfileString(category, key, defaultValue, value, 1024, iniFile);

            return value.Split('\0')[0];
        }

        #endregion

        /// <summary>
        /// Only the power checkbox is affected. With bRestore it saves the enabled state and
        /// disables the box, or puts the saved state back; without it, the box is simply set to
        /// bEnable.
        /// </summary>
        private void EnableMenuButtons(Boolean bEnable, Boolean bRestore)
        {
            if (bRestore)
            {
                if (bEnable == true)
                {
                    ckboxPower.IsEnabled = IsPowerBtnEnabled;
                }
                else
                {
                    IsPowerBtnEnabled = ckboxPower.IsEnabled;
                    ckboxPower.IsEnabled = false;
                }
            }
            else
            {
                ckboxPower.IsEnabled = bEnable;
            }
        }

        /// <summary>
        /// Fades the effect area to full opacity when IsDORVETROMasterEnable is set and to 0.4
        /// otherwise. With bSetValue it also brings back or saves the effect values through
        /// RestoreAllValues.
        /// </summary>
        private void ShowTHXEQAnimation(Boolean bSetValue)
        {
            if (IsDORVETROMasterEnable)
            {
                Storyboard sb = (Storyboard)this.FindResource("storybrdShowTHXEQ");
                sb.Begin(this);

                if (bSetValue)
                {
                    RestoreAllValues(true);
                }
            }
            else
            {
                Storyboard sb = (Storyboard)this.FindResource("storybrdFadeTHXEQ");
                sb.Begin(this);

                if (bSetValue)
                {
                    RestoreAllValues(false);
                }
            }
        }

        /// <summary>
        /// Forces device writes on for the duration of the call. With bRestore it writes the saved
        /// flags and level, updates the power box, then copies the saved flags again because the
        /// box's handler overwrote them. Without it, it saves the current state and writes all
        /// three effects off.
        /// </summary>
        private void RestoreAllValues(Boolean bRestore)
        {
            Boolean TempBool = AppLvlUpdateUI;
            AppLvlUpdateUI = false;
            if (bRestore)
            {
                bCrystalizer = bCrystalizerDORVETRO;
                bXBass = bXBassDORVETRO;
                nCrystalizer = nCrystalizerDORVETRO;
                bSimpleSurround = bSimpleSurroundDORVETRO;

                SetCrystalizer(false);
                SetXBass(false);
                SetSimpleSurround(false);

                // Changing IsChecked runs ckboxPower_Checked, which sets every flag to the box's
                // state and writes all four effects.
                this.ckboxPower.IsChecked = (bCrystalizer && bXBass && bSimpleSurround);
                bCrystalizer = bCrystalizerDORVETRO;
                bXBass = bXBassDORVETRO;
                bSimpleSurround = bSimpleSurroundDORVETRO;
            }
            else
            {
                bCrystalizerDORVETRO = bCrystalizer;
                bXBassDORVETRO = bXBass;
                nCrystalizerDORVETRO = nCrystalizer;
                bSimpleSurroundDORVETRO = bSimpleSurround;
                bCrystalizer = false;
                bXBass = false;
                bSimpleSurround = false;

                SetCrystalizer(false);
                SetXBass(false);
                SetSimpleSurround(false);

                this.ckboxPower.IsChecked = (bCrystalizer && bXBass && bSimpleSurround);
            }
            AppLvlUpdateUI = TempBool;
        }

        /// <summary>
        /// Disables both arrows while the animation runs; SpeakerNavigation_Completed enables them
        /// again and writes the new mode. When no previous mode exists, the arrows are enabled
        /// again at once and nSelSpeaker is left at -1. When no mode is shown, the external grids
        /// that show by default slide out.
        /// </summary>
        private void btnSpkNavLeftClick(object sender, RoutedEventArgs e)
        {
            if (!btnSpkNavLeft.IsEnabled)
            {
                return;
            }
            btnSpkNavLeft.IsEnabled = false;
            btnSpkNavRight.IsEnabled = false;

            Grid gridPrevImage = null;
            Grid gridPrevLabel = null;
            nSelSpeaker = GetPrevSpeakerMode(ref gridPrevImage, ref gridPrevLabel);
            if (nSelSpeaker == -1)
            {
                btnSpkNavLeft.IsEnabled = true;
                btnSpkNavRight.IsEnabled = true;
                return;
            }
            btnCurrentSpkNav = btnSpkNavLeft;

            // The current grid slides 160 right and hides at 0.3 seconds while the previous grid
            // slides in from -160. The labels switch at the start and at the end, so only one
            // label shows at a time.
            Storyboard sb = (Storyboard)this.FindResource("storybrdSpeakerModeScrollLeft");
            foreach (AnimationTimeline tl in sb.Children)
            {
                if (tl.Name == "ani_spkmode_scrollleft_current_img")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkImgGrid ?? gridSpkExtImg).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollleft_current_img_visible")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkImgGrid ?? gridSpkExtImg).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollleft_current_lbl_visible")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkLabelGrid ?? gridSpkExtLabel).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollleft_next_img")
                {
                    Storyboard.SetTargetName(tl, gridPrevImage.Name);
                }
                else if (tl.Name == "ani_spkmode_scrollleft_next_img_visible")
                {
                    Storyboard.SetTargetName(tl, gridPrevImage.Name);
                }
                else if (tl.Name == "ani_spkmode_scrollleft_next_lbl_visible")
                {
                    Storyboard.SetTargetName(tl, gridPrevLabel.Name);
                }
            }
            // The storyboard resolves its targets when it begins, so the current grids can be
            // replaced right after it starts.
            sb.Begin(this);
            CurrentSpkImgGrid = gridPrevImage;
            CurrentSpkLabelGrid = gridPrevLabel;
        }

        /// <summary>
        /// Mirror of the left button, taking the next mode with wrap-around and sliding in the
        /// opposite direction.
        /// </summary>
        private void btnSpkNavRightClick(object sender, RoutedEventArgs e)
        {
            if (!btnSpkNavRight.IsEnabled)
            {
                return;
            }
            btnSpkNavLeft.IsEnabled = false;
            btnSpkNavRight.IsEnabled = false;

            Grid gridNextImage = null;
            Grid gridNextLabel = null;
            nSelSpeaker = GetNextSpeakerMode(ref gridNextImage, ref gridNextLabel);
            if (nSelSpeaker == -1)
            {
                btnSpkNavLeft.IsEnabled = true;
                btnSpkNavRight.IsEnabled = true;
                return;
            }
            btnCurrentSpkNav = btnSpkNavRight;

            Storyboard sb = (Storyboard)this.FindResource("storybrdSpeakerModeScrollRight");
            foreach (AnimationTimeline tl in sb.Children)
            {
                if (tl.Name == "ani_spkmode_scrollright_current_img")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkImgGrid ?? gridSpkExtImg).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollright_current_img_visible")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkImgGrid ?? gridSpkExtImg).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollright_current_lbl_visible")
                {
                    Storyboard.SetTargetName(tl, (CurrentSpkLabelGrid ?? gridSpkExtLabel).Name);
                }
                else if (tl.Name == "ani_spkmode_scrollright_next_img")
                {
                    Storyboard.SetTargetName(tl, gridNextImage.Name);
                }
                else if (tl.Name == "ani_spkmode_scrollright_next_img_visible")
                {
                    Storyboard.SetTargetName(tl, gridNextImage.Name);
                }
                else if (tl.Name == "ani_spkmode_scrollright_next_lbl_visible")
                {
                    Storyboard.SetTargetName(tl, gridNextLabel.Name);
                }
            }
            sb.Begin(this);
            CurrentSpkImgGrid = gridNextImage;
            CurrentSpkLabelGrid = gridNextLabel;
        }

        /// <summary>
        /// Shared Completed handler of both scroll storyboards: enables the arrows, writes the mode
        /// at nSelSpeaker to the device, and returns focus to the arrow that was used.
        /// </summary>
        private void SpeakerNavigation_Completed(object sender, EventArgs e)
        {
            btnSpkNavLeft.IsEnabled = true;
            btnSpkNavRight.IsEnabled = true;
            SetSpeakerMode(false);
            if (btnCurrentSpkNav != null)
            {
                btnCurrentSpkNav.Focus();
            }
        }

        /// <summary>
        /// Enter toggles the box, whose Checked or Unchecked handler runs, and the handler is then
        /// also called directly.
        /// </summary>
        private void ckboxPower_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ckboxPower.IsChecked = !ckboxPower.IsChecked;
                ckboxPower_Checked(sender, e);
            }
        }

        /// <summary>
        /// Each slider change writes the crystalizer flag and level; during a device refresh the
        /// write is suppressed.
        /// </summary>
        private void sldrControl_ValueChanged(object sender, RoutedEventArgs e)
        {
            nCrystalizer = sldrControl.Value;
            SetCrystalizer(false);
        }


        /// <summary>
        /// Handles both Checked and Unchecked: all four effects follow the box, the slider's level
        /// goes along with the crystalizer, and each effect is written unless writes are
        /// suppressed. The slider is checked for null because the field may not be assigned yet
        /// when the event is raised.
        /// </summary>
        private void ckboxPower_Checked(object sender, RoutedEventArgs e)
        {
            bCrystalizer = (ckboxPower.IsChecked == true);
            bXBass = (ckboxPower.IsChecked == true);
            IsDORVETROMasterEnable = (ckboxPower.IsChecked == true);
            bSimpleSurround = (ckboxPower.IsChecked == true);

            if (sldrControl != null)
            {
                nCrystalizer = sldrControl.Value;
            }

            SetCrystalizer(false);
            SetXBass(false);
            SetTHXEQ(false);
            SetSimpleSurround(false);
        }



        /// <summary>
        /// Enter opens the options list, so the menu can be reached from the keyboard.
        /// </summary>
        private void cmboxOptions_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                cmboxOptions.IsDropDownOpen = true;
            }
        }

        private void lblUpgrade_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LaunchUpgradeWebPage();
        }

        /// <summary>
        /// Opens the link through Process.Start, and only when ShowUpgradeLink has built one.
        /// </summary>
        private void LaunchUpgradeWebPage()
        {

            if (strUpgradeLink != "")
            {
                System.Diagnostics.Process.Start(strUpgradeLink);
            }
        }

        /// <summary>
        /// Enter on the focusable upgrade label opens the link, as a mouse click does.
        /// </summary>
        private void lblUpgrade_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LaunchUpgradeWebPage();
            }
        }


    }
}
