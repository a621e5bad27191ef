/*
 * Stand-in for coredll.dll (the Windows CE system library) and lorvotor32.dll (the maker's native
 * helper), which do not exist here. Built into one shared library that Y2.exe.config maps both
 * names to. Only the entry points that Y2 calls are here.
 *
 * Under Mono an HDC from Graphics.GetHdc() is libgdiplus's GpGraphics*, and Font.ToHfont()
 * returns the GpFont*. Text and rectangles are drawn and fonts measured through libgdiplus on a
 * graphics made from the HDC; BitBlt copies pixels of the HDC's cairo target. Pens and brushes
 * are this library's own small objects. Device, window and input-method calls give plain answers.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { float X, Y, Width, Height; } RectF;

/* libgdiplus */
int GdipCreateFromHDC(void *hdc, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipCreateSolidFill(uint32_t argb, void **brush);
int GdipDeleteBrush(void *brush);
int GdipCreatePen1(uint32_t argb, float width, int unit, void **pen);
int GdipDeletePen(void *pen);
int GdipFillRectangleI(void *graphics, void *brush, int x, int y, int w, int h);
int GdipDrawRectangleI(void *graphics, void *pen, int x, int y, int w, int h);
int GdipDrawString(void *graphics, const WCHAR *s, int len, void *font, const RectF *layout, void *format, void *brush);
int GdipMeasureString(void *graphics, const WCHAR *s, int len, void *font, const RectF *layout, void *format,
                      RectF *box, int *chars, int *lines);
int GdipStringFormatGetGenericTypographic(void **format);
int GdipCloneStringFormat(void *format, void **clone);
int GdipDeleteStringFormat(void *format);
int GdipSetStringFormatFlags(void *format, int flags);
int GdipSetStringFormatAlign(void *format, int align);
int GdipSetStringFormatLineAlign(void *format, int align);
int GdipSetStringFormatTrimming(void *format, int trimming);
int GdipSetClipRectI(void *graphics, int x, int y, int w, int h, int mode);
int GdipGetFontHeight(void *font, void *graphics, float *height);
int GdipGetFamily(void *font, void **family);
int GdipGetFontStyle(void *font, int *style);
int GdipGetCellAscent(void *family, int style, uint16_t *ascent);
int GdipGetCellDescent(void *family, int style, uint16_t *descent);
int GdipGetLineSpacing(void *family, int style, uint16_t *spacing);
int GdipDeleteFontFamily(void *family);

/* cairo */
void *cairo_get_target(void *cr);
void *cairo_create(void *surface);
void cairo_destroy(void *cr);
void *cairo_surface_create_similar(void *other, int content, int width, int height);
void cairo_surface_destroy(void *surface);
void cairo_surface_flush(void *surface);
void cairo_surface_mark_dirty(void *surface);
void cairo_set_source_surface(void *cr, void *surface, double x, double y);
void cairo_set_operator(void *cr, int op);
void cairo_rectangle(void *cr, double x, double y, double w, double h);
void cairo_fill(void *cr);
int cairo_surface_get_type(void *surface);
void *cairo_xlib_surface_get_display(void *surface);

/* Xlib */
int XFlush(void *display);

#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_BOTTOM 0x8
#define DT_WORDBREAK 0x10
#define DT_END_ELLIPSIS 0x8000
#define ETO_OPAQUE 2
#define ETO_CLIPPED 4
#define OBJ_PEN 1
#define OBJ_BRUSH 2
#define OBJ_FONT 6

/* A pen or brush of this library; any other handle selected into an HDC is a font. */
#define OBJ_MAGIC 0x59324F42u
typedef struct { uint32_t magic; int type; int color; } GdiObject;

/* What is selected into an HDC. */
typedef struct { void *hdc; void *font; void *pen; void *brush; int text; int back; } DcState;
#define MAX_DC 64
static DcState s_dcs[MAX_DC];
static int s_next_dc;

static DcState *dc_state(void *hdc)
{
	int i;
	for (i = 0; i < MAX_DC; i++) {
		if (s_dcs[i].hdc == hdc)
			return &s_dcs[i];
	}
	i = s_next_dc;
	s_next_dc = (s_next_dc + 1) % MAX_DC;
	memset(&s_dcs[i], 0, sizeof(DcState));
	s_dcs[i].hdc = hdc;
	s_dcs[i].back = 0xFFFFFF;
	return &s_dcs[i];
}

static GdiObject *as_object(void *h)
{
	GdiObject *o = (GdiObject *)h;
	return (o != NULL && o->magic == OBJ_MAGIC) ? o : NULL;
}

/* COLORREF 0x00BBGGRR to ARGB */
static uint32_t argb(int c)
{
	return 0xFF000000u | ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF);
}

static int wlen(const WCHAR *s, int n)
{
	int i = 0;
	if (n >= 0 || s == NULL)
		return s == NULL ? 0 : n;
	while (s[i])
		i++;
	return i;
}

/* The format every string is drawn and measured with: typographic, trailing spaces counted. */
static void *new_format(void)
{
	void *generic = NULL, *f = NULL;
	GdipStringFormatGetGenericTypographic(&generic);
	GdipCloneStringFormat(generic, &f);
	GdipSetStringFormatFlags(f, 0x0800 /* MeasureTrailingSpaces */ | 0x1000 /* NoWrap */);
	return f;
}

static void fill(void *g, int color, int x, int y, int w, int h)
{
	void *brush = NULL;
	if (w <= 0 || h <= 0)
		return;
	GdipCreateSolidFill(argb(color), &brush);
	GdipFillRectangleI(g, brush, x, y, w, h);
	GdipDeleteBrush(brush);
}

static void frame(void *g, int color, int x, int y, int w, int h)
{
	void *pen = NULL;
	GdipCreatePen1(argb(color), 1.0f, 2 /* UnitPixel */, &pen);
	GdipDrawRectangleI(g, pen, x, y, w - 1, h - 1);
	GdipDeletePen(pen);
}

/* DrawText: the string laid out in the rectangle by the DT_ flags, clipped to it. The
   rectangle is filled with the back colour first, as an opaque DC does. */
static void draw_text(void *g, void *font, const WCHAR *s, int n, const RECT *r, unsigned flags, int fore, int back)
{
	RectF layout = { (float)r->left, (float)r->top, (float)(r->right - r->left), (float)(r->bottom - r->top) };
	void *f, *brush = NULL;
	if (font == NULL || n <= 0 || layout.Width <= 0 || layout.Height <= 0)
		return;
	f = new_format();
	if (flags & DT_WORDBREAK)
		GdipSetStringFormatFlags(f, 0x0800);
	GdipSetStringFormatAlign(f, (flags & DT_CENTER) ? 1 : (flags & DT_RIGHT) ? 2 : 0);
	GdipSetStringFormatLineAlign(f, (flags & DT_VCENTER) ? 1 : (flags & DT_BOTTOM) ? 2 : 0);
	if (flags & DT_END_ELLIPSIS)
		GdipSetStringFormatTrimming(f, 3 /* EllipsisCharacter */);
	GdipSetClipRectI(g, r->left, r->top, r->right - r->left, r->bottom - r->top, 0);
	if (back >= 0)
		fill(g, back, r->left, r->top, r->right - r->left, r->bottom - r->top);
	GdipCreateSolidFill(argb(fore), &brush);
	GdipDrawString(g, s, n, font, &layout, f, brush);
	GdipDeleteBrush(brush);
	GdipDeleteStringFormat(f);
}

/* GDI draws at once: the drawing is sent to the X server now, not when the program next reads
   its events (it may be sleeping, as the favourites round does between its texts). */
static void drawn(void *g)
{
	void *target = cairo_get_target(((void **)g)[1]);	/* see BitBlt */
	void *display = cairo_surface_get_type(target) == 3 /* XLIB */ ? cairo_xlib_surface_get_display(target) : NULL;
	GdipDeleteGraphics(g);
	if (display != NULL)
		XFlush(display);
}

static float measure(void *g, void *font, const WCHAR *s, int n)
{
	RectF layout = { 0, 0, 100000.0f, 100000.0f }, box = { 0, 0, 0, 0 };
	void *f = new_format();
	GdipMeasureString(g, s, n, font, &layout, f, &box, NULL, NULL);
	GdipDeleteStringFormat(f);
	return box.Width;
}

/* ---- coredll.dll: GDI ---- */

void *CreateSolidBrush(int color)
{
	GdiObject *o = calloc(1, sizeof(GdiObject));
	o->magic = OBJ_MAGIC;
	o->type = OBJ_BRUSH;
	o->color = color;
	return o;
}

void *CreatePen(int style, int width, int color)
{
	GdiObject *o = (GdiObject *)CreateSolidBrush(color);
	o->type = OBJ_PEN;
	return o;
}

/* Fonts belong to their System.Drawing.Font, so only this library's objects are freed. */
int DeleteObject(void *h)
{
	GdiObject *o = as_object(h);
	int i;
	if (o == NULL)
		return 1;
	for (i = 0; i < MAX_DC; i++) {
		if (s_dcs[i].pen == h)
			s_dcs[i].pen = NULL;
		if (s_dcs[i].brush == h)
			s_dcs[i].brush = NULL;
	}
	o->magic = 0;
	free(o);
	return 1;
}

void *SelectObject(void *hdc, void *h)
{
	DcState *dc = dc_state(hdc);
	GdiObject *o = as_object(h);
	void *old;
	if (h == NULL)
		return NULL;
	if (o != NULL && o->type == OBJ_PEN) {
		old = dc->pen;
		dc->pen = h;
	} else if (o != NULL) {
		old = dc->brush;
		dc->brush = h;
	} else {
		old = dc->font;
		dc->font = h;
	}
	return old;
}

void *GetCurrentObject(void *hdc, int type)
{
	DcState *dc = dc_state(hdc);
	return type == OBJ_PEN ? dc->pen : type == OBJ_BRUSH ? dc->brush : type == OBJ_FONT ? dc->font : NULL;
}

int SetTextColor(void *hdc, int color)
{
	DcState *dc = dc_state(hdc);
	int old = dc->text;
	dc->text = color;
	return old;
}

int SetBkColor(void *hdc, int color)
{
	DcState *dc = dc_state(hdc);
	int old = dc->back;
	dc->back = color;
	return old;
}

int FillRect(void *hdc, const RECT *r, void *hbrush)
{
	GdiObject *o = as_object(hbrush);
	void *g = NULL;
	if (o == NULL || GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	fill(g, o->color, r->left, r->top, r->right - r->left, r->bottom - r->top);
	drawn(g);
	return 1;
}

int DrawTextW(void *hdc, const WCHAR *s, int n, RECT *r, unsigned flags)
{
	DcState *dc = dc_state(hdc);
	void *g = NULL;
	if (GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	draw_text(g, dc->font, s, wlen(s, n), r, flags, dc->text, dc->back);
	drawn(g);
	return r->bottom - r->top;
}

int ExtTextOutW(void *hdc, int x, int y, unsigned options, const RECT *r, const WCHAR *s, unsigned n, const int *dx)
{
	DcState *dc = dc_state(hdc);
	void *g = NULL, *f, *brush = NULL;
	RectF layout = { (float)x, (float)y, 100000.0f, 100000.0f };
	if (GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	if (r != NULL && (options & ETO_OPAQUE))
		fill(g, dc->back, r->left, r->top, r->right - r->left, r->bottom - r->top);
	if (r != NULL && (options & ETO_CLIPPED))
		GdipSetClipRectI(g, r->left, r->top, r->right - r->left, r->bottom - r->top, 0);
	if (dc->font != NULL && n > 0) {
		f = new_format();
		GdipCreateSolidFill(argb(dc->text), &brush);
		GdipDrawString(g, s, (int)n, dc->font, &layout, f, brush);
		GdipDeleteBrush(brush);
		GdipDeleteStringFormat(f);
	}
	drawn(g);
	return 1;
}

int GetCharWidth32(void *hdc, uint16_t first, uint16_t last, int *widths)
{
	DcState *dc = dc_state(hdc);
	void *g = NULL;
	unsigned c;
	if (dc->font == NULL || GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	for (c = first; c <= last; c++) {
		WCHAR ch = (WCHAR)c;
		widths[c - first] = (int)(measure(g, dc->font, &ch, 1) + 0.5f);
	}
	GdipDeleteGraphics(g);
	return 1;
}

typedef struct {
	int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth,
		tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
	WCHAR tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
	uint8_t tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRICW;

int GetTextMetricsW(void *hdc, TEXTMETRICW *tm)
{
	DcState *dc = dc_state(hdc);
	void *g = NULL, *family = NULL;
	float height = 0;
	int style = 0;
	uint16_t ascent = 1, descent = 0, spacing = 1;
	WCHAR x = 'x', w = 0xFF37;	/* ｗ: a full-width letter */
	memset(tm, 0, sizeof(TEXTMETRICW));
	if (dc->font == NULL || GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	GdipGetFontHeight(dc->font, g, &height);
	GdipGetFontStyle(dc->font, &style);
	if (GdipGetFamily(dc->font, &family) == 0) {
		GdipGetCellAscent(family, style, &ascent);
		GdipGetCellDescent(family, style, &descent);
		GdipGetLineSpacing(family, style, &spacing);
		GdipDeleteFontFamily(family);
	}
	tm->tmHeight = (int)(height + 0.5f);
	tm->tmAscent = (int)(height * ascent / (spacing ? spacing : 1) + 0.5f);
	tm->tmDescent = (int)(height * descent / (spacing ? spacing : 1) + 0.5f);
	tm->tmAveCharWidth = (int)(measure(g, dc->font, &x, 1) + 0.5f);
	tm->tmMaxCharWidth = (int)(measure(g, dc->font, &w, 1) + 0.5f);
	tm->tmWeight = (style & 1) ? 700 : 400;
	tm->tmItalic = (style & 2) ? 1 : 0;
	tm->tmUnderlined = (style & 4) ? 1 : 0;
	tm->tmStruckOut = (style & 8) ? 1 : 0;
	tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = 96;
	tm->tmFirstChar = 0x20;
	tm->tmLastChar = 0xFFFC;
	tm->tmDefaultChar = tm->tmBreakChar = 0x20;
	GdipDeleteGraphics(g);
	return 1;
}

/* The rectangle copied within one HDC, through a temporary surface (source and destination
   overlap when a view scrolls). */
int BitBlt(void *hdcDest, int xd, int yd, int w, int h, void *hdcSrc, int xs, int ys, unsigned rop)
{
	void *target, *dest_target, *tmp, *cr;
	if (hdcDest == NULL || hdcSrc == NULL || w <= 0 || h <= 0)
		return 0;
	/* the GpGraphics keeps its cairo context right after the backend field */
	target = cairo_get_target(((void **)hdcSrc)[1]);
	dest_target = cairo_get_target(((void **)hdcDest)[1]);
	cairo_surface_flush(target);
	tmp = cairo_surface_create_similar(target, 0x3000 /* COLOR_ALPHA */, w, h);
	cr = cairo_create(tmp);
	cairo_set_operator(cr, 1 /* SOURCE */);
	cairo_set_source_surface(cr, target, -xs, -ys);
	cairo_rectangle(cr, 0, 0, w, h);
	cairo_fill(cr);
	cairo_destroy(cr);
	cr = cairo_create(dest_target);
	cairo_set_operator(cr, 1);
	cairo_set_source_surface(cr, tmp, xd, yd);
	cairo_rectangle(cr, xd, yd, w, h);
	cairo_fill(cr);
	cairo_destroy(cr);
	cairo_surface_destroy(tmp);
	cairo_surface_flush(dest_target);
	return 1;
}

/* ---- coredll.dll: device and window ---- */

int GetDeviceCaps(void *hdc, int index)
{
	return (index == 88 || index == 90) ? 96 : 0;	/* LOGPIXELSX, LOGPIXELSY */
}

int GetSystemMetrics(int index)
{
	return (index == 2 || index == 3) ? 16 : 0;	/* SM_CXVSCROLL, SM_CYHSCROLL */
}

/* No subclassing here: 0 leaves ControlHooker on the default window procedure. */
void *SetWindowLong(void *hwnd, int index, void *value) { return NULL; }
int CallWindowProc(void *proc, void *hwnd, unsigned msg, unsigned wparam, int lparam) { return 0; }
void *GetCapture(void) { return NULL; }
void keybd_event(uint8_t vk, uint8_t scan, int flags, int extra) { }
int MessageBeep(unsigned type) { return 1; }

/* ---- coredll.dll: input method (there is no input context) ---- */

void *ImmGetContext(void *hwnd) { return NULL; }
int ImmReleaseContext(void *hwnd, void *himc) { return 0; }
void *ImmAssociateContext(void *hwnd, void *himc) { return NULL; }
void *ImmAssociateContextEx(void *hwnd, void *himc, unsigned flags) { return NULL; }
int ImmGetCompositionString(void *himc, unsigned index, void *buf, int len) { return 0; }
int ImmSetOpenStatus(void *himc, int open) { return 0; }

/* ---- lorvotor32.dll ---- */

typedef struct {
	int command;
	RECT rect;
	struct { int x, y; } pos;
	void *h_font;
	uint32_t fore;
	uint32_t back;
	int text_len;
	uint32_t dt_flags;
	const WCHAR *text;
} DrawInfo;

enum { CMD_TEXT, CMD_FILL_RECTANGLE, CMD_RECTANGLE };

int RenderCmd(void *hdc, int count, DrawInfo *list)
{
	void *g = NULL;
	int i;
	if (GdipCreateFromHDC(hdc, &g) != 0)
		return 0;
	for (i = 0; i < count; i++) {
		DrawInfo *d = &list[i];
		RECT *r = &d->rect;
		switch (d->command) {
		case CMD_TEXT:
			draw_text(g, d->h_font, d->text, d->text_len, r, d->dt_flags, (int)d->fore, (int)d->back);
			GdipSetClipRectI(g, -100000, -100000, 200000, 200000, 0);
			break;
		case CMD_FILL_RECTANGLE:
			fill(g, (int)d->fore, r->left, r->top, r->right - r->left, r->bottom - r->top);
			break;
		case CMD_RECTANGLE:
			frame(g, (int)d->fore, r->left, r->top, r->right - r->left, r->bottom - r->top);
			break;
		}
	}
	drawn(g);
	return count;
}

/* The phone's data connection: a flag, connected at start. */
static int s_connected = 1;

int CanConnect(const WCHAR *url) { return s_connected; }
int Connect(const WCHAR *url, int timeout) { s_connected = 1; return 0; }
int Disconnect(int timeout) { s_connected = 0; return 0; }
