/*
 * vsEngine.c -- STAND-IN for the plug-in's native audio engine (the library that
 * RealSpace3D_PlatformSwitcher reaches through DllImport("__Internal")).
 * It renders no audio: it keeps the state the C# side sends (engine settings, sources,
 * virtual rooms, occluders, native pointers) in plain tables keyed by tag and answers
 * from it with the codes of RealSpace3D_StatusCodes.vsSTATUS.
 * The licence entry points play a licence server's side and always refuse.
 * Marshalling: string -> const char* (UTF-8), bool -> int, enum -> int.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define UNUSED(x) (void)(x)

/* vsSTATUS values used here */
enum {
    kSTATUS_SOURCE_TAG_EXISTS = 26, kSTATUS_SOURCE_TAG_NOT_EXISTS = 27,
    kSTATUS_SOURCE_OUT_OF_RANGE = 50, kSTATUS_VSREALSPACE3D_IS_RUNNING = 51,
    kSTATUS_VSREALSPACE3D_NOT_RUNNING = 52, kSUCCESS = 100,
    kERROR_MALLOC_FAILURE = 604, kERROR_INIT_REQUIRED = 609, kERROR_NULL_ARGUMENT = 627
};
/* vsSTATUS_DNA refusals */
enum { kSTATUS_ACTIVATION_EXPECTED = 8, kSTATUS_OPERATION_FAILED = 99 };

enum { KIND_OBJECT = 0, KIND_AMBI = 1, KIND_COMBO = 2 };
#define DEFAULT_ROOM "Default_VirtualRoom"
#define MAX_OCC_VERTICES 4096

/* Every tagged record starts with its tag, so one table type serves them all. */
typedef struct { void **items; int n, cap; } Table;

typedef struct {
    char *tag;
    double centre[3], size[3], walls[6]; /* walls: left, right, front, back, ceiling, floor */
    double reverb;
    int early, late;
} Room;

typedef struct { char *tag; } Occluder;

typedef struct {
    char *tag;
    float *verts; int nverts;            /* 3 floats (x, y, z) per vertex */
    double centre[3], strength;
    int active;
} LocalOccluder;

typedef struct {
    char *tag;
    int kind, fastSpat, doppler, hrtfInterp, showRT60;
    double minDist, maxDist;
    char *room;
    float volume;
    double roomCentre[3], pos[3], listener[3], listenerRot[4]; /* rotation w, x, y, z */
    int resetDoppler, resetFast, resetPlaying, resets;
    double direct, early, late;
    Table occ;                           /* LocalOccluder* */
} Source;

typedef struct { float id; void *ptr; int ambisonic; } NapEntry;

static struct {
    int initialised, running;
    char *dataPath, *logFile;
    int engine, dspBuffer, sampleRate, logging, deepLogging;
    double unitScale;
    char *ambiDataPath, *ambiHrtf;
    int ambiChannels, ambiFormat;
    char **hrtfs; int nHrtfs;
    double headRadius, torsoRadius, neckHeight;
} E = { .unitScale = 1.0 };

static Table sources, rooms, occluders;
static NapEntry *nap; static int nNap, capNap;

/* ---- helpers ---- */
static char *dup(const char *s)
{
    size_t n;
    char *d;
    if (!s) s = "";
    n = strlen(s) + 1;
    d = malloc(n);
    if (d) memcpy(d, s, n);
    return d;
}

static void set_str(char **dst, const char *s) { free(*dst); *dst = dup(s); }

static int tab_index(const Table *t, const char *tag)
{
    if (!tag) return -1;
    for (int i = 0; i < t->n; i++)
        if (strcmp(*(char **)t->items[i], tag) == 0) return i;
    return -1;
}

static void *tab_get(const Table *t, const char *tag)
{
    int i = tab_index(t, tag);
    return i < 0 ? NULL : t->items[i];
}

static void *tab_add(Table *t, size_t size, const char *tag)
{
    void *p;
    if (t->n == t->cap) {
        int cap = t->cap ? t->cap * 2 : 16;
        void **items = realloc(t->items, (size_t)cap * sizeof *items);
        if (!items) return NULL;
        t->items = items; t->cap = cap;
    }
    p = calloc(1, size);
    if (!p) return NULL;
    *(char **)p = dup(tag);
    t->items[t->n++] = p;
    return p;
}

static void free_local(void *p) { LocalOccluder *o = p; free(o->tag); free(o->verts); free(o); }
static void free_plain(void *p) { free(*(char **)p); free(p); }
static void tab_clear(Table *t, void (*fr)(void *));
static void free_source(void *p) { Source *s = p; free(s->tag); free(s->room); tab_clear(&s->occ, free_local); free(s); }

static void tab_remove(Table *t, int i, void (*fr)(void *))
{
    fr(t->items[i]);
    t->items[i] = t->items[--t->n];
}

static void tab_clear(Table *t, void (*fr)(void *))
{
    for (int i = 0; i < t->n; i++) fr(t->items[i]);
    free(t->items);
    t->items = NULL; t->n = t->cap = 0;
}

static void clear_tables(void)
{
    tab_clear(&sources, free_source);
    tab_clear(&rooms, free_plain);
    tab_clear(&occluders, free_plain);
    free(nap); nap = NULL; nNap = capNap = 0;
}

static Source *source(const char *tag) { return tab_get(&sources, tag); }

/* The room a source is in; a source in no known room is in the default room. */
static Room *room_of(const Source *s)
{
    Room *r = s ? tab_get(&rooms, s->room) : NULL;
    return (r || !s) ? r : tab_get(&rooms, DEFAULT_ROOM);
}

static double absd(double v) { return v < 0 ? -v : v; }

/* Sabine, as RealSpace3D_VirtualRoom.ComputeSabineRT60 has it: the wall values are
   reflection coefficients r, absorption is 1 - r; left/right walls span y*z,
   front/back x*y, ceiling/floor x*z; sizes are divided by the unit scale factor. */
static double sabine_rt60(const Room *r)
{
    double k = E.unitScale > 0 ? E.unitScale : 1.0;
    double x = absd(r->size[0]) / k, y = absd(r->size[1]) / k, z = absd(r->size[2]) / k;
    const double *w = r->walls;
    double absorption = y * z * ((1 - w[0]) + (1 - w[1])) + x * y * ((1 - w[2]) + (1 - w[3]))
                      + x * z * ((1 - w[4]) + (1 - w[5]));
    return absorption > 0 ? 0.16 * x * y * z / absorption : 0.0;
}

static LocalOccluder *local_occ(const char *srcTag, const char *occTag, int create)
{
    Source *s = source(srcTag);
    LocalOccluder *o;
    if (!s || !occTag) return NULL;
    o = tab_get(&s->occ, occTag);
    if (!o && create && (o = tab_add(&s->occ, sizeof *o, occTag))) { o->active = 1; o->strength = 1.0; }
    return o;
}

static NapEntry *nap_entry(float id, int create)
{
    for (int i = 0; i < nNap; i++) if (nap[i].id == id) return &nap[i];
    if (!create) return NULL;
    if (nNap == capNap) {
        int cap = capNap ? capNap * 2 : 16;
        NapEntry *a = realloc(nap, (size_t)cap * sizeof *a);
        if (!a) return NULL;
        nap = a; capNap = cap;
    }
    nap[nNap] = (NapEntry){ id, NULL, 0 };
    return &nap[nNap++];
}

/* ---- engine ---- */
EXPORT void _rs3dInit3DSoundEngine(const char *sAppDataPath, int kEngine, int nDSPBufferSize, int nSampleRate,
    int nLoggingOn, int nDeepLogging, const char *sLogFile, double fUnitScaleFactor)
{
    set_str(&E.dataPath, sAppDataPath);
    set_str(&E.logFile, sLogFile);
    E.engine = kEngine; E.dspBuffer = nDSPBufferSize; E.sampleRate = nSampleRate;
    E.logging = nLoggingOn; E.deepLogging = nDeepLogging; E.unitScale = fUnitScaleFactor;
    E.initialised = 1;
}

EXPORT void _rs3dInitAmbisonicsSoundEngine(const char *sAppDataPath, const char *sHRTFSelected, int nChannelCount, int nAmbisonicsFormat)
{
    set_str(&E.ambiDataPath, sAppDataPath);
    set_str(&E.ambiHrtf, sHRTFSelected);
    E.ambiChannels = nChannelCount; E.ambiFormat = nAmbisonicsFormat;
}

static void set_personalization(const char **names, int n, double head, double torso, double neck)
{
    for (int i = 0; i < E.nHrtfs; i++) free(E.hrtfs[i]);
    free(E.hrtfs);
    E.hrtfs = NULL; E.nHrtfs = 0;
    if (n > 0 && names && (E.hrtfs = calloc((size_t)n, sizeof *E.hrtfs)))
        for (E.nHrtfs = n; n-- > 0;) E.hrtfs[n] = dup(names[n]);
    E.headRadius = head; E.torsoRadius = torso; E.neckHeight = neck;
}

EXPORT void _rs3dSetPersonalization(const char *sHRTFSelected, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight)
{
    set_personalization(&sHRTFSelected, 1, lfHeadRadius, lfTorsoRadius, lfNeckHeight);
}

EXPORT void _rs3dSetPersonalizationAB(const char **sHRTFsSelected, int nSize, double lfHeadRadius, double lfTorsoRadius, double lfNeckHeight)
{
    set_personalization(sHRTFsSelected, nSize, lfHeadRadius, lfTorsoRadius, lfNeckHeight);
}

EXPORT int _rs3dStart3DSoundEngine(void)
{
    if (!E.initialised) return kERROR_INIT_REQUIRED;
    E.running = 1;
    return kSUCCESS;
}

EXPORT int _rs3dIs3DSoundEngineRunning(void)
{
    return E.running ? kSTATUS_VSREALSPACE3D_IS_RUNNING : kSTATUS_VSREALSPACE3D_NOT_RUNNING;
}

EXPORT void _rs3dShutdown3DSoundEngine(void) { E.running = 0; E.initialised = 0; clear_tables(); }
EXPORT void _rs3dCleanup3DSoundEngine(void) { E.running = 0; clear_tables(); }

/* ---- sound sources ---- */
static int add_source(const char *tag, int kind, double minDist, double maxDist, const char *room, Source **out)
{
    Source *s;
    if (!E.running) return kSTATUS_VSREALSPACE3D_NOT_RUNNING;
    if (!tag) return kERROR_NULL_ARGUMENT;
    if (source(tag)) return kSTATUS_SOURCE_TAG_EXISTS;
    if (!(s = tab_add(&sources, sizeof *s, tag))) return kERROR_MALLOC_FAILURE;
    s->kind = kind; s->minDist = minDist; s->maxDist = maxDist;
    s->room = dup(room); s->volume = 1.0f; s->listenerRot[0] = 1.0;
    if (out) *out = s;
    return kSUCCESS;
}

EXPORT int _rs3dSetSoundSource(const char *sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist, int bFastSpatialization,
    int bDopplerDamper, int bUseHRTFInterpolation, const char *sVirtualRoomID, int bShowRT60)
{
    Source *s = NULL;
    int rc = add_source(sTag, KIND_OBJECT, lfSoundRange_MinDist, lfSoundRange_MaxDist, sVirtualRoomID, &s);
    if (s) { s->fastSpat = bFastSpatialization; s->doppler = bDopplerDamper; s->hrtfInterp = bUseHRTFInterpolation; s->showRT60 = bShowRT60; }
    return rc;
}

EXPORT int _rs3dSetSoundSource_AMBI(const char *sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist)
{
    return add_source(sTag, KIND_AMBI, lfSoundRange_MinDist, lfSoundRange_MaxDist, "", NULL);
}

EXPORT int _rs3dSetSoundSource_3DCombo(const char *sTag, double lfSoundRange_MinDist, double lfSoundRange_MaxDist)
{
    return add_source(sTag, KIND_COMBO, lfSoundRange_MinDist, lfSoundRange_MaxDist, "", NULL);
}

EXPORT int _rs3dDestroySource(const char *sTag)
{
    int i = tab_index(&sources, sTag);
    if (i < 0) return kSTATUS_SOURCE_TAG_NOT_EXISTS;
    tab_remove(&sources, i, free_source);
    return kSUCCESS;
}

EXPORT void _rs3dUpdateSourcePosition(const char *sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ,
    double lfX_src, double lfY_src, double lfZ_src, double lfX_listnr, double lfY_listnr, double lfZ_listnr,
    double lfW_listnr_rot, double lfX_listnr_rot, double lfY_listnr_rot, double lfZ_listnr_rot)
{
    Source *s = source(sTag);
    if (!s) return;
    s->roomCentre[0] = lfRoomCenterX; s->roomCentre[1] = lfRoomCenterY; s->roomCentre[2] = lfRoomCenterZ;
    s->pos[0] = lfX_src; s->pos[1] = lfY_src; s->pos[2] = lfZ_src;
    s->listener[0] = lfX_listnr; s->listener[1] = lfY_listnr; s->listener[2] = lfZ_listnr;
    s->listenerRot[0] = lfW_listnr_rot; s->listenerRot[1] = lfX_listnr_rot;
    s->listenerRot[2] = lfY_listnr_rot; s->listenerRot[3] = lfZ_listnr_rot;
}

EXPORT int _rs3dIsSourceInRange(const char *sTag)
{
    Source *s = source(sTag);
    double d2 = 0;
    if (!s) return kSTATUS_SOURCE_TAG_NOT_EXISTS;
    for (int i = 0; i < 3; i++) d2 += (s->pos[i] - s->listener[i]) * (s->pos[i] - s->listener[i]);
    return d2 > s->maxDist * s->maxDist || s->maxDist < 0 ? kSTATUS_SOURCE_OUT_OF_RANGE : kSUCCESS;
}

EXPORT void _rs3dSetVolume(const char *sTag, float fVolume)
{
    Source *s = source(sTag);
    if (s) s->volume = fVolume;
}

EXPORT void _rs3dSetVirtualRoomID(const char *sTag, const char *sVirtualRoomID)
{
    Source *s = source(sTag);
    if (s) set_str(&s->room, sVirtualRoomID);
}

EXPORT int _rs3dResetSoundSource(const char *sTag, int bDopplerDamper, int bFastSpatialization, int bIsPlaying,
    double lfDirectArrival, double lfEarlyReflections, double lfLateTail)
{
    Source *s = source(sTag);
    if (!s) return kSTATUS_SOURCE_TAG_NOT_EXISTS;
    s->resetDoppler = bDopplerDamper; s->resetFast = bFastSpatialization; s->resetPlaying = bIsPlaying;
    s->direct = lfDirectArrival; s->early = lfEarlyReflections; s->late = lfLateTail;
    s->resets++;
    return kSUCCESS;
}

/* A reset completes at once here, so none is ever outstanding: the answer is 1 ("complete",
   as RealSpace3D_AudioSource and RealSpace3D_VirtualRoom read it) for every tag, unknown
   ones too, since VirtualRoom's WaitForResetCompleteReady spins without yielding while any
   source answers 0. */
EXPORT int _rs3dQuerySourceResetComplete(const char *sTag)
{
    UNUSED(sTag);
    return 1;
}

EXPORT double _rs3dQuerySourceRT60Value(const char *sTag)
{
    Room *r = room_of(source(sTag));
    return r ? sabine_rt60(r) : 0.0;
}

EXPORT int _rs3dGetEarlyOrderReflections(const char *sTag)
{
    Room *r = room_of(source(sTag));
    return r ? r->early : 0;
}

EXPORT int _rs3dGetLateOrderReflections(const char *sTag)
{
    Room *r = room_of(source(sTag));
    return r ? r->late : 0;
}

EXPORT void _rs3dUpdateReflectionOrders(const char *sTag, int nEarlyReflections, int nLateReflections)
{
    Room *r = room_of(source(sTag));
    if (r) { r->early = nEarlyReflections; r->late = nLateReflections; }
}

EXPORT void _rs3dUpdateReverbLengthSeconds(const char *sTag, double lfReverbLengthSeconds)
{
    Room *r = room_of(source(sTag));
    if (r) r->reverb = lfReverbLengthSeconds;
}

/* ---- native pointers ---- */
EXPORT void *_rs3dGetSoundSourcePtr(const char *sTag) { return source(sTag); } /* the source's record */

EXPORT void _rs3dNAP_SetSoundSourcePtr(float fSoundSourceID, void *pSoundSourcePtr)
{
    NapEntry *e = nap_entry(fSoundSourceID, 1);
    if (e) e->ptr = pSoundSourcePtr;
}

EXPORT void _rs3dNAP_SetAmbisonicIndex(float fSoundSourceID)
{
    NapEntry *e = nap_entry(fSoundSourceID, 1);
    if (e) e->ambisonic = 1;
}

EXPORT void _rs3dNAP_DestroySoundSourcePtr(float fSoundSourceID)
{
    NapEntry *e = nap_entry(fSoundSourceID, 0);
    if (e) *e = nap[--nNap];
}

/* ---- virtual rooms ---- */
/* Setup on an existing tag updates it and succeeds: the callers ignore the answer and
   repeat the setup with current values (default room on each engine start, a room's
   Start again on entering play mode). Unknown tags answer kSTATUS_SOURCE_TAG_NOT_EXISTS,
   the only "tag not exists" code. */
static int room_set(const char *tag, int create, const double c[3], const double size[3], const double walls[6],
    const double *reverb, const int *early, const int *late)
{
    Room *r;
    if (!E.running) return kSTATUS_VSREALSPACE3D_NOT_RUNNING;
    if (!tag) return kERROR_NULL_ARGUMENT;
    r = tab_get(&rooms, tag);
    if (!r && !(create && (r = tab_add(&rooms, sizeof *r, tag)))) return kSTATUS_SOURCE_TAG_NOT_EXISTS;
    memcpy(r->centre, c, sizeof r->centre);
    memcpy(r->size, size, sizeof r->size);
    memcpy(r->walls, walls, sizeof r->walls);
    if (reverb) r->reverb = *reverb;
    if (early) r->early = *early;
    if (late) r->late = *late;
    return kSUCCESS;
}

#define ROOM_ARGS const char *sTag, double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ, \
    double lfRoomSizeX, double lfRoomSizeY, double lfRoomSizeZ, double lfLeftWall, double lfRightWall, \
    double lfFrontWall, double lfBackWall, double lfCeiling, double lfFloor
#define ROOM_VALUES (const double[3]){ lfRoomCenterX, lfRoomCenterY, lfRoomCenterZ }, \
    (const double[3]){ lfRoomSizeX, lfRoomSizeY, lfRoomSizeZ }, \
    (const double[6]){ lfLeftWall, lfRightWall, lfFrontWall, lfBackWall, lfCeiling, lfFloor }

EXPORT int _rs3dSetupVirtualRoom(ROOM_ARGS, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder)
{
    return room_set(sTag, 1, ROOM_VALUES, &lfReverbLength, &nEarlyReflectionOrder, &nLateReflectionOrder);
}

EXPORT int _rs3dUpdateVirtualRoom(ROOM_ARGS, double lfReverbLength, int nEarlyReflectionOrder, int nLateReflectionOrder)
{
    return room_set(sTag, 0, ROOM_VALUES, &lfReverbLength, &nEarlyReflectionOrder, &nLateReflectionOrder);
}

EXPORT int _rs3dVirtualRoomMoved(ROOM_ARGS)
{
    return room_set(sTag, 0, ROOM_VALUES, NULL, NULL, NULL);
}

EXPORT int _rs3dDestroyVirtualRoom(const char *sTag)
{
    int i;
    if (!E.running) return kSTATUS_VSREALSPACE3D_NOT_RUNNING;
    if ((i = tab_index(&rooms, sTag)) < 0) return kSTATUS_SOURCE_TAG_NOT_EXISTS;
    tab_remove(&rooms, i, free_plain);
    return kSUCCESS;
}

/* ---- occluders ---- */
EXPORT void _rs3dCreateOccluder(const char *sOccluderTag)
{
    if (sOccluderTag && !tab_get(&occluders, sOccluderTag)) tab_add(&occluders, sizeof(Occluder), sOccluderTag);
}

EXPORT void _rs3dDestroyOccluder(const char *sOccluderTag)
{
    int i = tab_index(&occluders, sOccluderTag);
    if (i >= 0) tab_remove(&occluders, i, free_plain);
    for (int k = 0; k < sources.n; k++) {
        Source *s = sources.items[k];
        if ((i = tab_index(&s->occ, sOccluderTag)) >= 0) tab_remove(&s->occ, i, free_local);
    }
}

/* data: nNumVertices vertices of 3 floats (x, y, z), as the C# callers pack planeData. */
EXPORT void _rs3dSetOccluder(const char *sTag, const char *sOccluderTag, void *data, int nNumVertices,
    double lfRoomCenterX, double lfRoomCenterY, double lfRoomCenterZ)
{
    LocalOccluder *o = local_occ(sTag, sOccluderTag, 1);
    int n = (data && nNumVertices > 0) ? (nNumVertices < MAX_OCC_VERTICES ? nNumVertices : MAX_OCC_VERTICES) : 0;
    float *v = n ? malloc((size_t)n * 3 * sizeof *v) : NULL;
    if (!o) { free(v); return; }
    if (v) memcpy(v, data, (size_t)n * 3 * sizeof *v);
    free(o->verts);
    o->verts = v; o->nverts = v ? n : 0;
    o->centre[0] = lfRoomCenterX; o->centre[1] = lfRoomCenterY; o->centre[2] = lfRoomCenterZ;
}

EXPORT void _rs3dSetOccluderActiveState(const char *sTag, const char *sOccluderTag, int nFlag)
{
    LocalOccluder *o = local_occ(sTag, sOccluderTag, 1);
    if (o) o->active = nFlag;
}

EXPORT void _rs3dSetOccluderStrength(const char *sTag, const char *sOccluderTag, double lfStrength)
{
    LocalOccluder *o = local_occ(sTag, sOccluderTag, 1);
    if (o) o->strength = lfStrength;
}

EXPORT void _rs3dRemoveLocalOccluder(const char *sTag, const char *sOccluderTag)
{
    Source *s = source(sTag);
    int i = s ? tab_index(&s->occ, sOccluderTag) : -1;
    if (i >= 0) tab_remove(&s->occ, i, free_local);
}

/* ---- debug, version ---- */
EXPORT void _rs3dDebugPrint(const char *sTag)
{
    if (getenv("VSENGINE_DEBUG"))
        fprintf(stderr, "vsEngine: %s (sources %d, rooms %d, occluders %d)\n", sTag ? sTag : "", sources.n, rooms.n, occluders.n);
}

EXPORT void _rs3dDebugFileReset(const char *sAppDataPath) { UNUSED(sAppDataPath); }

EXPORT int _rs3dGetVersionMajor(void) { return 1; }
EXPORT int _rs3dGetVersionMinor(void) { return 0; }
EXPORT int _rs3dGetBuildDate(void) { return 20261213; }

/* ---- licence: a licence server's side, which always refuses ---- */
EXPORT int _rs3dBypassLicenseCheck(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }
EXPORT int _rs3dCheckValidation(const char *sAppDataPath) { UNUSED(sAppDataPath); return kSTATUS_ACTIVATION_EXPECTED; }
EXPORT int _rs3dCheckExpiration(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; } /* days left */

EXPORT int _rs3dDoLicenseEvaluation(const char *sPlatform, const char *sAppDataPath, int nOSBitSize)
{
    UNUSED(sPlatform); UNUSED(sAppDataPath); UNUSED(nOSBitSize);
    return kSTATUS_ACTIVATION_EXPECTED;
}

EXPORT int _rs3dGetLicenseActivated(const char *sAppDataPath, int eMode, int nPlatform)
{
    UNUSED(sAppDataPath); UNUSED(eMode); UNUSED(nPlatform);
    return kSTATUS_ACTIVATION_EXPECTED;
}

EXPORT int _rs3dGetUpgradedToPaid(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }
EXPORT int _rs3dGetSetupActivated(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }
EXPORT int _rs3dGetButtonActivated(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }
EXPORT int _rs3dGetButtonDeactivated(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }
EXPORT int _rs3dGetButtonReactivated(const char *sAppDataPath) { UNUSED(sAppDataPath); return 0; }

EXPORT int _rs3dSetActivationCode(const char *sAppDataPath, const char *sActivationCode, const char *sPassword, const char *sNewPassword)
{
    UNUSED(sAppDataPath); UNUSED(sActivationCode); UNUSED(sPassword); UNUSED(sNewPassword);
    return kSTATUS_OPERATION_FAILED;
}

EXPORT int _rs3dDoReactivation(const char *sAppDataPath, const char *sActivationCode)
{
    UNUSED(sAppDataPath); UNUSED(sActivationCode);
    return kSTATUS_OPERATION_FAILED;
}

EXPORT int _rs3dDoDeactivation(const char *sAppDataPath) { UNUSED(sAppDataPath); return kSTATUS_OPERATION_FAILED; }

EXPORT void _rs3dDoSetup(const char *sPlatform, const char *sAppDataPath, int nOSBitSize)
{
    UNUSED(sPlatform); UNUSED(sAppDataPath); UNUSED(nOSBitSize);
}

/* ---- inspection: what the engine holds, read by the host and the tests (no engine entry point) ---- */
EXPORT int vsInspectOccluder(const char *sTag, const char *sOccluderTag, float *pVerts, double *pStrength, int *pActive)
{
    LocalOccluder *o = local_occ(sTag, sOccluderTag, 0);
    if (!o) return -1;
    memcpy(pVerts, o->verts, (size_t)(o->nverts < 4 ? o->nverts : 4) * 3 * sizeof(float));
    *pStrength = o->strength;
    *pActive = o->active;
    return o->nverts;
}

EXPORT void *vsInspectPointer(float fSoundSourceID)
{
    NapEntry *e = nap_entry(fSoundSourceID, 0);
    return e ? e->ptr : NULL;
}

EXPORT const char *vsInspectSourceRoom(const char *sTag, double *pRoomCentre)
{
    Source *s = source(sTag);
    if (!s) return NULL;
    memcpy(pRoomCentre, s->roomCentre, sizeof s->roomCentre);
    return s->room;
}

EXPORT int vsInspectRoom(const char *sTag, double *pCentre, double *pSize, double *pWalls)
{
    Room *r = tab_get(&rooms, sTag);
    if (!r) return 0;
    memcpy(pCentre, r->centre, sizeof r->centre);
    memcpy(pSize, r->size, sizeof r->size);
    memcpy(pWalls, r->walls, sizeof r->walls);
    return 1;
}

/* The centre sent with a source's occluder; 0 when the pair is unknown. */
EXPORT int vsInspectOccluderCentre(const char *sTag, const char *sOccluderTag, double *pCentre)
{
    LocalOccluder *o = local_occ(sTag, sOccluderTag, 0);
    if (!o) return 0;
    memcpy(pCentre, o->centre, sizeof o->centre);
    return 1;
}

/* A source's kind (-1 for an unknown tag), its volume and its last reset: the doppler-damper
   and fast-spatialisation flags, the direct, early and late gains. */
EXPORT int vsInspectSource(const char *sTag, float *pVolume, int *pResetFlags, double *pResetGains)
{
    Source *s = source(sTag);
    if (!s) return -1;
    *pVolume = s->volume;
    pResetFlags[0] = s->resetDoppler; pResetFlags[1] = s->resetFast;
    pResetGains[0] = s->direct; pResetGains[1] = s->early; pResetGains[2] = s->late;
    return s->kind;
}
