/*
 * Stand-in for the native colour-management library behind ColorManagerDLL
 * (014 Common.ImageQuality.CommonData). The real library is not available; this one does the
 * same jobs with the standard CIE 1931 maths from its inputs:
 *  - RGB primaries (x, y) plus a white point give an RGB->XYZ matrix;
 *  - ICCMatrixCoef: the matrix mapping target RGB to LED RGB, as 9 fixed-point shorts
 *    (1.0 = 4096), scaled so no channel is driven past full; the scale is the white decay;
 *  - ICCGamutCoverge: the overlap of the two gamut triangles in xy, as shares of each;
 *  - colour temperature <-> xy: McCamy's formula and the Kim et al. Planckian-locus spline;
 *  - the RGB luminances that mix to a given temperature's white, and the white of an RGB mix.
 *  - the fast colour-temperature rounds (ColTemCom*, behind the engine's FineGrayDLL_SpeedUp):
 *    white grays to measure, and per measured white the R, G and B gains that move it to the
 *    target white at the same luminance (from the primaries fine gray measured); a white falls
 *    on the fine-gray level nearest it, both as 16-bit codes (the levels scaled from the screen's
 *    gray depth); each round a level the measured whites fall on takes their mean gain, a level
 *    between such levels the gain interpolated between its neighbours (past the outermost, that
 *    one's); grays within the allowed error leave the list, so an empty list ends the rounds.
 * Functions that return a double return 0 on success and -1 when the inputs have no answer.
 * Built by stubs/Native/Native.csproj into ColorManager.dll.so beside the assemblies.
 */
#include <math.h>
#include <stdlib.h>

typedef struct { double Red_x, Red_y, Green_x, Green_y, Blue_x, Blue_y; } ColorGamutPARM;
typedef struct { double L, x, y; } OnePointLxy;

static void xyY_to_XYZ(double x, double y, double Y, double *v)
{
    v[0] = x / y * Y;
    v[1] = Y;
    v[2] = (1.0 - x - y) / y * Y;
}

static int invert3(const double *m, double *r)
{
    double det = m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
    if (fabs(det) < 1e-12) return -1;
    r[0] = (m[4] * m[8] - m[5] * m[7]) / det;
    r[1] = (m[2] * m[7] - m[1] * m[8]) / det;
    r[2] = (m[1] * m[5] - m[2] * m[4]) / det;
    r[3] = (m[5] * m[6] - m[3] * m[8]) / det;
    r[4] = (m[0] * m[8] - m[2] * m[6]) / det;
    r[5] = (m[2] * m[3] - m[0] * m[5]) / det;
    r[6] = (m[3] * m[7] - m[4] * m[6]) / det;
    r[7] = (m[1] * m[6] - m[0] * m[7]) / det;
    r[8] = (m[0] * m[4] - m[1] * m[3]) / det;
    return 0;
}

static void mul3(const double *a, const double *b, double *r)
{
    for (int i = 0; i < 3; i++)
        for (int j = 0; j < 3; j++)
            r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
}

/* RGB->XYZ matrix (columns are the primaries) whose (1,1,1) is the white (wx, wy) at luminance wY. */
static int rgb_to_xyz(const ColorGamutPARM *g, double wx, double wy, double wY, double *m)
{
    double p[9], inv[9], w[3], s[3];
    double xs[3] = { g->Red_x, g->Green_x, g->Blue_x }, ys[3] = { g->Red_y, g->Green_y, g->Blue_y };
    for (int c = 0; c < 3; c++)
    {
        double v[3];
        if (ys[c] <= 0) return -1;
        xyY_to_XYZ(xs[c], ys[c], 1.0, v);
        p[c] = v[0]; p[3 + c] = v[1]; p[6 + c] = v[2];
    }
    if (wy <= 0 || invert3(p, inv)) return -1;
    xyY_to_XYZ(wx, wy, wY, w);
    for (int i = 0; i < 3; i++) s[i] = inv[i * 3] * w[0] + inv[i * 3 + 1] * w[1] + inv[i * 3 + 2] * w[2];
    for (int i = 0; i < 3; i++)
        for (int c = 0; c < 3; c++) m[i * 3 + c] = p[i * 3 + c] * s[c];
    return 0;
}

void ICCMatrixCoef(short *coef, double *whiteLum, ColorGamutPARM target, ColorGamutPARM led, OnePointLxy targetWhite, OnePointLxy ledWhite)
{
    double mt[9], ml[9], mlInv[9], m[9], maxRow = 0;
    for (int i = 0; i < 9; i++) coef[i] = 0;
    *whiteLum = 0;
    if (rgb_to_xyz(&target, targetWhite.x, targetWhite.y, targetWhite.L > 0 ? targetWhite.L : 1, mt)
        || rgb_to_xyz(&led, ledWhite.x, ledWhite.y, ledWhite.L > 0 ? ledWhite.L : 1, ml)
        || invert3(ml, mlInv))
        return;
    mul3(mlInv, mt, m);
    for (int i = 0; i < 3; i++)
    {
        double row = m[i * 3] + m[i * 3 + 1] + m[i * 3 + 2];
        if (row > maxRow) maxRow = row;
    }
    *whiteLum = maxRow > 1 ? 1 / maxRow : 1;
    for (int i = 0; i < 9; i++) coef[i] = (short)lround(m[i] * *whiteLum * 4096);
}

static double area(const double *px, const double *py, int n)
{
    double a = 0;
    for (int i = 0; i < n; i++) a += px[i] * py[(i + 1) % n] - px[(i + 1) % n] * py[i];
    return fabs(a) / 2;
}

/* Sutherland-Hodgman: clip the polygon by each edge of the triangle (either winding). */
static int clip(const double *tx, const double *ty, double *px, double *py, int n)
{
    double orient = (tx[1] - tx[0]) * (ty[2] - ty[0]) - (ty[1] - ty[0]) * (tx[2] - tx[0]) > 0 ? 1 : -1;
    for (int e = 0; e < 3 && n > 0; e++)
    {
        double ax = tx[e], ay = ty[e], bx = tx[(e + 1) % 3], by = ty[(e + 1) % 3];
        double ox[16], oy[16];
        int m = 0;
        for (int i = 0; i < n; i++)
        {
            double cx = px[i], cy = py[i], dx = px[(i + 1) % n], dy = py[(i + 1) % n];
            double sc = orient * ((bx - ax) * (cy - ay) - (by - ay) * (cx - ax));
            double sd = orient * ((bx - ax) * (dy - ay) - (by - ay) * (dx - ax));
            if (sc >= 0) { ox[m] = cx; oy[m++] = cy; }
            if ((sc >= 0) != (sd >= 0))
            {
                double t = sc / (sc - sd);
                ox[m] = cx + t * (dx - cx); oy[m++] = cy + t * (dy - cy);
            }
        }
        for (int i = 0; i < m; i++) { px[i] = ox[i]; py[i] = oy[i]; }
        n = m;
    }
    return n;
}

void ICCGamutCoverge(double *gamutCoverge, double *gamutConvert, ColorGamutPARM led, ColorGamutPARM target)
{
    double lx[3] = { led.Red_x, led.Green_x, led.Blue_x }, ly[3] = { led.Red_y, led.Green_y, led.Blue_y };
    double tx[3] = { target.Red_x, target.Green_x, target.Blue_x }, ty[3] = { target.Red_y, target.Green_y, target.Blue_y };
    double px[16] = { lx[0], lx[1], lx[2] }, py[16] = { ly[0], ly[1], ly[2] };
    double la = area(lx, ly, 3), ta = area(tx, ty, 3);
    int n = clip(tx, ty, px, py, 3);
    double overlap = n > 2 ? area(px, py, n) : 0;
    /* The share of the LED gamut inside the target, and the share of the target the LED covers. */
    *gamutCoverge = la > 0 ? overlap / la : 0;
    *gamutConvert = ta > 0 ? overlap / ta : 0;
}

double GetColorTemperatureFromXY(double x, double y, double *temperature)
{
    if (fabs(0.1858 - y) < 1e-9) return -1;
    double n = (x - 0.3320) / (0.1858 - y);
    *temperature = 449 * n * n * n + 3525 * n * n + 6823.3 * n + 5520.33;
    return *temperature > 0 ? 0 : -1;
}

double GetXYFromTemperature(double t, double *x, double *y)
{
    double xc, yc;
    if (t < 1667 || t > 25000) return -1;
    if (t <= 4000)
        xc = -0.2661239e9 / (t * t * t) - 0.2343589e6 / (t * t) + 0.8776956e3 / t + 0.179910;
    else
        xc = -3.0258469e9 / (t * t * t) + 2.1070379e6 / (t * t) + 0.2226347e3 / t + 0.240390;
    if (t <= 2222)
        yc = -1.1063814 * xc * xc * xc - 1.34811020 * xc * xc + 2.18555832 * xc - 0.20219683;
    else if (t <= 4000)
        yc = -0.9549476 * xc * xc * xc - 1.37418593 * xc * xc + 2.09137015 * xc - 0.16748867;
    else
        yc = 3.0817580 * xc * xc * xc - 5.87338670 * xc * xc + 3.75112997 * xc - 0.37001483;
    *x = xc;
    *y = yc;
    return 0;
}

double GetRGBLumFromTemperature(double t, double rx, double ry, double gx, double gy, double bx, double by, double whiteLum, double *redLum, double *greenLum, double *blueLum)
{
    double wx, wy, m[9];
    ColorGamutPARM g = { rx, ry, gx, gy, bx, by };
    if (GetXYFromTemperature(t, &wx, &wy) || rgb_to_xyz(&g, wx, wy, whiteLum, m)) return -1;
    /* Row 1 of the matrix is each primary's luminance in the mix. */
    *redLum = m[3];
    *greenLum = m[4];
    *blueLum = m[5];
    return (m[3] < 0 || m[4] < 0 || m[5] < 0) ? -1 : 0;
}

void RGBCxCyToWhiteCxCy(double rl, double rx, double ry, double gl, double gx, double gy, double bl, double bx, double by, double *whiteLum, double *whiteX, double *whiteY)
{
    double r[3] = { 0 }, g[3] = { 0 }, b[3] = { 0 };
    if (ry > 0) xyY_to_XYZ(rx, ry, rl, r);
    if (gy > 0) xyY_to_XYZ(gx, gy, gl, g);
    if (by > 0) xyY_to_XYZ(bx, by, bl, b);
    double X = r[0] + g[0] + b[0], Y = r[1] + g[1] + b[1], Z = r[2] + g[2] + b[2], s = X + Y + Z;
    *whiteLum = Y;
    *whiteX = s > 0 ? X / s : 0;
    *whiteY = s > 0 ? Y / s : 0;
}

/* The engine's LED_parameters (014 DataStructures.cs), field for field. */
typedef struct {
    int ngrayLevel, lowmidhigh, lowngrayuniformity_r, lowngrayuniformity_g, lowngrayuniformity_b;
    double visualrefreshrate, fieldfrequency;
    int gammaMax, steplength;
    int standerlut[1500];
    int standerlutsize;
    int standerlutwhite[1021];
    int standerlutwhitesize;
    int coef22bit[3][2048];
    int coef[3][2048];
    int CaliLUTSubSecMagBits[9];
    double data[3][4500];
    double lumtarget[3][1021];
    int coef24Bit[3][2048];
    int CaliLUTSubSecMagBits24Bit[21];
    int Pwm_Lut[3][192];
    double lumExtendtarget[3][2048];
} LED_parameters;

#define WHITE_TOP 1020
#define GRADIENT_STEPS 16

static void gradient(int bottom, int top, int *bind, int *size)
{
    int n = 0;
    if (bottom < 0) bottom = 0;
    if (top > WHITE_TOP) top = WHITE_TOP;
    for (int i = 0; i <= GRADIENT_STEPS && bottom <= top; i++)
    {
        int index = bottom + (top - bottom) * i / GRADIENT_STEPS;
        if (n == 0 || bind[n - 1] != index) bind[n++] = index;
    }
    *size = n;
}

void ColTemComGetBindnGray(int startIndex, int *bind, int *size)
{
    gradient(startIndex, WHITE_TOP, bind, size);
}

void ColTemComGenerator(int bottom, int top, int *bind, int *size)
{
    gradient(bottom, top, bind, size);
}

/* Below startIndex the white keeps the fine-gray coefficients; a top coefficient that jumps by
 * more than a quarter from the one below takes that one's value. */
void ColTemComRepair(LED_parameters *screen, const LED_parameters *fineGray, int startIndex)
{
    int n = screen->standerlutsize;
    for (int c = 0; c < 3; c++)
    {
        for (int i = 0; i < startIndex && i < n && i < 1024; i++)
        {
            screen->coef22bit[c][i] = fineGray->coef22bit[c][i];
            screen->coef[c][2 * i] = fineGray->coef[c][2 * i];
            screen->coef[c][2 * i + 1] = fineGray->coef[c][2 * i + 1];
        }
        if (n >= 2 && n <= 1024 && fabs((double)screen->coef22bit[c][n - 1] - screen->coef22bit[c][n - 2]) > 0.25 * screen->coef22bit[c][n - 2])
        {
            screen->coef22bit[c][n - 1] = screen->coef22bit[c][n - 2];
            screen->coef[c][2 * n - 2] = screen->coef[c][2 * n - 4];
            screen->coef[c][2 * n - 1] = screen->coef[c][2 * n - 3];
        }
    }
}

/* A fine-gray level's gray, kept at the screen's gray depth (ngrayLevel bits), as the 16-bit code
 * the whites are shown in (the meter too takes a shown gray as a 16-bit code). */
static int level_gray(const LED_parameters *screen, int level)
{
    int depth = screen->ngrayLevel;
    return depth > 0 && depth < 16 ? (int)lround(screen->standerlut[level] * 65535.0 / ((1 << depth) - 1)) : screen->standerlut[level];
}

/* The fine-gray level whose gray is nearest a white gray. */
static int nearest_level(const LED_parameters *screen, int gray)
{
    int best = 0;
    for (int i = 1; i < screen->standerlutsize && i < 1024; i++)
        if (abs(level_gray(screen, i) - gray) < abs(level_gray(screen, best) - gray)) best = i;
    return best;
}

/* R, G, B luminances mixing to (x, y, lum) with the primaries fine gray measured at its top. */
static int channel_lums(const LED_parameters *screen, double x, double y, double lum, double *out)
{
    int top = screen->standerlutsize - 1;
    double m[9], inv[9], v[3];
    if (top < 0 || y <= 0) return -1;
    for (int c = 0; c < 3; c++)
    {
        double px = screen->data[c][top * 3], py = screen->data[c][top * 3 + 1];
        if (py <= 0) return -1;
        m[c] = px / py;
        m[3 + c] = 1;
        m[6 + c] = (1 - px - py) / py;
    }
    if (invert3(m, inv)) return -1;
    xyY_to_XYZ(x, y, lum, v);
    for (int i = 0; i < 3; i++)
        out[i] = inv[i * 3] * v[0] + inv[i * 3 + 1] * v[1] + inv[i * 3 + 2] * v[2];
    return 0;
}

/* One round over the measured whites; keep decides which grays stay in the list. A level the
 * round's measured whites fall on takes their mean gain; any other level from the lowest to the
 * highest level the round's whites fall on takes the gain interpolated (by gray) between the
 * nearest measured levels on either side, or the nearest one's when one side has none. */
static void round_whites(LED_parameters *screen, const double *whitePoint, int *bind, int *size, const double *measures,
    double judgeX, double judgeY, double judgeZ, int keepAll, int lowGray, int dropLowGray)
{
    double gains[3][1024] = { { 0 } };
    int counts[1024] = { 0 };
    int kept = 0, first = 1024, last = -1;
    for (int j = 0; j < *size; j++)
    {
        const double *m = measures + j * 3;
        double now[3], want[3], mv[3], tv[3];
        int white = bind[j];
        int level = nearest_level(screen, screen->standerlutwhite[white]);
        if (level < first) first = level;
        if (level > last) last = level;
        if (m[1] <= 0 || channel_lums(screen, m[0], m[1], m[2], now) || channel_lums(screen, whitePoint[0], whitePoint[1], m[2], want))
            continue;
        xyY_to_XYZ(m[0], m[1], m[2], mv);
        xyY_to_XYZ(whitePoint[0], whitePoint[1], m[2], tv);
        counts[level]++;
        for (int c = 0; c < 3; c++)
        {
            gains[c][level] += now[c] > 0 && want[c] > 0 ? want[c] / now[c] : 1;
            if (white <= WHITE_TOP) screen->lumtarget[c][white] = want[c];
        }
        int inError = fabs(mv[0] - tv[0]) > judgeX * tv[0] || fabs(mv[1] - tv[1]) > judgeY * tv[1] || fabs(mv[2] - tv[2]) > judgeZ * tv[2];
        if (keepAll || (inError && !(dropLowGray && white < lowGray)))
            bind[kept++] = white;
    }
    for (int level = first; level <= last; level++)
    {
        int below = level, above = level;
        while (below >= first && counts[below] == 0) below--;
        while (above <= last && counts[above] == 0) above++;
        if (below < first && above > last) break;
        if (below < first) below = above;
        if (above > last) above = below;
        int span = level_gray(screen, above) - level_gray(screen, below);
        double t = span > 0 ? (double)(level_gray(screen, level) - level_gray(screen, below)) / span : 0;
        for (int c = 0; c < 3; c++)
        {
            double gain = (1 - t) * gains[c][below] / counts[below] + t * gains[c][above] / counts[above];
            int coefficient = (int)lround(screen->coef22bit[c][level] * gain);
            int cut = coefficient < 0 ? 0 : coefficient > 65535 ? 65535 : coefficient;
            screen->coef22bit[c][level] = coefficient;
            screen->coef[c][2 * level] = cut & 0xFF;
            screen->coef[c][2 * level + 1] = cut >> 8;
        }
    }
    *size = kept;
}

void ColTemComPreColTemCom(LED_parameters *screen, int isOverWriteWhite, const double *whitePoint, const double *whitePeak, int caliNum,
    int *bind, int *size, const int *firstBind, int firstSize, int reserved, const double *measures, int measuresLength,
    double judgeX, double judgeY, double judgeZ)
{
    if (measuresLength < *size * 3) *size = measuresLength / 3;
    round_whites(screen, whitePoint, bind, size, measures, judgeX, judgeY, judgeZ, 1, 0, 0);
}

void ColTemComColTemCom(LED_parameters *screen, int isOverWriteWhite, const double *whitePoint, double judgeX, double judgeY, double judgeZ,
    int bottom, int top, int lowGrayPassTime, int lowGray, const int *bind2, int bind2Size, const double *whitePeak, int caliNum,
    int *bind, int *size, const double *measures)
{
    round_whites(screen, whitePoint, bind, size, measures, judgeX, judgeY, judgeZ, 0, lowGray, caliNum + 1 >= lowGrayPassTime);
}
