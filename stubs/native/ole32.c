/* Stand-in for ole32.dll: GetRunningObjectTable and CreateBindCtx. There is no COM runtime here:
   the Running Object Table is a managed object that the Excel stand-in hands over once through
   stub_set_rot (as a COM-callable wrapper); this side keeps it with AddRef and returns it with
   AddRef. Until then it returns an empty table (nothing running). CreateBindCtx makes a small
   bind context here: it holds the objects bound to it (released by ReleaseBoundObjects), its
   bind options and named object parameters, and gives the same Running Object Table. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint32_t ULONG;
typedef uint16_t OLECHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define S_FALSE 1
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define MK_E_UNAVAILABLE ((HRESULT)0x800401E3)
#define MK_E_NOTBOUND ((HRESULT)0x800401E9)

typedef struct IUnknown IUnknown;
typedef struct {
    HRESULT (*QueryInterface)(IUnknown *, const GUID *, void **);
    ULONG (*AddRef)(IUnknown *);
    ULONG (*Release)(IUnknown *);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *vtbl; };

static IUnknown *rot;

/* ---- the table while nothing has handed one over: empty, nothing is running ---- */

typedef struct { const void *vtbl; } EmptyObj;

static HRESULT empty_QueryInterface(EmptyObj *This, const GUID *riid, void **ppv)
{
    if (!ppv) return E_POINTER;
    *ppv = This;
    return S_OK;
}
static ULONG empty_AddRef(EmptyObj *This) { return 2; }
static ULONG empty_Release(EmptyObj *This) { return 1; }
static HRESULT empty_Unavailable(EmptyObj *This) { return MK_E_UNAVAILABLE; }
static HRESULT empty_Register(EmptyObj *This, uint32_t flags, IUnknown *obj, IUnknown *moniker, uint32_t *cookie)
{
    return E_NOTIMPL;   /* only the Excel stand-in registers, in its own table */
}
static HRESULT empty_Revoke(EmptyObj *This, uint32_t cookie) { return E_INVALIDARG; }
static HRESULT empty_IsRunning(EmptyObj *This, IUnknown *moniker) { return S_FALSE; }
static HRESULT empty_GetObject(EmptyObj *This, IUnknown *moniker, IUnknown **obj)
{
    if (obj) *obj = NULL;
    return MK_E_UNAVAILABLE;
}
static HRESULT empty_Next(EmptyObj *This, ULONG celt, IUnknown **monikers, ULONG *fetched)
{
    if (fetched) *fetched = 0;
    return S_FALSE;
}
static HRESULT empty_Skip(EmptyObj *This, ULONG celt) { return S_FALSE; }
static HRESULT empty_Reset(EmptyObj *This) { return S_OK; }
static HRESULT empty_Clone(EmptyObj *This, EmptyObj **clone)
{
    *clone = This;
    return S_OK;
}

static const void *empty_enum_vtbl[] = {
    empty_QueryInterface, empty_AddRef, empty_Release, empty_Next, empty_Skip, empty_Reset, empty_Clone
};
static EmptyObj empty_enum = { empty_enum_vtbl };

static HRESULT empty_EnumRunning(EmptyObj *This, EmptyObj **ppenum)
{
    *ppenum = &empty_enum;
    return S_OK;
}

static const void *empty_rot_vtbl[] = {
    empty_QueryInterface, empty_AddRef, empty_Release, empty_Register, empty_Revoke,
    empty_IsRunning, empty_GetObject, empty_Unavailable, empty_Unavailable, empty_EnumRunning
};
static EmptyObj empty_rot = { empty_rot_vtbl };

/* Called by the Excel stand-in with its Running Object Table (NULL drops it). */
void stub_set_rot(IUnknown *table)
{
    IUnknown *old = rot;
    if (table) table->vtbl->AddRef(table);
    rot = table;
    if (old) old->vtbl->Release(old);
}

HRESULT GetRunningObjectTable(int reserved, IUnknown **pprot)
{
    if (!pprot) return E_POINTER;
    *pprot = rot ? rot : (IUnknown *)&empty_rot;
    (*pprot)->vtbl->AddRef(*pprot);
    return S_OK;
}

/* ---- bind context ---- */

typedef struct { uint32_t cbStruct, grfFlags, grfMode, dwTickCountDeadline; } BIND_OPTS;

typedef struct param { OLECHAR *key; IUnknown *obj; struct param *next; } param_t;

typedef struct BindCtx BindCtx;
typedef struct {
    HRESULT (*QueryInterface)(BindCtx *, const GUID *, void **);
    ULONG (*AddRef)(BindCtx *);
    ULONG (*Release)(BindCtx *);
    HRESULT (*RegisterObjectBound)(BindCtx *, IUnknown *);
    HRESULT (*RevokeObjectBound)(BindCtx *, IUnknown *);
    HRESULT (*ReleaseBoundObjects)(BindCtx *);
    HRESULT (*SetBindOptions)(BindCtx *, BIND_OPTS *);
    HRESULT (*GetBindOptions)(BindCtx *, BIND_OPTS *);
    HRESULT (*GetRunningObjectTable)(BindCtx *, IUnknown **);
    HRESULT (*RegisterObjectParam)(BindCtx *, OLECHAR *, IUnknown *);
    HRESULT (*GetObjectParam)(BindCtx *, OLECHAR *, IUnknown **);
    HRESULT (*EnumObjectParam)(BindCtx *, void **);
    HRESULT (*RevokeObjectParam)(BindCtx *, OLECHAR *);
} BindCtxVtbl;

struct BindCtx {
    const BindCtxVtbl *vtbl;
    ULONG refs;
    IUnknown **bound;
    int nbound, capacity;
    BIND_OPTS opts;
    param_t *params;
};

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IBindCtx = { 0x0000000e, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

static size_t olelen(const OLECHAR *s) { size_t n = 0; while (s[n]) n++; return n; }

static int olecmp(const OLECHAR *a, const OLECHAR *b)
{
    while (*a && *a == *b) { a++; b++; }
    return *a - *b;
}

static ULONG bc_AddRef(BindCtx *This) { return ++This->refs; }

static HRESULT bc_ReleaseBoundObjects(BindCtx *This)
{
    for (int i = 0; i < This->nbound; i++) This->bound[i]->vtbl->Release(This->bound[i]);
    This->nbound = 0;
    return S_OK;
}

static ULONG bc_Release(BindCtx *This)
{
    ULONG refs = --This->refs;
    if (refs == 0) {
        bc_ReleaseBoundObjects(This);
        free(This->bound);
        while (This->params) {
            param_t *p = This->params;
            This->params = p->next;
            p->obj->vtbl->Release(p->obj);
            free(p->key);
            free(p);
        }
        free(This);
    }
    return refs;
}

static HRESULT bc_QueryInterface(BindCtx *This, const GUID *riid, void **ppv)
{
    if (!ppv) return E_POINTER;
    if (memcmp(riid, &IID_IUnknown, sizeof(GUID)) && memcmp(riid, &IID_IBindCtx, sizeof(GUID))) {
        *ppv = NULL;
        return E_NOINTERFACE;
    }
    bc_AddRef(This);
    *ppv = This;
    return S_OK;
}

static HRESULT bc_RegisterObjectBound(BindCtx *This, IUnknown *obj)
{
    if (!obj) return E_INVALIDARG;
    if (This->nbound == This->capacity) {
        int capacity = This->capacity ? This->capacity * 2 : 4;
        IUnknown **bound = realloc(This->bound, capacity * sizeof(IUnknown *));
        if (!bound) return E_OUTOFMEMORY;
        This->bound = bound;
        This->capacity = capacity;
    }
    obj->vtbl->AddRef(obj);
    This->bound[This->nbound++] = obj;
    return S_OK;
}

static HRESULT bc_RevokeObjectBound(BindCtx *This, IUnknown *obj)
{
    for (int i = 0; i < This->nbound; i++)
        if (This->bound[i] == obj) {
            obj->vtbl->Release(obj);
            This->bound[i] = This->bound[--This->nbound];
            return S_OK;
        }
    return MK_E_NOTBOUND;
}

static HRESULT bc_SetBindOptions(BindCtx *This, BIND_OPTS *opts)
{
    if (!opts) return E_INVALIDARG;
    size_t n = opts->cbStruct < sizeof(BIND_OPTS) ? opts->cbStruct : sizeof(BIND_OPTS);
    memcpy(&This->opts, opts, n);
    This->opts.cbStruct = sizeof(BIND_OPTS);
    return S_OK;
}

static HRESULT bc_GetBindOptions(BindCtx *This, BIND_OPTS *opts)
{
    if (!opts) return E_INVALIDARG;
    uint32_t cb = opts->cbStruct;
    memcpy(opts, &This->opts, cb < sizeof(BIND_OPTS) ? cb : sizeof(BIND_OPTS));
    opts->cbStruct = cb;
    return S_OK;
}

static HRESULT bc_GetRunningObjectTable(BindCtx *This, IUnknown **pprot)
{
    return GetRunningObjectTable(0, pprot);
}

static param_t **find_param(BindCtx *This, const OLECHAR *key)
{
    param_t **p = &This->params;
    while (*p && olecmp((*p)->key, key)) p = &(*p)->next;
    return p;
}

static HRESULT bc_RevokeObjectParam(BindCtx *This, OLECHAR *key)
{
    if (!key) return E_INVALIDARG;
    param_t **p = find_param(This, key), *found = *p;
    if (!found) return E_INVALIDARG;
    *p = found->next;
    found->obj->vtbl->Release(found->obj);
    free(found->key);
    free(found);
    return S_OK;
}

static HRESULT bc_RegisterObjectParam(BindCtx *This, OLECHAR *key, IUnknown *obj)
{
    if (!key || !obj) return E_INVALIDARG;
    bc_RevokeObjectParam(This, key);
    param_t *p = calloc(1, sizeof(param_t));
    size_t n = (olelen(key) + 1) * sizeof(OLECHAR);
    if (!p || !(p->key = malloc(n))) { free(p); return E_OUTOFMEMORY; }
    memcpy(p->key, key, n);
    obj->vtbl->AddRef(obj);
    p->obj = obj;
    p->next = This->params;
    This->params = p;
    return S_OK;
}

static HRESULT bc_GetObjectParam(BindCtx *This, OLECHAR *key, IUnknown **obj)
{
    if (!key || !obj) return E_INVALIDARG;
    param_t *p = *find_param(This, key);
    *obj = p ? p->obj : NULL;
    if (!p) return E_INVALIDARG;
    p->obj->vtbl->AddRef(p->obj);
    return S_OK;
}

/* Enumerating the parameter names is not used by the project. */
static HRESULT bc_EnumObjectParam(BindCtx *This, void **ppenum)
{
    if (ppenum) *ppenum = NULL;
    return E_NOTIMPL;
}

static const BindCtxVtbl bindctx_vtbl = {
    bc_QueryInterface, bc_AddRef, bc_Release, bc_RegisterObjectBound, bc_RevokeObjectBound,
    bc_ReleaseBoundObjects, bc_SetBindOptions, bc_GetBindOptions, bc_GetRunningObjectTable,
    bc_RegisterObjectParam, bc_GetObjectParam, bc_EnumObjectParam, bc_RevokeObjectParam
};

HRESULT CreateBindCtx(int reserved, BindCtx **ppbc)
{
    if (!ppbc) return E_POINTER;
    BindCtx *bc = calloc(1, sizeof(BindCtx));
    *ppbc = bc;
    if (!bc) return E_OUTOFMEMORY;
    bc->vtbl = &bindctx_vtbl;
    bc->refs = 1;
    bc->opts.cbStruct = sizeof(BIND_OPTS);
    bc->opts.grfMode = 2; /* STGM_READWRITE */
    return S_OK;
}
