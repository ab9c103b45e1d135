/*
 * Wraps three exports of CTSetAPO.dll so managed code can start a session, register an event
 * callback, choose an audio endpoint, and read or write effect settings. Every call names its
 * operation by a numeric function ID held in the private fields. Most effect calls also pass a
 * selector and a struct by reference, which the native side reads or fills. The class holds no
 * state beyond these constant IDs, so nothing here makes callers run Init before the other methods
 * or UnInit at the end. Getters turn the native result into true only for
 * CTSETAPOPROP_RESULT_Success, while some setters discard the result and a few return the raw
 * code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Signature the native side calls back with. An instance is handed over through SetAPOCallBackFn,
/// whose registration always passes IntPtr.Zero for the client-data argument.
/// </summary>
public delegate uint AppLevelCallBack(uint eEvent, uint eHint, uint dwArg, IntPtr lpClientData);

internal class CTSetAPO
{
    /// <summary>
    /// Public speaker-mode values, numbered 0 to 2, exposed for callers.
    /// </summary>
    public const int CTSETAPOPROP_SPEAKER_MODE_EXTERNAL = 0;

    public const int CTSETAPOPROP_SPEAKER_MODE_INTEGRATED = 1;

    public const int CTSETAPOPROP_SPEAKER_MODE_HEADPHONE = 2;

    /// <summary>
    /// Public event identifiers. They are plain integers with no link to the enum or fields below,
    /// so each must be kept equal to the native library's value by hand.
    /// </summary>
    public const uint CADISPI_EVENT_ACTIVITY_SPKCFG = 2059u;

    public const uint CADISPI_EVENT_ACTIVITY_THXCRYSTALIZER = 2136u;

    public const uint CADISPI_EVENT_ACTIVITY_THXSVM = 2137u;

    public const uint CADISPI_EVENT_ACTIVITY_THXDA = 2138u;

    public const uint CADISPI_EVENT_ACTIVITY_THXCMSS = 2139u;

    public const uint CADISPI_EVENT_ACTIVITY_THXBASS = 2140u;

    public const uint CADISPI_EVENT_ACTIVITY_THXSPEAKEREQ = 2141u;

    public const uint CADISPI_EVENT_ACTIVITY_SPEAKERMODE = 2142u;

    public const uint CADISPI_EVENT_ACTIVITY_ENDPOINTENUM = 2117u;

    public const uint CADISPI_EVENT_ACTIVITY_SIMPLESURROUND = 2144u;

    public const uint CADISPI_EVENT_ACTIVITY_THXMASTERONOFF = 38912U;

    /// <summary>
    /// Private function IDs that select the operation inside the shared native entry points. Get
    /// and Set of one feature take adjacent numbers, for example GetXBassInfo 4102 and SetXBassInfo
    /// 4103. Each must match the native library exactly, or the native side receives a different
    /// ID.
    /// </summary>
    private uint CTSETAPOPROP_FN_Init = 1u;

    private uint CTSETAPOPROP_FN_UnInit = 2u;

    private uint CTSETAPOPROP_FN_SetDevice = 3u;

    private uint CTSETAPOPROP_FN_RegAPOCallback = 5u;

    private uint CTSETAPOPROP_FN_SetAppIDAndFriendlyName = 6u;

    private uint CTSETAPOPROP_FN_GetDORVETROSpkEQEnable = 22u;

    private uint CTSETAPOPROP_FN_SetDORVETROSpkEQEnable = 23u;

    private uint CTSETAPOPROP_FN_GetDORVETROCrystalizerInfo = 4098u;

    private uint CTSETAPOPROP_FN_SetDORVETROCrystalizerInfo = 4099u;

    private uint CTSETAPOPROP_FN_GetDialogAdvInfo = 4100u;

    private uint CTSETAPOPROP_FN_SetDialogAdvInfo = 4101u;

    private uint CTSETAPOPROP_FN_GetXBassInfo = 4102u;

    private uint CTSETAPOPROP_FN_SetXBassInfo = 4103u;

    private uint CTSETAPOPROP_FN_GetTHXCMSSInfo = 4104u;

    private uint CTSETAPOPROP_FN_SetTHXCMSSInfo = 4105u;

    private uint CTSETAPOPROP_FN_GetSpeakerMode = 4112u;

    private uint CTSETAPOPROP_FN_SetSpeakerMode = 4113u;

    private uint CTSETAPOPROP_FN_GetXBassSubwooferBoostInfo = 4118u;

    private uint CTSETAPOPROP_FN_SetXBassSubwooferBoostInfo = 4119u;

    private uint CTSETAPOPROP_FN_GetSimpleSurroundInfo = 4120u;

    private uint CTSETAPOPROP_FN_SetSimpleSurroundInfo = 4121u;

    private uint CTSETAPOPROP_FN_GetDORVETROMasterOnOffInfo = 4352u;

    private uint CTSETAPOPROP_FN_SetDORVETROMasterOnOffInfo = 4353u;

    private uint CTSETAPOPROP_FN_GetCrossOverFreqInfo = 4106u;

    private uint CTSETAPOPROP_FN_SetCrossOverFreqInfo = 4107u;

    private uint CTSETAPOPROP_FN_GetTHXSVMInfo = 4108u;

    private uint CTSETAPOPROP_FN_SetTHXSVMInfo = 4109u;

    private uint CTSETAPOPROP_FN_SetDORVETROSpkEQAttenuationInfo = 4111u;

    /// <summary>
    /// Selector passed as the second argument of the effect-info call. uint.MaxValue (all bits set)
    /// is used for whole-effect reads and writes, and 1 for the Enable variants such as
    /// GetXBassEnable, which reuse GetXBassInfo's ID 4102 and differ only by this value.
    /// </summary>
    private uint CTSETAPOPROP_EFFECT_All = uint.MaxValue;

    private uint CTSETAPOPROP_EFFECT_Enable = 1u;

    /// <summary>
    /// Result codes compared against native return values; being static, they can test a returned
    /// uint without an instance. Only Success (0) makes the bool wrappers return true, so Failed
    /// (1) and No_Interface (5) both read as false.
    /// </summary>
    public static uint CTSETAPOPROP_RESULT_Success = 0u;

    public static uint CTSETAPOPROP_RESULT_Failed = 1u;

    public static uint CTSETAPOPROP_RESULT_No_Interface = 5u;

    private uint CTSETAPOPROP_FN_RestoreDefault = 10u;

    private uint CTSETAPOPROP_FN_GetLastDevice = 11u;

    private uint CTSETAPOPROP_FN_SelectEndpointEx = 12u;

    private uint CTSETAPOPROP_FN_EnumSpeakerMode = 4114u;

    /// <summary>
    /// Feature bits, each a distinct power of two so they can be ORed into the mask that
    /// RestoreDefault sends.
    /// </summary>
    private uint CTSETAPOPROP_FEATURE_DORVETROSpeakerMode = 1u;

    private uint CTSETAPOPROP_FEATURE_DORVETROSpkEQ = 2u;

    private uint CTSETAPOPROP_FEATURE_THXSVM = 4u;

    private uint CTSETAPOPROP_FEATURE_DORVETROCrystalizer = 8u;

    private uint CTSETAPOPROP_FEATURE_DORVETRODialogAdv = 16u;

    private uint CTSETAPOPROP_FEATURE_THXXBass = 32u;

    private uint CTSETAPOPROP_FEATURE_THXCMSS = 64u;

    private uint CTSETAPOPROP_FEATURE_SimpleSurround = 256u;

    /// <summary>
    /// Four imports bind the same export CTSetAPOPropFnEntry with different managed signatures.
    /// Depending on the alias called, the one function receives a pointer, two integers, two UTF-16
    /// strings or a buffer, and the function ID passed first is what distinguishes the operations.
    /// </summary>
    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOPropFnEntry")]
    public static extern uint CTSetAPOPropFnEntryInit(uint cmdID, IntPtr Param1, uint Param2);

    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOPropFnEntry")]
    public static extern uint CTSetAPOPropFnEntryInteger(uint cmdID, uint Param1, uint Param2);

    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOPropFnEntry", CharSet = CharSet.Unicode)]
    public static extern uint CTSetAPOPropFnEntryString(uint cmdID, [MarshalAs(UnmanagedType.LPWStr)] string Param1, [MarshalAs(UnmanagedType.LPWStr)] string Param2);

    /// <summary>
    /// Passes a caller-allocated StringBuilder, which the marshaller exposes as a writable UTF-16
    /// buffer and copies back after the call; BufSize carries the builder's capacity.
    /// </summary>
    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOPropFnEntry")]
    public static extern uint CTGetAPOPropFnEntryEndpointID(uint cmdID, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder EndpointIDBuf, int BufSize);

    /// <summary>
    /// Separate export for effect operations. Param1 is a selector or index, and Param2 is a struct
    /// passed by reference that getters read back after the call and setters pass in.
    /// </summary>
    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOEffectInfoFnEntry")]
    public static extern uint CTSetAPOEffectInfoFnEntry(uint cmdID, uint Param1, ref tagEFFECT_INFO Param2);

    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOPropFnEntry")]
    public static extern uint CTSetAPOSetDeviceSeletion(uint cmdID, ref tagENDPOINT_SELECTION_DIALOG_INFO Param1, uint Param2);

    /// <summary>
    /// Third export, used only to register the callback; the delegate is marshalled to a native
    /// function pointer.
    /// </summary>
    [DllImport("CTSetAPO.dll", EntryPoint = "CTSetAPOCallbackFnEntry")]
    public static extern uint CTSetAPOCallBackFnEntry(uint cmdID, AppLevelCallBack Param1, IntPtr Param2);

    /// <summary>
    /// Starts the native session, passing a window handle in the pointer slot and a language ID in
    /// the integer slot. Any exception, such as a DllNotFoundException when CTSetAPO.dll cannot be
    /// loaded, becomes false instead of propagating.
    /// </summary>
    public bool Init(IntPtr AHwd, uint AAppLang)
    {
        bool result;
        try
        {
            uint hr = CTSetAPO.CTSetAPOPropFnEntryInit(this.CTSETAPOPROP_FN_Init, AHwd, AAppLang);
            if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Ends the session and ignores both the result code and any exception, so it can be called
    /// during shutdown even if the DLL never loaded.
    /// </summary>
    public void UnInit()
    {
        try
        {
            CTSetAPO.CTSetAPOPropFnEntryInit(this.CTSETAPOPROP_FN_UnInit, IntPtr.Zero, 0u);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The marshalled function pointer stays valid only while the delegate is reachable, and this
    /// method keeps no reference. The caller must therefore hold AFunc for as long as native code
    /// may call it. Unlike Init, exceptions from the import propagate here.
    /// </summary>
    public void SetAPOCallBackFn(AppLevelCallBack AFunc)
    {
        CTSetAPO.CTSetAPOCallBackFnEntry(this.CTSETAPOPROP_FN_RegAPOCallback, AFunc, IntPtr.Zero);
    }

    /// <summary>
    /// Sends both strings through the string alias of the shared entry point and returns true only
    /// for a zero result.
    /// </summary>
    public bool SetAppID(string AAppID, string AAppName)
    {
        uint hr = CTSetAPO.CTSetAPOPropFnEntryString(this.CTSETAPOPROP_FN_SetAppIDAndFriendlyName, AAppID, AAppName);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Reads every CMSS field into AEffectInfo. The struct is passed by reference so the native
    /// side fills the caller's own copy.
    /// </summary>
    public bool GetCMSSInfo(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetTHXCMSSInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// AEffectInfo is a by-value struct parameter, so the ref passes this method's copy, and
    /// anything the native side writes back is dropped on return. The result code is discarded as
    /// well.
    /// </summary>
    public void SetCMSSInfo(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetTHXCMSSInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Same read pattern as GetCMSSInfo, using the Crystalizer read ID 4098 with the all-fields
    /// selector.
    /// </summary>
    public bool GetCrystalizer(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetDORVETROCrystalizerInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetCrystalizer(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetDORVETROCrystalizerInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Reads the full XBass info under ID 4102; GetXBassEnable uses the same ID with a different
    /// selector.
    /// </summary>
    public bool GetXBass(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetXBassInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetXBass(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetXBassInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Uses the Enable selector (1) rather than all fields, so the native side is asked only for
    /// the enable part of XBass under the shared ID 4102.
    /// </summary>
    public bool GetXBassEnable(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetXBassInfo, this.CTSETAPOPROP_EFFECT_Enable, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns the raw native code instead of a bool, so callers compare it with
    /// CTSETAPOPROP_RESULT_Success themselves; for example, 5 means No_Interface.
    /// </summary>
    public uint SetXBassEnable(tagEFFECT_INFO AEffectInfo)
    {
        return CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetXBassInfo, this.CTSETAPOPROP_EFFECT_Enable, ref AEffectInfo);
    }

    /// <summary>
    /// Crossover read under ID 4106, paired with the setter's 4107.
    /// </summary>
    public bool GetCrossoverFrequency(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetCrossOverFreqInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetCrossoverFrequency(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetCrossOverFreqInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// SVM read under ID 4108, paired with the setter's 4109.
    /// </summary>
    public bool GetSVM(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetTHXSVMInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetSVM(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetTHXSVMInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Dialog read under ID 4100, paired with the setter's 4101.
    /// </summary>
    public bool GetDialogAdvantage(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetDialogAdvInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetDialogAdvantage(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetDialogAdvInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Reads under the SpkEQEnable ID 22, one of the two low-numbered effect IDs together with 23,
    /// but still with the all-fields selector.
    /// </summary>
    public bool GetTHXEQ(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetDORVETROSpkEQEnable, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetTHXEQ(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetDORVETROSpkEQEnable, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Writes under the attenuation ID 4111, which has no matching getter in this class.
    /// </summary>
    public void SetSpkEQByPassGain(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetDORVETROSpkEQAttenuationInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// APOIndex takes the selector slot that other effect calls fill with CTSETAPOPROP_EFFECT_All.
    /// The raw result code is returned unchanged.
    /// </summary>
    public uint GetSpeakerModeInfo(uint APOIndex, ref tagEFFECT_INFO AEffectInfo)
    {
        return CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_EnumSpeakerMode, APOIndex, ref AEffectInfo);
    }

    public bool GetSpeakerMode(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetSpeakerMode, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns the raw code, as SetXBassEnable does, instead of discarding it like most setters.
    /// </summary>
    public uint SetSpeakerMode(tagEFFECT_INFO AEffectInfo)
    {
        return CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetSpeakerMode, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Unlike the other getters, returns the raw code, and it uses the Enable selector.
    /// </summary>
    public uint GetSubwooferBoostEnable(ref tagEFFECT_INFO AEffectInfo)
    {
        return CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetXBassSubwooferBoostInfo, this.CTSETAPOPROP_EFFECT_Enable, ref AEffectInfo);
    }

    public void SetSubwooferBoostEnable(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetXBassSubwooferBoostInfo, this.CTSETAPOPROP_EFFECT_Enable, ref AEffectInfo);
    }

    /// <summary>
    /// Simple-surround read under ID 4120, paired with the setter's 4121.
    /// </summary>
    public bool GetSimpleSurround(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetSimpleSurroundInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetSimpleSurround(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetSimpleSurroundInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Master on/off read under ID 4352, paired with the setter's 4353.
    /// </summary>
    public bool GetDORVETROMasterOnOff(ref tagEFFECT_INFO AEffectInfo)
    {
        uint hr = CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_GetDORVETROMasterOnOffInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
        bool result;
        if (hr == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void SetDORVETROMasterOnOff(tagEFFECT_INFO AEffectInfo)
    {
        CTSetAPO.CTSetAPOEffectInfoFnEntry(this.CTSETAPOPROP_FN_SetDORVETROMasterOnOffInfo, this.CTSETAPOPROP_EFFECT_All, ref AEffectInfo);
    }

    /// <summary>
    /// Reads the last selected device into a 256-character builder and maps an empty answer to
    /// "-1". For example, a call that writes nothing leaves the builder empty and yields "-1". The
    /// native result code is not read, so an empty buffer is the only sign that no device came
    /// back.
    /// </summary>
    public string GetEndpointID()
    {
        StringBuilder stringBuilder = new StringBuilder(256);
        CTSetAPO.CTGetAPOPropFnEntryEndpointID(this.CTSETAPOPROP_FN_GetLastDevice, stringBuilder, stringBuilder.Capacity);
        string endpointID = stringBuilder.ToString();
        string result;
        if (endpointID != "")
        {
            result = endpointID;
        }
        else
        {
            result = "-1";
        }
        return result;
    }

    /// <summary>
    /// Passes the endpoint ID with a null second string, which the marshaller sends as a null
    /// pointer, and returns the raw code.
    /// </summary>
    public uint SetEndpointID(string AID)
    {
        return CTSetAPO.CTSetAPOPropFnEntryString(this.CTSETAPOPROP_FN_SetDevice, AID, null);
    }

    public uint ShowDeviceSelection(string ACaption, string ABody)
    {
        tagENDPOINT_SELECTION_DIALOG_INFO tagDlgInfo = new tagENDPOINT_SELECTION_DIALOG_INFO();
        // Marshal.SizeOf gives the unmanaged layout size, including the string pointers the
        // marshaller substitutes, rather than the managed size.
        tagDlgInfo.dwSize = (uint)Marshal.SizeOf(tagDlgInfo);
        tagDlgInfo.bRender = true;
        tagDlgInfo.bCTDevice = true;
        tagDlgInfo.lpwszCaption = ACaption;
        tagDlgInfo.lpwszBody = ABody;
        tagDlgInfo.lpOutputAPOEffectsCollection = IntPtr.Zero;
        tagDlgInfo.lpInputAPOEffectsCollection = IntPtr.Zero;
        // Passing by ref lets the native side read the caption and body strings during the call;
        // the raw result code is returned.
        return CTSetAPO.CTSetAPOSetDeviceSeletion(this.CTSETAPOPROP_FN_SelectEndpointEx, ref tagDlgInfo, 0u);
    }

    public void RestoreDefault()
    {
        // The mask is 1|2|8|32|256 = 299, covering speaker mode, SpkEQ, Crystalizer, XBass and
        // SimpleSurround. The SVM (4), DialogAdv (16) and CMSS (64) bits are left out, so those
        // features are not part of the restore request.
        uint param = this.CTSETAPOPROP_FEATURE_DORVETROSpeakerMode | this.CTSETAPOPROP_FEATURE_DORVETROSpkEQ | this.CTSETAPOPROP_FEATURE_DORVETROCrystalizer | this.CTSETAPOPROP_FEATURE_THXXBass | this.CTSETAPOPROP_FEATURE_SimpleSurround;
        CTSetAPO.CTSetAPOPropFnEntryInteger(this.CTSETAPOPROP_FN_RestoreDefault, param, 0u);
    }
}
