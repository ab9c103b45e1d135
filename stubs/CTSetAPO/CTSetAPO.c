/*
 * Stand-in for the sound device's native library CTSetAPO.dll. It is not the device's driver: it
 * keeps one device in memory, with its effects, speaker modes and endpoint ID, so that TalbeTor
 * runs without the device. It exports the three entry points that src/CTSetAPO.cs declares and
 * answers only the function numbers that file sends. Strings are UTF-16 (16-bit units).
 *
 * Linux (the tests): gcc -shared -fPIC -o CTSetAPO.dll CTSetAPO.c
 * Windows (64-bit):   x86_64-w64-mingw32-gcc -shared -o CTSetAPO.dll CTSetAPO.c
 */
#include <stddef.h>
#include <stdint.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

#define RESULT_SUCCESS 0u
#define RESULT_FAILED 1u

#define FN_INIT 1u
#define FN_UNINIT 2u
#define FN_SETDEVICE 3u
#define FN_REGAPOCALLBACK 5u
#define FN_SETAPPID 6u
#define FN_RESTOREDEFAULT 10u
#define FN_GETLASTDEVICE 11u
#define FN_SELECTENDPOINTEX 12u
#define FN_ENUMSPEAKERMODE 4114u

#define EFFECT_ENABLE 1u

#define EVENT_THXCRYSTALIZER 2136u
#define EVENT_SPEAKERMODE 2142u

typedef struct
{
    int32_t nEnable;
    int32_t nMode;
    int32_t nCurValue;
    int32_t nMinValue;
    int32_t nMaxValue;
    int32_t nGranity;
    int32_t nDefault;
} EFFECT_INFO;

typedef struct
{
    uint32_t dwSize;
    int32_t bRender;
    int32_t bCTDevice;
    const uint16_t *lpwszCaption;
    const uint16_t *lpwszBody;
    void *lpOutputAPOEffectsCollection;
    void *lpInputAPOEffectsCollection;
} ENDPOINT_SELECTION_DIALOG_INFO;

typedef uint32_t (*APP_LEVEL_CALLBACK)(uint32_t eEvent, uint32_t eHint, uint32_t dwArg, void *lpClientData);

typedef struct
{
    uint32_t nGetFn;      /* 0: no read is sent for it */
    uint32_t nSetFn;
    uint32_t nFeature;    /* RestoreDefault bit, 0 for none */
    int32_t nDefaultEnable;
    EFFECT_INFO info;
} EFFECT;

/* Index of the speaker mode in effects[]: its range lists the device's modes, external (0),
   integrated (1) and headphone (2), so SetSpeakerMode takes only those. */
#define SPEAKER_MODE_EFFECT 8

static EFFECT effects[] =
{
    /* get, set, feature, default enable, { enable, mode, value, min, max, step, default } */
    { 4098u, 4099u, 8u, 1, { 1, 0, 50, 0, 100, 1, 50 } },      /* crystalizer */
    { 4100u, 4101u, 16u, 0, { 0, 0, 50, 0, 100, 1, 50 } },     /* dialog */
    { 4102u, 4103u, 32u, 1, { 1, 0, 50, 0, 100, 1, 50 } },     /* bass */
    { 4104u, 4105u, 64u, 0, { 0, 0, 50, 0, 100, 1, 50 } },     /* CMSS */
    { 4106u, 4107u, 32u, 1, { 1, 0, 80, 50, 250, 10, 80 } },   /* crossover frequency */
    { 4108u, 4109u, 4u, 0, { 0, 0, 50, 0, 100, 1, 50 } },      /* SVM */
    { 22u, 23u, 2u, 1, { 1, 0, 0, 0, 100, 1, 0 } },            /* speaker EQ */
    { 0u, 4111u, 2u, 1, { 1, 0, 0, 0, 100, 1, 0 } },           /* speaker EQ attenuation */
    { 4112u, 4113u, 1u, 1, { 1, 0, 0, 0, 2, 1, 0 } },          /* speaker mode */
    { 4118u, 4119u, 32u, 0, { 0, 0, 0, 0, 100, 1, 0 } },       /* subwoofer boost */
    { 4120u, 4121u, 256u, 1, { 1, 0, 0, 0, 100, 1, 0 } },      /* simple surround */
    { 4352u, 4353u, 0u, 1, { 1, 0, 1, 0, 1, 1, 1 } },          /* master on/off */
};
#define EFFECT_COUNT (sizeof(effects) / sizeof(effects[0]))

/* The one endpoint of the device. */
static const uint16_t DEVICE_ID[] =
{
    '{','0','.','0','.','0','.','0','0','0','0','0','0','0','0','}','.',
    '{','T','a','l','b','e','T','o','r','-','s','t','a','n','d','-','i','n','}', 0
};

static int initialized = 0;
static APP_LEVEL_CALLBACK callback = NULL;
static void *callbackClientData = NULL;

static int SameString(const uint16_t *a, const uint16_t *b)
{
    while (*a != 0 && *a == *b)
    {
        a++;
        b++;
    }
    return *a == *b;
}

static void Notify(uint32_t eEvent)
{
    if (callback != NULL)
    {
        callback(eEvent, 0, 0, callbackClientData);
    }
}

static uint32_t RestoreDefault(uint32_t features)
{
    size_t i;
    for (i = 0; i < EFFECT_COUNT; i++)
    {
        if ((effects[i].nFeature & features) != 0)
        {
            effects[i].info.nEnable = effects[i].nDefaultEnable;
            effects[i].info.nCurValue = effects[i].info.nDefault;
        }
    }
    Notify(EVENT_THXCRYSTALIZER);
    Notify(EVENT_SPEAKERMODE);
    return RESULT_SUCCESS;
}

EXPORT uint32_t CTSetAPOPropFnEntry(uint32_t cmdID, void *Param1, uintptr_t Param2)
{
    if (cmdID == FN_INIT)
    {
        initialized = 1;
        return RESULT_SUCCESS;
    }
    if (!initialized)
    {
        return RESULT_FAILED;
    }
    switch (cmdID)
    {
    case FN_UNINIT:
        initialized = 0;
        return RESULT_SUCCESS;
    case FN_SETAPPID:
        return (Param1 != NULL && *(const uint16_t *)Param1 != 0) ? RESULT_SUCCESS : RESULT_FAILED;
    case FN_SETDEVICE:
        /* Only the device's own endpoint can be selected; it stays the current one. */
        return (Param1 != NULL && SameString((const uint16_t *)Param1, DEVICE_ID)) ? RESULT_SUCCESS : RESULT_FAILED;
    case FN_GETLASTDEVICE:
    {
        uint16_t *buffer = (uint16_t *)Param1;
        int32_t size = (int32_t)(uint32_t)Param2;
        int32_t i;
        if (buffer == NULL || size <= 0)
        {
            return RESULT_FAILED;
        }
        for (i = 0; i < size - 1 && DEVICE_ID[i] != 0; i++)
        {
            buffer[i] = DEVICE_ID[i];
        }
        buffer[i] = 0;
        return RESULT_SUCCESS;
    }
    case FN_RESTOREDEFAULT:
        return RestoreDefault((uint32_t)(uintptr_t)Param1);
    case FN_SELECTENDPOINTEX:
    {
        const ENDPOINT_SELECTION_DIALOG_INFO *dialog = (const ENDPOINT_SELECTION_DIALOG_INFO *)Param1;
        if (dialog == NULL || dialog->dwSize != sizeof(ENDPOINT_SELECTION_DIALOG_INFO))
        {
            return RESULT_FAILED;
        }
        /* The one device is the user's choice, and it is already the current one. */
        return RESULT_SUCCESS;
    }
    default:
        return RESULT_FAILED;
    }
}

EXPORT uint32_t CTSetAPOEffectInfoFnEntry(uint32_t cmdID, uint32_t Param1, EFFECT_INFO *Param2)
{
    size_t i;
    if (!initialized || Param2 == NULL)
    {
        return RESULT_FAILED;
    }
    if (cmdID == FN_ENUMSPEAKERMODE)
    {
        const EFFECT_INFO *modes = &effects[SPEAKER_MODE_EFFECT].info;
        if (Param1 > (uint32_t)(modes->nMaxValue - modes->nMinValue))
        {
            return RESULT_FAILED;
        }
        *Param2 = *modes;
        Param2->nCurValue = modes->nMinValue + (int32_t)Param1;
        return RESULT_SUCCESS;
    }
    for (i = 0; i < EFFECT_COUNT; i++)
    {
        EFFECT_INFO *info = &effects[i].info;
        if (cmdID != 0 && cmdID == effects[i].nGetFn)
        {
            if (Param1 == EFFECT_ENABLE)
            {
                Param2->nEnable = info->nEnable;
            }
            else
            {
                *Param2 = *info;
            }
            return RESULT_SUCCESS;
        }
        if (cmdID == effects[i].nSetFn)
        {
            if (Param1 != EFFECT_ENABLE)
            {
                if (Param2->nCurValue < info->nMinValue || Param2->nCurValue > info->nMaxValue)
                {
                    return RESULT_FAILED;
                }
                info->nCurValue = Param2->nCurValue;
            }
            info->nEnable = (Param2->nEnable != 0) ? 1 : 0;
            return RESULT_SUCCESS;
        }
    }
    return RESULT_FAILED;
}

EXPORT uint32_t CTSetAPOCallbackFnEntry(uint32_t cmdID, APP_LEVEL_CALLBACK Param1, void *Param2)
{
    if (cmdID != FN_REGAPOCALLBACK || !initialized)
    {
        return RESULT_FAILED;
    }
    callback = Param1;
    callbackClientData = Param2;
    return RESULT_SUCCESS;
}
