/* Stand-in for the parts of the Windows API (user32.dll, gdi32.dll) that om's Win32 class and
 * Form1.mouse_event call. Under Mono, om.exe.config maps both DLLs to this library on systems
 * other than Windows. It draws the layered overlay with Xlib and reads the bitmap with libgdiplus,
 * which Mono's Bitmap.GetHbitmap hands out. */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/shape.h>

typedef struct { int x, y; } POINT;
typedef struct { int cx, cy; } SIZE;
typedef struct { unsigned char BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat; } BLENDFUNCTION;
/* A device context: only the object selected into it is kept. */
typedef struct { void *object; } DC;

extern int GdipBitmapGetPixel(void *bitmap, int x, int y, unsigned int *argb);
extern int GdipDisposeImage(void *image);

#define MOUSEEVENTF_MOVE 0x0001

static Display *display;
static DC screen_dc;

static Display *open_display(void)
{
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

void *GetDC(void *hwnd) { return &screen_dc; }
int ReleaseDC(void *hwnd, void *dc) { return 1; }
void *CreateCompatibleDC(void *dc) { return calloc(1, sizeof(DC)); }
int DeleteDC(void *dc) { free(dc); return 1; }
int DeleteObject(void *object) { return GdipDisposeImage(object) == 0; }

void *SelectObject(void *dc, void *object)
{
    void *old = ((DC *)dc)->object;
    ((DC *)dc)->object = object;
    return old;
}

void mouse_event(int flags, int dx, int dy, int buttons, int extra)
{
    if ((flags & MOUSEEVENTF_MOVE) && open_display()) {
        XWarpPointer(display, None, None, 0, 0, 0, 0, dx, dy);
        XFlush(display);
    }
}

/* Moves and sizes the window to pptDst/psize and puts the bitmap of hdcSrc on it, each pixel's
 * alpha scaled by SourceConstantAlpha and blended over white. As on Windows, nothing of the window
 * is seen or clicked while SourceConstantAlpha is 0: its shape is made empty. */
int UpdateLayeredWindow(Window hwnd, void *hdcDst, POINT *pptDst, SIZE *psize, void *hdcSrc,
                        POINT *pptSrc, unsigned int crKey, BLENDFUNCTION *blend, unsigned int flags)
{
    Window top = hwnd, root, parent, *children;
    unsigned int count;
    void *bitmap = ((DC *)hdcSrc)->object;
    if (!open_display() || !bitmap)
        return 0;
    /* Mono's form handle is its client window: the top-level window around it is what moves. */
    while (XQueryTree(display, top, &root, &parent, &children, &count)) {
        if (children)
            XFree(children);
        if (parent == root)
            break;
        top = parent;
    }
    XMoveResizeWindow(display, top, pptDst->x, pptDst->y, psize->cx, psize->cy);
    if (top != hwnd)
        XResizeWindow(display, hwnd, psize->cx, psize->cy);
    if (blend->SourceConstantAlpha == 0) {
        XShapeCombineRectangles(display, top, ShapeBounding, 0, 0, NULL, 0, ShapeSet, Unsorted);
        XFlush(display);
        return 1;
    }
    XShapeCombineMask(display, top, ShapeBounding, 0, 0, None, ShapeSet);
    /* The pointer passes through: on Windows it does where the window is transparent, and om's
     * overlay, the one layered window here, is disabled where it is not. */
    XShapeCombineRectangles(display, top, ShapeInput, 0, 0, NULL, 0, ShapeSet, Unsorted);

    int screen = DefaultScreen(display);
    XImage *image = XCreateImage(display, DefaultVisual(display, screen), DefaultDepth(display, screen),
                                 ZPixmap, 0, malloc((size_t)psize->cx * psize->cy * 4), psize->cx, psize->cy, 32, 0);
    for (int y = 0; y < psize->cy; y++) {
        for (int x = 0; x < psize->cx; x++) {
            unsigned int argb = 0, pixel = 0;
            GdipBitmapGetPixel(bitmap, pptSrc->x + x, pptSrc->y + y, &argb);
            unsigned int alpha = (argb >> 24) * blend->SourceConstantAlpha / 255;
            for (int shift = 0; shift < 24; shift += 8) {
                unsigned int channel = (argb >> shift) & 0xff;
                pixel |= ((channel * alpha + 255 * (255 - alpha)) / 255) << shift;
            }
            XPutPixel(image, x, y, pixel);
        }
    }
    /* As on Windows, the image stays with the window: it becomes the top-level window's background,
     * which the X server repaints by itself, and Mono's client window no longer covers it. */
    Pixmap pixmap = XCreatePixmap(display, top, psize->cx, psize->cy, DefaultDepth(display, screen));
    XPutImage(display, pixmap, DefaultGC(display, screen), image, 0, 0, 0, 0, psize->cx, psize->cy);
    XDestroyImage(image);
    XSetWindowBackgroundPixmap(display, top, pixmap);
    XFreePixmap(display, pixmap);
    if (top != hwnd)
        XShapeCombineRectangles(display, hwnd, ShapeBounding, 0, 0, NULL, 0, ShapeSet, Unsorted);
    XClearWindow(display, top);
    XFlush(display);
    return 1;
}
