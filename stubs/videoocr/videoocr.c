/* Stand-in for videoocr.dll, the native library of a passport reader, a device that can't be had here.
 * It exports the functions OCR's ViewModel imports. The document on the reader is the folder named by
 * the environment variable VIDEOOCR_DOCUMENT: pictures ir.png, colour.png, uv.png, chip.png (the chip's
 * picture) and face.png; chip files DG1.bin … DG16.bin, COM.bin and SOD.bin; mrz.txt (a passport's two
 * MRZ lines, ICAO 9303) and barcode.txt. A read runs on a thread of its own and calls the registered
 * callbacks; the reader's messages go to the window given to voSethWnd as X ClientMessages that Mono's
 * X11 driver takes as posted window messages (_SWF_PostMessageAtom, data = hwnd, msg, wParam, lParam).
 * Pictures are handed over as libgdiplus bitmaps, which Image.FromHbitmap copies.
 * Built by OCR's build: gcc -shared -fPIC -o libvideoocr.so videoocr.c -ldl -lpthread */
#include <X11/Xlib.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The reader's window message and its wParam codes (see dllMessage in OCR). */
#define WM_VIDEOOCR 0x8001
enum { SCANNER_CONNECTED = 1, SCANNER_DISCONNECTED = 2, READING_START = 3, READING_END = 4, PROCESSING_COMPLETE = 5 };
#define COM_GROUP 0x80000
#define SOD_GROUP 0x100000

typedef void (*image_cb)(uint32_t *parameter, int type, void *bitmap);
typedef void (*rfid_cb)(uint32_t *parameter, const void *data, int length, int group);
typedef void (*barcode_cb)(uint32_t *parameter, int type, const char *text);
typedef void (*mrz_cb)(uint32_t *parameter, void *data);

typedef struct {
    int CameraPresent, PassportPresent, RFIDPresent, Active, Busy, MRZDecoded, RFIDDecoded, UVEnabled,
        RFIDEnabled, ColourEnabled, AutoStopEnabled, InfraredEnabled, BadDecode, DocumentPresent;
} status_t;

static status_t status;
static unsigned long window;
static int groups_required = 0x18FFFF, passive, active, stopping, terminated, mrz_valid;
static uint32_t parameter;
static image_cb on_image, on_face;
static rfid_cb on_rfid;
static barcode_cb on_barcode;
static mrz_cb on_mrz;
static pthread_t reader;
static int reading;

static const char *document(const char *name, char *path)
{
    const char *folder = getenv("VIDEOOCR_DOCUMENT");
    if (!folder) return NULL;
    snprintf(path, 4096, "%s/%s", folder, name);
    return access(path, R_OK) == 0 ? path : NULL;
}

static void post(int code)
{
    static Display *(*open_display)(const char *);
    static Atom (*intern)(Display *, const char *, Bool);
    static Status (*send)(Display *, Window, Bool, long, XEvent *);
    static int (*flush)(Display *);
    static Display *display;
    if (!window) return;
    if (!display) {
        void *x11 = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
        if (!x11) return;
        open_display = dlsym(x11, "XOpenDisplay");
        intern = dlsym(x11, "XInternAtom");
        send = dlsym(x11, "XSendEvent");
        flush = dlsym(x11, "XFlush");
        if (!(display = open_display(NULL))) return;
    }
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = intern(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)window;
    event.xclient.data.l[1] = WM_VIDEOOCR;
    event.xclient.data.l[2] = code;
    event.xclient.data.l[3] = 0;
    send(display, window, False, 0, &event);
    flush(display);
}

/* Loads a picture as a libgdiplus bitmap, the HBITMAP that Image.FromHbitmap takes. */
static void picture(image_cb callback, int type, const char *name)
{
    static int (*startup)(uintptr_t *, const void *, void *);
    static int (*from_file)(const uint16_t *, void **);
    static int (*dispose)(void *);
    char path[4096];
    if (!callback || terminated || !document(name, path)) return;
    if (!startup) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW);
        if (!gdiplus) return;
        startup = dlsym(gdiplus, "GdiplusStartup");
        from_file = dlsym(gdiplus, "GdipCreateBitmapFromFile");
        dispose = dlsym(gdiplus, "GdipDisposeImage");
        struct { uint32_t version; void *debug; int suppress_thread, suppress_codecs; } input = {1, NULL, 0, 0};
        uintptr_t token;
        startup(&token, &input, NULL);
    }
    uint16_t wide[4096];
    size_t n = 0;
    for (const unsigned char *p = (const unsigned char *)path; *p && n < 4095; n++) {
        if (*p < 0x80) wide[n] = *p++;
        else if (*p < 0xE0) { wide[n] = (p[0] & 0x1F) << 6 | (p[1] & 0x3F); p += 2; }
        else { wide[n] = (p[0] & 0x0F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
    }
    wide[n] = 0;
    void *bitmap = NULL;
    if (from_file(wide, &bitmap) == 0 && bitmap) {
        uint32_t copy = parameter;
        callback(&copy, type, bitmap);
        dispose(bitmap);
    }
}

static void chip_file(const char *name, int group)
{
    char path[4096];
    rfid_cb callback = on_rfid;
    if (!callback || terminated || !(group & groups_required) || !document(name, path)) return;
    FILE *f = fopen(path, "rb");
    if (!f) return;
    char data[65536];
    int length = (int)fread(data, 1, sizeof data, f);
    fclose(f);
    uint32_t copy = parameter;
    callback(&copy, data, length, group);
    status.RFIDDecoded = 1;
}

/* Waits between the reader's steps; false once a stop was asked for. */
static int pause_ms(int ms)
{
    for (; ms > 0 && !stopping; ms -= 50) usleep(50000);
    return !stopping;
}

static int mrz_value(char c) { return c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : 0; }

/* Whether the check digit text[n] holds for text[0] … text[n - 1]. */
static int check(const char *text, int n)
{
    static const int weight[] = {7, 3, 1};
    int sum = 0;
    for (int i = 0; i < n; i++) sum += mrz_value(text[i]) * weight[i % 3];
    return sum % 10 == mrz_value(text[n]);
}

/* A BSTR as Mono's BStr marshalling reads it here: a 32-bit length in bytes, UTF-16 characters, a zero. */
static void *bstr(const char *text, int n)
{
    uint32_t *length = malloc(4 + 2 * n + 2);
    uint16_t *chars = (uint16_t *)(length + 1);
    *length = 2 * n;
    for (int i = 0; i < n; i++) chars[i] = (unsigned char)text[i];
    chars[n] = 0;
    return chars;
}

/* A field of the MRZ: its fillers become spaces, and the spaces at its ends go. */
static void *field(const char *text, int n)
{
    char value[64];
    int start = 0, end;
    for (end = 0; end < n; end++) value[end] = text[end] == '<' ? ' ' : text[end];
    while (start < end && value[start] == ' ') start++;
    while (end > start && value[end - 1] == ' ') end--;
    return bstr(value + start, end - start);
}

/* Decodes a passport's two-line MRZ and hands its fields to the MRZ callback in ViewModel's DLL_MRZDATA order. */
static void read_mrz(void)
{
    char path[4096], lines[2][64], raw[160];
    FILE *f;
    int count = 0;
    if (terminated || !document("mrz.txt", path) || !(f = fopen(path, "r"))) return;
    while (count < 2 && fgets(lines[count], sizeof lines[0], f)) {
        lines[count][strcspn(lines[count], "\r\n")] = 0;
        if (lines[count][0]) count++;
    }
    fclose(f);
    const char *l1 = lines[0], *l2 = lines[1];
    if (count < 2 || strlen(l1) != 44 || strlen(l2) != 44) return;
    char composite[40];
    memcpy(composite, l2, 10);
    memcpy(composite + 10, l2 + 13, 7);
    memcpy(composite + 17, l2 + 21, 22);
    composite[39] = l2[43];
    mrz_valid = check(l2, 9) && check(l2 + 13, 6) && check(l2 + 21, 6) && check(l2 + 28, 14) && check(composite, 39);
    status.MRZDecoded = 1;
    mrz_cb callback = on_mrz;
    if (!callback) return;
    snprintf(raw, sizeof raw, "%s\r\n%s", l1, l2);
    const char *names = l1 + 5, *split = strstr(names, "<<");
    int last = split ? (int)(split - names) : 39;
    void *fields[12] = {bstr(raw, strlen(raw)), field(l2, 9), field(l2 + 13, 6), field(l2 + 21, 6), field(l1 + 2, 3),
                        field(l2 + 10, 3), field(names, last), field(names + last, 39 - last), field(l1, 2),
                        field(l2 + 28, 14), bstr("", 0), field(l2 + 20, 1)};
    uint32_t copy = parameter;
    callback(&copy, fields);
    for (int i = 0; i < 12; i++) free((uint32_t *)fields[i] - 1);
}

static void *read_document(void *unused)
{
    char path[4096], name[16];
    status.DocumentPresent = status.PassportPresent = document("", path) != NULL;
    status.MRZDecoded = status.RFIDDecoded = mrz_valid = 0;
    if (!status.DocumentPresent) { status.Busy = 0; reading = 0; return NULL; }
    post(READING_START);
    if (status.InfraredEnabled) picture(on_image, 0, "ir.png");
    if (pause_ms(500) && status.ColourEnabled) picture(on_image, 1, "colour.png");
    if (pause_ms(500) && status.UVEnabled) picture(on_image, 2, "uv.png");
    read_mrz();
    if (pause_ms(500) && status.RFIDEnabled) {
        chip_file("COM.bin", COM_GROUP);
        for (int g = 1; g <= 16; g++) { snprintf(name, sizeof name, "DG%d.bin", g); chip_file(name, 1 << (g - 1)); }
        chip_file("SOD.bin", SOD_GROUP);
        picture(on_image, 3, "chip.png");
    }
    if (pause_ms(500)) picture(on_face, 0, "face.png");
    if (terminated) { reading = 0; return NULL; }
    barcode_cb barcode = on_barcode;
    if (barcode && document("barcode.txt", path)) {
        FILE *f = fopen(path, "r");
        char text[1024] = "";
        if (f) { if (!fgets(text, sizeof text, f)) text[0] = 0; fclose(f); }
        uint32_t copy = parameter;
        barcode(&copy, 0, text);
    }
    status.Busy = 0;
    post(PROCESSING_COMPLETE);
    /* The document lies on the reader a while before it is taken away. */
    pause_ms(2000);
    status.DocumentPresent = status.PassportPresent = 0;
    post(READING_END);
    reading = 0;
    return NULL;
}

int voInitialiseReader(int infrared, int colour, int uv, int rfid, int autostop)
{
    terminated = 0;
    status.CameraPresent = status.RFIDPresent = status.Active = 1;
    status.InfraredEnabled = infrared;
    status.ColourEnabled = colour;
    status.UVEnabled = uv;
    status.RFIDEnabled = rfid;
    status.AutoStopEnabled = autostop;
    return 1;
}

int voStartRead(void)
{
    if (reading || terminated) return 0;
    if (reader) pthread_join(reader, NULL);
    stopping = 0;
    reading = status.Busy = 1;
    return pthread_create(&reader, NULL, read_document, NULL) == 0;
}

int voStopRead(void)
{
    stopping = 1;
    return 1;
}

/* Ends a read without waiting for it: its thread may be waiting for the window that is closing. The
 * callbacks are released: a reader initialised again needs them registered again. */
int voTerminate(void)
{
    window = 0;
    on_image = on_face = NULL;
    on_rfid = NULL;
    on_barcode = NULL;
    on_mrz = NULL;
    terminated = stopping = 1;
    status.Active = 0;
    return 1;
}

int voQueryReaderState(status_t *out)
{
    *out = status;
    return 1;
}

int voRegisterMrzCallback(mrz_cb callback, uint32_t *p) { on_mrz = callback; parameter = *p; return 1; }
int voRegisterImageCallback(image_cb callback, uint32_t *p) { on_image = callback; parameter = *p; return 1; }
int voRegisterFaceDetectImageCallback(image_cb callback, uint32_t *p) { on_face = callback; parameter = *p; return 1; }
int voRegisterRFIDDataCallback(rfid_cb callback, uint32_t *p) { on_rfid = callback; parameter = *p; return 1; }
int voRegisterBarcodeCallback(barcode_cb callback, uint32_t *p) { on_barcode = callback; parameter = *p; return 1; }

typedef struct { int type; } picture_request;

static void *take_picture(void *request)
{
    static const char *names[] = {"ir.png", "colour.png", "uv.png"};
    picture(on_image, ((picture_request *)request)->type, names[((picture_request *)request)->type]);
    free(request);
    return NULL;
}

int voGetImage(int type, int full_size)
{
    pthread_t thread;
    if (type < 0 || type > 2) return 0;
    picture_request *request = malloc(sizeof *request);
    request->type = type;
    if (pthread_create(&thread, NULL, take_picture, request) != 0) return 0;
    pthread_detach(thread);
    return 1;
}

void voSethWnd(void *handle)
{
    window = (unsigned long)handle;
    if (status.Active) post(SCANNER_CONNECTED);
}

int voSetDataGroupsRequired(int groups) { groups_required = groups; return 1; }
void voEnablePassiveAuthentication(int on) { passive = on; }
void voEnableActiveAuthentication(int on) { active = on; }
void voSetMRZValidation(int on) { }
void voSetFaceDetectionBorder(float x, float y) { }

/* Passive authentication needs the chip's SOD; active authentication its DG15 key. 1 = passed, 0 = not done. */
int voCheckPassiveAuthenticationStatus(int group)
{
    char path[4096];
    return passive && document("SOD.bin", path) ? 1 : 0;
}

int voCheckActiveAuthenticationStatus(void)
{
    char path[4096];
    return active && document("DG15.bin", path) ? 1 : 0;
}

int voGetMrzValidity(void) { return mrz_valid; }
int voGetHardwareType(void) { return 1; }

static int text(char *out, uint32_t *size, const char *value)
{
    snprintf(out, *size, "%s", value);
    *size = (uint32_t)strlen(out);
    return 1;
}

int voGetSerialNumber(char *out, uint32_t *size) { return text(out, size, "STANDIN-0001"); }
int voGetFirmwareVersion(char *out, uint32_t *size) { return text(out, size, "1.0"); }
int voGetVideoVersion(char *out, uint32_t *size) { return text(out, size, "1.0"); }
