/* Stand-in for gdi32.dll: DeleteObject, for the bitmap handles that Bitmap.GetHbitmap hands out.
   Under Mono such a handle is a GDI+ bitmap of libgdiplus (Mono maps gdi32 to libgdiplus, which has
   no DeleteObject), so deleting it disposes that bitmap; the dllmap in
   ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.dll.config sends the assembly's gdi32 calls here. */
#include <dlfcn.h>
#include <stddef.h>

typedef int (*dispose_t)(void *);

int DeleteObject(void *handle)
{
    static dispose_t dispose;
    if (!handle) return 0;
    if (!dispose)
    {
        void *lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
        if (lib) dispose = (dispose_t)dlsym(lib, "GdipDisposeImage");
    }
    return dispose && dispose(handle) == 0;
}
