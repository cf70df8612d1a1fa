/* Stand-in for vl53l1_SerialComms.dll, the kit's driver that talks to the ranging sensor over
 * the Nucleo board's serial port: a SIMULATED DEVICE, not the driver.  It keeps what the setters
 * send and answers from that and from these settings, read at each call:
 *   VL53L1_SIM_TARGET_MM    distance the sensor measures, in mm (default 1000)
 *   VL53L1_SIM_XTALK_KCPS   cover-glass crosstalk it sees, in kcps (default 0)
 *   VL53L1_SIM_NO_SENSOR=1  no sensor on the board: VL53L1_init returns -2
 * VL53L1_init boots the sensor: everything kept goes back to its power-on state.
 * The I2C log is the driver's, so a boot leaves it be: from VL53L1_enableTrace to
 * VL53L1_disableTrace each entry point called appends a line with its name to the file given.
 * Only the entry points the program calls are here; all cdecl, layouts as marshalled by
 * SensorModel/src/API/VL53L1_SERIAL_COMMS_DLL.cs.  Built by SensorModel.Tests.csproj. */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 1)
typedef struct { uint32_t uid, roiId, roiStatus, objects, objectId, rangeStatus;
    float rangeMin_mm, rangeMedian_mm, rangeMax_mm, ambientRate_mcps, signalRate_mcps, effSpadRtnCount,
          sigmaEstimate_mm, dmax_mm;
    uint32_t xtalkChanged; float xtalkPlaneOffset_kcps; uint32_t recommendedDistanceMode, objInProximity; } Meas;
typedef struct { uint32_t left, top, right, bottom; } Roi;
#pragma pack(pop)
typedef struct { uint32_t zone; float effectiveSpads, medianPhase, medianRange; uint32_t noSamples, peakRate;
    float rangeOffset, sigma; } ZoneCal;
typedef struct { uint32_t roiCount, activeZones, distance; float reflectance; uint32_t calStatus, maxZones;
    float phaseCalResRefPhase; uint32_t presetMode; float zeroDistPhase; uint32_t calZonePreset; } MzParams;
typedef struct { int32_t paramKey, value; } Tuning;
typedef struct { uint32_t timingBudget_ms, mode, roiCount, roileft, roitop, roiright, roibottom; } Settings;
typedef struct { uint8_t major, minor; uint16_t sub; uint32_t build; } Version;
typedef struct { uint8_t modelId; uint16_t moduleId; uint8_t moduleType, revisionId, wafer, xVal, yVal; } DevInfo;
typedef struct { uint8_t refSpadEnables[6], retSpadEnables[32]; int32_t numberOfRefSpads, refSpadLocation,
    innerOffset, outerOffset; float refPeakSignalCountRate_mcps, refActualEffectiveSpads, refDistance_mm,
    refReflectancePercent, coverglassTransmission, histoGainFactor, stdRangingGainFactor, xtalkPlaneOffset_kcps,
    xtalkXPlaneGradient_kcps, xtalkYPlaneGradient_kcps; uint32_t xTalkShapeZoneId, xTalkShapeTimeStamp,
    xTalkShapeFirstBin, xTalkShapeBufferSize, xTalkShapeNumberOfBins; float xTalkShapeBinData[12],
    xTalkShapePhaseCalResultRefPhase; uint32_t xTalkShapePhaseCalResultVcselStart, xTalkShapeCalConfigVcselStart;
    float xTalkShapeVcselWidth, xTalkShapeFastOscFrequency, xTalkShapeZeroDistancePhase; } CalData;
typedef struct { float proximityRange_cm; uint32_t userPresent; float range0_cm, signalRate0_mcps, range1_cm,
    signalRate1_mcps, range2_cm, signalRate2_mcps; } BarData;
typedef struct { uint8_t thresholdDetectionMode, thresholdDistanceMode, thresholdRateMode, thresholdIntrNoTarget;
    uint32_t distLow_mm, distHigh_mm, rateLow_16_16, rateHigh_16_16; } Thresholds;
_Static_assert(sizeof(Meas) == 72 && sizeof(Roi) == 16 && sizeof(ZoneCal) == 32 && sizeof(MzParams) == 40, "layout");
_Static_assert(sizeof(Settings) == 28 && sizeof(Version) == 8 && sizeof(DevInfo) == 10 && offsetof(DevInfo, moduleType) == 4, "layout");
_Static_assert(sizeof(CalData) == 188 && offsetof(CalData, numberOfRefSpads) == 40
               && offsetof(CalData, xTalkShapeBinData) == 116 && sizeof(Thresholds) == 20 && sizeof(BarData) == 32, "layout");

#define MAX_ROI 100
#define N_TUNING 136
enum { RANGING = 1, MULTIZONE, AUTONOMOUS, LITE, LOWPOWER_AUTONOMOUS, PROXIMITY };

typedef struct {
    int ranging, bar, mode, output, distMode, offsetCorr, offsetCalMode, smudge, sigmaCheck, signalCheck, near;
    uint32_t budget, period, roiCount, sensor, sigmaLimit, proxLow, proxHigh, uid, zone;
    float signalLimit_kcps, lastXtalk;
    Roi roi[MAX_ROI];
    Thresholds thr;
    int32_t tuning[N_TUNING];
    CalData cal;
    MzParams mz;
    ZoneCal zoneCal[MAX_ROI];
} State;
/* Power-on state; VL53L1_init boots the sensor back to it. */
#define POWER_ON { .mode = RANGING, .sensor = 1, .distMode = 3, .budget = 33, .period = 100, .roiCount = 1, .roi = { { 0, 15, 15, 0 } } }
static const State powerOn = POWER_ON;
static State s = POWER_ON;

static float env(const char *name, float dflt) { const char *v = getenv(name); return v && *v ? (float)atof(v) : dflt; }
static float target_mm(void) { return env("VL53L1_SIM_TARGET_MM", 1000.0f); }
static float maxRange_mm(void) { return s.distMode == 1 ? 1300.0f : s.distMode == 2 ? 3000.0f : 4000.0f; }
static uint32_t spads(const Roi *r) { return (r->right - r->left + 1) * (r->top - r->bottom + 1); }

/* One object at the target distance seen through ROI `id`, with the stored offset `offset_mm`
 * applied and a little deterministic frame-to-frame variation. */
static void measure(Meas *m, uint32_t id, float offset_mm)
{
    float t = target_mm(), range = t + offset_mm + 0.5f * (float)((int)(s.uid % 5) - 2);
    float signal = 20.0f * (1000.0f / t) * (1000.0f / t) * spads(&s.roi[id]) / 256.0f;
    float sigma = (1.0f + t / 500.0f) * 33.0f / (float)(s.budget ? s.budget : 1);
    m->roiId = id; m->roiStatus = 1; m->objects = 1; m->objectId = 0;
    m->rangeStatus = t > maxRange_mm() ? 4 : (s.sigmaCheck && sigma > s.sigmaLimit) ? 1
                   : (s.signalCheck && signal * 1000.0f < s.signalLimit_kcps) ? 2 : 0;
    m->rangeMin_mm = range - sigma; m->rangeMedian_mm = range; m->rangeMax_mm = range + sigma;
    m->ambientRate_mcps = 0.5f; m->signalRate_mcps = signal; m->effSpadRtnCount = (float)spads(&s.roi[id]);
    m->sigmaEstimate_mm = sigma; m->dmax_mm = maxRange_mm();
    m->xtalkChanged = s.cal.xtalkPlaneOffset_kcps != s.lastXtalk; s.lastXtalk = s.cal.xtalkPlaneOffset_kcps;
    m->xtalkPlaneOffset_kcps = s.cal.xtalkPlaneOffset_kcps;
    m->recommendedDistanceMode = t < 1300.0f ? 1 : t < 3000.0f ? 2 : 3;
    if (s.mode == PROXIMITY) s.near = t < s.proxLow ? 1 : t > s.proxHigh ? 0 : s.near; /* hysteresis */
    m->objInProximity = s.mode == PROXIMITY && s.near;
}

/* Threshold condition of the autonomous modes: 0 below low, 1 above high, 2 outside, 3 inside. */
static int crossed(int how, float v, float lo, float hi)
{
    return how == 0 ? v < lo : how == 1 ? v > hi : how == 2 ? (v < lo || v > hi) : (v >= lo && v <= hi);
}
static int thresholdMet(const Meas *m)
{
    int d = crossed(s.thr.thresholdDistanceMode, m->rangeMedian_mm, (float)s.thr.distLow_mm, (float)s.thr.distHigh_mm);
    int r = crossed(s.thr.thresholdRateMode, m->signalRate_mcps, s.thr.rateLow_16_16 / 65536.0f, s.thr.rateHigh_16_16 / 65536.0f);
    switch (s.thr.thresholdDetectionMode) { case 1: return d; case 2: return r; case 3: case 4: return d && r; default: return 1; }
}

/* The I2C log; the program gives a Windows path. */
static FILE *trace;
#define TRACE (trace ? (void)fprintf(trace, "%s\n", __func__) : (void)0)
int VL53L1_disableTrace(void) { if (trace) fclose(trace); trace = NULL; return 0; }
int VL53L1_enableTrace(const char *file)
{
    char path[1024];
    snprintf(path, sizeof path, "%s", file);
    for (char *c = path; *c; c++) if (*c == '\\') *c = '/';
    VL53L1_disableTrace();
    trace = fopen(path, "a");
    return trace ? 0 : -1;
}

int VL53L1_init_serial_comms(const char *port, uint32_t baud) { TRACE; (void)port; (void)baud; return 0; }
int VL53L1_fini_serial_comms(void) { TRACE; s.ranging = 0; return 0; }
int VL53L1_enableDebug(const char *file) { TRACE; (void)file; return 0; }
int VL53L1_disableDebug(void) { TRACE; return 0; }
int VL53L1_enableBlueTooth(uint32_t enable) { TRACE; (void)enable; return 0; }
int VL53L1_enableSimulation(const char *file) { TRACE; (void)file; return 0; }
int VL53L1_disableSimulation(void) { TRACE; return 0; }
int VL53L1_testBegin(const char *file) { TRACE; (void)file; return 0; }
int VL53L1_insertTestMsg(const char *msg) { TRACE; (void)msg; return 0; }
int VL53L1_testEnd(void) { TRACE; return 0; }

int VL53L1_init(char *rx, uint32_t size, uint32_t *bytesRead)
{
    TRACE;
    int absent = env("VL53L1_SIM_NO_SENSOR", 0.0f) != 0.0f;
    s = powerOn;
    int n = snprintf(rx, size, absent ? "VL53L1 boot: no sensor on I2C bus" : "VL53L1 boot: sensor %u ready", s.sensor);
    *bytesRead = n < 0 ? 0 : (uint32_t)n;
    return absent ? -2 : 0;
}
static const Version version = { 6, 0, 1, 2112 };
int VL53L1_getVersion(Version *v) { TRACE; *v = version; return 0; }
int VL53L1_getVersionStr(char *buf, uint32_t size)
{
    TRACE;
    snprintf(buf, size, "VL53L1 simulated sensor, API %u.%u.%u.%u", version.major, version.minor, version.sub, version.build);
    return 0;
}
int VL53L1_getDeviceInfo(DevInfo *d)
{
    TRACE;
    DevInfo info = { 0xEA, 0xCC10, 0xAA, 0x10, (uint8_t)(0x30 + s.sensor), (uint8_t)(0x10 * s.sensor + 5), 0x2B };
    *d = info;
    return 0;
}

int VL53L1_startRanging(void) { TRACE; s.ranging = 1; s.uid = 0; s.zone = 0; return 0; }
int VL53L1_stopRanging(void) { TRACE; s.ranging = 0; return 0; }
int VL53L1_startBarRanging(void) { TRACE; s.bar = 1; return 0; }
int VL53L1_readBarMeasurement(BarData *d, uint32_t *charsRead)
{
    TRACE;
    float cm = target_mm() / 10.0f;
    BarData b = { cm, s.bar && target_mm() < s.proxLow, cm, 1.0f, cm, 1.0f, cm, 1.0f };
    *d = b; *charsRead = sizeof b;
    return 0;
}

/* Up to 4 entries; an entry with uid 4095 carries nothing.  One frame per call while ranging;
 * in multi-zone mode each frame carries the next ROI of the set. */
int VL53L1_readMeasurement(Meas *d, uint32_t *charsRead, uint32_t *calSuccess)
{
    TRACE;
    Meas none = { .uid = 4095, .rangeStatus = 255 };
    for (int i = 0; i < 4; i++) d[i] = none;
    *calSuccess = 1;
    *charsRead = 4 * sizeof(Meas);
    if (!s.ranging) return 0;
    s.uid = (s.uid + 1) % 4095;
    if (s.mode == MULTIZONE) {
        uint32_t id = s.zone++ % (s.roiCount ? s.roiCount : 1);
        measure(&d[0], id, s.offsetCorr == 2 ? s.zoneCal[id].rangeOffset : 0.0f);
    } else {
        measure(&d[0], 0, s.offsetCorr == 1 ? (float)s.cal.innerOffset : 0.0f);
        if ((s.mode == AUTONOMOUS || s.mode == LOWPOWER_AUTONOMOUS) && !thresholdMet(&d[0])) { d[0] = none; return 0; }
    }
    d[0].uid = s.uid;
    return 0;
}

int VL53L1_setROI(const Roi *roi, uint32_t id) { TRACE; if (id >= MAX_ROI) return -4; s.roi[id] = *roi; return 0; }
int VL53L1_setRoiCount(uint32_t n) { TRACE; if (n < 1 || n > MAX_ROI) return -4; s.roiCount = n; return 0; }
/* Presets 2x2, 3x3, 4x4, 10x10: an n x n grid over the 16 x 16 SPAD array. */
int VL53L1_setRoiPreset(uint32_t preset)
{
    TRACE;
    static const uint32_t side[] = { 2, 3, 4, 10 };
    if (preset > 3) return -4;
    uint32_t n = side[preset], w = 16 / n;
    for (uint32_t i = 0; i < n * n; i++) {
        uint32_t col = i % n, row = i / n;
        Roi r = { col * w, 15 - row * w, col * w + w - 1, 16 - (row + 1) * w };
        s.roi[i] = r;
    }
    s.roiCount = n * n;
    return 0;
}
int VL53L1_setActiveSensor(uint32_t v) { TRACE; if (v > 2) return -4; s.sensor = v; return 0; }
int VL53L1_setTimingBudget(uint32_t ms) { TRACE; s.budget = ms; return 0; }
int VL53L1_setInterMeasPeriod(uint32_t ms) { TRACE; s.period = ms; return 0; }
int VL53L1_setRangingMode(int32_t mode) { TRACE; if (mode < 1 || mode > 6) return -4; s.mode = mode; return 0; }
int VL53L1_setOutputMode(int32_t m) { TRACE; s.output = m; return 0; }
int VL53L1_setDistanceMode(int32_t m) { TRACE; if (m < 1 || m > 3) return -4; s.distMode = m; return 0; }
int VL53L1_setOffsetCorrectionMode(int32_t m) { TRACE; s.offsetCorr = m; return 0; }
int VL53L1_setOffsetCalibrationMode(int32_t m) { TRACE; s.offsetCalMode = m; return 0; }
int VL53L1_enableSmudgeCorrection(int32_t e) { TRACE; s.smudge = e; return 0; }
int VL53L1_setThresholdParams(const Thresholds *p) { TRACE; s.thr = *p; return 0; }
int VL53L1_setProxThresholdParams(uint32_t lowMm, uint32_t highMm) { TRACE; s.proxLow = lowMm; s.proxHigh = highMm; return 0; }
int VL53L1_setSigmaLimit(uint32_t mm) { TRACE; s.sigmaLimit = mm; return 0; }
int VL53L1_setSignalLimit(float kcps) { TRACE; s.signalLimit_kcps = kcps; return 0; }
int VL53L1_enableSigmaCheck(void) { TRACE; s.sigmaCheck = 1; return 0; }
int VL53L1_disableSigmaCheck(void) { TRACE; s.sigmaCheck = 0; return 0; }
int VL53L1_enableSignalCheck(void) { TRACE; s.signalCheck = 1; return 0; }
int VL53L1_disableSignalCheck(void) { TRACE; s.signalCheck = 0; return 0; }
int VL53L1_getSettings(Settings *p)
{
    TRACE;
    Settings v = { s.budget, (uint32_t)s.mode, s.roiCount, s.roi[0].left, s.roi[0].top, s.roi[0].right, s.roi[0].bottom };
    *p = v;
    return 0;
}

int VL53L1_setTuningParam(int32_t key, int32_t value)
{
    TRACE;
    if (key < 0x8000 || key >= 0x8000 + N_TUNING) return -4;
    s.tuning[key - 0x8000] = value;
    return 0;
}
int VL53L1_getTuningParams(Tuning *a, uint32_t count)
{
    TRACE;
    for (uint32_t i = 0; i < count && i < N_TUNING; i++) { a[i].paramKey = 0x8000 + (int32_t)i; a[i].value = s.tuning[i]; }
    return 0;
}

/* Calibration.  Ref SPADs: the simulated module enables 12 reference SPADs of the full array.
 * Crosstalk: what the cover glass returns (VL53L1_SIM_XTALK_KCPS).  Offset: the correction that
 * makes the measured distance read as the calibration height. */
int VL53L1_performRefSpadCal(int32_t *status)
{
    TRACE;
    static const uint8_t enables[6] = { 0xFF, 0x0F, 0, 0, 0, 0 };
    memcpy(s.cal.refSpadEnables, enables, 6);
    s.cal.numberOfRefSpads = 12; s.cal.refSpadLocation = 2;
    *status = 0;
    return 0;
}
int VL53L1_performXTalkCalX(uint32_t height_mm, int32_t *status)
{
    TRACE;
    s.cal.xtalkPlaneOffset_kcps = env("VL53L1_SIM_XTALK_KCPS", 0.0f);
    s.cal.xtalkXPlaneGradient_kcps = s.cal.xtalkYPlaneGradient_kcps = 0.0f;
    s.cal.refDistance_mm = (float)height_mm;
    *status = 0;
    return 0;
}
int VL53L1_performXTalkCal(int32_t *status) { TRACE; return VL53L1_performXTalkCalX((uint32_t)target_mm(), status); }
int VL53L1_performOffsetCal(uint32_t height_mm, uint32_t reflectance, int32_t *status)
{
    TRACE;
    s.cal.innerOffset = s.cal.outerOffset = (int32_t)height_mm - (int32_t)(target_mm() + 0.5f);
    s.cal.refDistance_mm = (float)height_mm; s.cal.refReflectancePercent = (float)reflectance;
    *status = 0;
    return 0;
}
int VL53L1_performOffsetCalX(uint32_t height_mm, int32_t *status) { TRACE; return VL53L1_performOffsetCal(height_mm, 17, status); }
int VL53L1_performMZOffsetCal(uint32_t height_mm, uint32_t reflectance, uint32_t roiCount, int32_t *status)
{
    TRACE;
    if (roiCount > MAX_ROI) return -4;
    for (uint32_t i = 0; i < roiCount; i++) {
        ZoneCal z = { i, (float)spads(&s.roi[i]), 0.0f, target_mm(), 16, 0, (float)height_mm - target_mm(), 1.0f };
        s.zoneCal[i] = z;
    }
    MzParams p = { roiCount, roiCount, height_mm, (float)reflectance, 0, MAX_ROI, 0.0f, (uint32_t)s.mode, 0.0f, 0 };
    s.mz = p;
    *status = 0;
    return 0;
}
int VL53L1_getMZOffsetCalData(MzParams *p, ZoneCal *z, uint32_t n)
{
    TRACE;
    *p = s.mz;
    for (uint32_t i = 0; i < n && i < s.mz.activeZones; i++) z[i] = s.zoneCal[i];
    return 0;
}
int VL53L1_setMZOffsetCalData(const MzParams *p, const ZoneCal *z, uint32_t n)
{
    TRACE;
    s.mz = *p;
    for (uint32_t i = 0; i < n && i < MAX_ROI && i < p->activeZones; i++) s.zoneCal[i] = z[i];
    return 0;
}

/* Getters hand back the kept calibration; setters keep the caller's. */
int VL53L1_getRefSpadEnables(CalData *c)
{
    TRACE;
    memcpy(c->refSpadEnables, s.cal.refSpadEnables, 6);
    c->numberOfRefSpads = s.cal.numberOfRefSpads; c->refSpadLocation = s.cal.refSpadLocation;
    return 0;
}
int VL53L1_setRefSpadEnables(const CalData *c)
{
    TRACE;
    memcpy(s.cal.refSpadEnables, c->refSpadEnables, 6);
    s.cal.numberOfRefSpads = c->numberOfRefSpads; s.cal.refSpadLocation = c->refSpadLocation;
    return 0;
}
int VL53L1_getRetSpadEnables(CalData *c)
{
    TRACE;
    memset(c->retSpadEnables, 0, 32);
    for (uint32_t i = 0; i < spads(&s.roi[0]) && i < 256; i++) c->retSpadEnables[i / 8] |= (uint8_t)(1u << (i % 8));
    return 0;
}
#define COPY_OFFSET(d, c) (d->innerOffset = c->innerOffset, d->outerOffset = c->outerOffset, \
    d->refPeakSignalCountRate_mcps = c->refPeakSignalCountRate_mcps, d->refActualEffectiveSpads = c->refActualEffectiveSpads, \
    d->refDistance_mm = c->refDistance_mm, d->refReflectancePercent = c->refReflectancePercent, \
    d->coverglassTransmission = c->coverglassTransmission, d->histoGainFactor = c->histoGainFactor, \
    d->stdRangingGainFactor = c->stdRangingGainFactor)
int VL53L1_getOffsetCalData(CalData *c) { TRACE; CalData *k = &s.cal; COPY_OFFSET(c, k); return 0; }
int VL53L1_setOffsetCalData(const CalData *c) { TRACE; CalData *k = &s.cal; COPY_OFFSET(k, c); return 0; }
int VL53L1_getDmaxCalData(CalData *c) { TRACE; c->refDistance_mm = s.cal.refDistance_mm; c->refReflectancePercent = s.cal.refReflectancePercent; return 0; }
#define XTALK_FIRST offsetof(CalData, xtalkPlaneOffset_kcps)
int VL53L1_getXTalkCalData(CalData *c) { TRACE; memcpy((char *)c + XTALK_FIRST, (char *)&s.cal + XTALK_FIRST, sizeof(CalData) - XTALK_FIRST); return 0; }
int VL53L1_setXTalkCalData(const CalData *c) { TRACE; memcpy((char *)&s.cal + XTALK_FIRST, (const char *)c + XTALK_FIRST, sizeof(CalData) - XTALK_FIRST); return 0; }
