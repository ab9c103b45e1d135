/*
 * xUnit tests that call the device library through CTSetAPO and check each setting by writing it
 * and then reading it back into a fresh tagEFFECT_INFO. They cover effect levels and enable flags,
 * speaker modes, restoring defaults, endpoint selection and the device dialog. xUnit builds a new
 * instance of this class for every test, so each test gets its own CTSetAPO object, set up by the
 * constructor and released by Dispose.
 */
using System;
using Xunit;

/// <summary>
/// Drives the device library, here its stand-in from stubs/CTSetAPO, through CTSetAPO as Main does:
/// Init and SetAppID first, UnInit last.
/// </summary>
public class CTSetAPOTests : IDisposable
{
    private readonly CTSetAPO mCTSetAPO = new CTSetAPO();

    /// <summary>
    /// The asserts make a failed Init or SetAppID fail the test before its own checks run.
    /// </summary>
    public CTSetAPOTests()
    {
        Assert.True(mCTSetAPO.Init(IntPtr.Zero, 1033));
        Assert.True(mCTSetAPO.SetAppID("TalbeTor", "TalbeTor"));
    }

    public void Dispose()
    {
        mCTSetAPO.UnInit();
    }

    [Fact]
    public void Effect_WritesAndReadsLevelAndEnableFlagApart()
    {
        tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();
        tagEffect.nEnable = 0;
        tagEffect.nCurValue = 30;
        mCTSetAPO.SetCrystalizer(tagEffect);
        // A new struct before each read means the asserted values can come only from the Get call,
        // not from what was just passed to Set.
        tagEffect = new tagEFFECT_INFO();
        Assert.True(mCTSetAPO.GetCrystalizer(ref tagEffect));
        Assert.Equal(0, tagEffect.nEnable);
        Assert.Equal(30, tagEffect.nCurValue);

        tagEffect.nCurValue = 40;
        mCTSetAPO.SetXBass(tagEffect);
        tagEffect = new tagEFFECT_INFO();
        tagEffect.nEnable = 1;
        tagEffect.nCurValue = 90;
        // SetXBassEnable is passed a level of 90, yet GetXBassEnable must return 0 and GetXBass
        // must still return 40: the enable flag and the level are kept apart, and setting the flag
        // leaves the level alone.
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Success, mCTSetAPO.SetXBassEnable(tagEffect));
        tagEffect = new tagEFFECT_INFO();
        Assert.True(mCTSetAPO.GetXBassEnable(ref tagEffect));
        Assert.Equal(1, tagEffect.nEnable);
        Assert.Equal(0, tagEffect.nCurValue);
        Assert.True(mCTSetAPO.GetXBass(ref tagEffect));
        Assert.Equal(40, tagEffect.nCurValue);
    }

    [Fact]
    public void SpeakerMode_EnumeratesTheDeviceModesAndTakesOnlyThose()
    {
        tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();
        uint i = 0;
        // Indices are requested from 0 until the result is not Success; each mode's nCurValue must
        // equal its index, and exactly three modes (0, 1, 2) must be reported.
        while (mCTSetAPO.GetSpeakerModeInfo(i, ref tagEffect) == CTSetAPO.CTSETAPOPROP_RESULT_Success)
        {
            Assert.Equal((int)i, tagEffect.nCurValue);
            i++;
        }
        Assert.Equal(3u, i);

        tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hps;
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Success, mCTSetAPO.SetSpeakerMode(tagEffect));
        // 3 is one past the last index found above, so it must be rejected, and the read below
        // shows the earlier Hps setting was kept.
        tagEffect.nCurValue = 3;
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Failed, mCTSetAPO.SetSpeakerMode(tagEffect));
        tagEffect = new tagEFFECT_INFO();
        Assert.True(mCTSetAPO.GetSpeakerMode(ref tagEffect));
        Assert.Equal((int)enumEffGrpSpkMode.eEE_Hps, tagEffect.nCurValue);
    }

    [Fact]
    public void RestoreDefault_PutsBackTheRestoredEffects()
    {
        tagEFFECT_INFO tagEffect = new tagEFFECT_INFO();
        tagEffect.nCurValue = 10;
        mCTSetAPO.SetCrystalizer(tagEffect);
        mCTSetAPO.SetSimpleSurround(tagEffect);
        tagEffect.nCurValue = (int)enumEffGrpSpkMode.eEE_Hp;
        mCTSetAPO.SetSpeakerMode(tagEffect);

        // The effects above were left disabled (nEnable 0 from the new struct) at level 10, with
        // speaker mode eEE_Hp; RestoreDefault must re-enable them and return speaker mode to
        // eEE_Speaker.
        mCTSetAPO.RestoreDefault();

        Assert.True(mCTSetAPO.GetCrystalizer(ref tagEffect));
        Assert.Equal(1, tagEffect.nEnable);
        Assert.Equal(tagEffect.nDefault, tagEffect.nCurValue);
        Assert.True(mCTSetAPO.GetSimpleSurround(ref tagEffect));
        Assert.Equal(1, tagEffect.nEnable);
        Assert.True(mCTSetAPO.GetSpeakerMode(ref tagEffect));
        Assert.Equal((int)enumEffGrpSpkMode.eEE_Speaker, tagEffect.nCurValue);
    }

    [Fact]
    public void Endpoint_OnlyTheDeviceOwnIsSelected()
    {
        String EndpointID = mCTSetAPO.GetEndpointID();
        Assert.NotEqual("-1", EndpointID);
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Success, mCTSetAPO.SetEndpointID(EndpointID));
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Failed, mCTSetAPO.SetEndpointID("{0.0.0.00000000}.{unknown}"));
    }

    [Fact]
    public void ShowDeviceSelection_Succeeds()
    {
        Assert.Equal(CTSetAPO.CTSETAPOPROP_RESULT_Success, mCTSetAPO.ShowDeviceSelection("TalbeTor", "Select the audio device."));
    }
}
