/*
 * Stand-in for the native C++ marshalling runtime Reflection.Marshalling.dll that 039's
 * CppTypeLibrary/CppType/CppMethod/CppInvokableMethod call, with the beam section types of the
 * plugin Sections.Plugin.dll built in, as 008's wrapper classes (Section, SectionBar, ...,
 * SectionGeneral) look them up in their static constructors: types by name, named methods by
 * overload index (a constructor per overload; for a property, 0 sets and 1 gets), destructors,
 * up- and downcasts between a section type and Section. Every argument and result is a 64-bit
 * integer; doubles travel as their bit patterns. Written from those callers.
 *
 * A section object holds its dimensions by property name. Section::GeneralSection computes the
 * general properties (area, torsion and bending moments of inertia, section moduli, shear areas,
 * shear centre, static and plastic moduli) of a bar (solid rectangle) and a pipe from their
 * dimensions, and of a SectionGeneral from its own values; for the other shapes it reports that
 * it does not compute them. Axes: y across the width, z along the height, origin at the centroid.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

static const char *property_names[] = {
    "ShearFactorY", "ShearFactorZ", "FabricationMethod", "GeneralSection",
    "Area", "Ix", "Iy", "Iz", "Iyz", "Wxmin", "Wymin", "Wzmin", "Shary", "Sharz", "Shceny", "Shcenz",
    "Sy", "Sz", "Wpy", "Wpz", "GeneralPropertiesAlgorithm",
    "Height", "Width", "WebThickness", "FlangeThicknessTop", "FlangeThicknessBottom", "FlangeWidthTop",
    "FlangeWidthBottom", "FilletRadius", "OuterWebThickness", "FlangeThickness", "FlangeWidth",
    "WebOrientation", "OverrideThickness", "DynamicThicknessParameter", "WebSpacing", "FilletRadiusInner",
    "OuterDiameter", "Thickness", "FlangeWidthTopOffset", "FlangeWidthBottomOffset"};
#define PROPERTY_COUNT ((int)(sizeof(property_names) / sizeof(property_names[0])))
enum { P_SHEARFACTORY, P_SHEARFACTORZ, P_FABRICATION, P_GENERAL, P_AREA, P_WPZ = P_AREA + 15, P_ALGORITHM,
       P_HEIGHT, P_WIDTH, P_WEBORIENTATION = 32, P_OUTERDIAMETER = 37, P_THICKNESS };

/* A type: its name, its base (index + 1, 0 for none), its properties and its constructors'
 * parameters, one overload per '|' ("A/B" sets both A and B from one argument). */
typedef struct { const char *name; int base; const char *properties; const char *constructors; } Type;

static const Type types[] = {
    {"Section", 0, "ShearFactorY ShearFactorZ FabricationMethod GeneralSection", ""},
    {"SectionBar", 1, "Height Width", "Height Width"},
    {"SectionBox", 1, "Height Width WebThickness FlangeThicknessTop FlangeThicknessBottom",
     "Height Width WebThickness FlangeThicknessTop FlangeThicknessBottom|Height Width WebThickness FlangeThicknessTop/FlangeThicknessBottom"},
    {"SectionBoxedPlateGirder", 1, "Height Width WebThickness OuterWebThickness FlangeThickness FilletRadius",
     "Height Width WebThickness OuterWebThickness FlangeThickness FilletRadius"},
    {"SectionChannel", 1, "Height FlangeWidth WebThickness FlangeThickness WebOrientation FilletRadius",
     "Height FlangeWidth WebThickness FlangeThickness WebOrientation|Height FlangeWidth WebThickness FlangeThickness FilletRadius WebOrientation"},
    {"SectionCone", 1, "OverrideThickness DynamicThicknessParameter", "OverrideThickness DynamicThicknessParameter"},
    {"SectionDoubleWebPlateGirder", 1, "Height FlangeWidth WebThickness WebSpacing FlangeThickness FilletRadius FilletRadiusInner",
     "Height FlangeWidth WebThickness WebSpacing FlangeThickness FilletRadius|Height FlangeWidth WebThickness WebSpacing FlangeThickness FilletRadius FilletRadiusInner"},
    {"SectionGeneral", 1, "Area Ix Iy Iz Iyz Wxmin Wymin Wzmin Shary Sharz Shceny Shcenz Sy Sz Wpy Wpz GeneralPropertiesAlgorithm",
     "|Area Ix Iy Iz Iyz Wxmin Wymin Wzmin Shary Sharz Shceny Shcenz Sy Sz Wpy Wpz FabricationMethod GeneralPropertiesAlgorithm"},
    {"SectionIorH", 1, "Height WebThickness FlangeThicknessTop FlangeThicknessBottom FlangeWidthTop FlangeWidthBottom FilletRadius",
     "Height WebThickness FlangeWidthTop FlangeThicknessTop FlangeWidthBottom FlangeThicknessBottom FilletRadius|Height FlangeWidthTop/FlangeWidthBottom WebThickness FlangeThicknessTop/FlangeThicknessBottom FilletRadius"},
    {"SectionL", 1, "Height FlangeWidth WebThickness FlangeThickness WebOrientation",
     "Height FlangeWidth WebThickness FlangeThickness WebOrientation"},
    {"SectionPipe", 1, "OuterDiameter Thickness", "OuterDiameter Thickness"},
    {"SectionUnsymmetricalIorH", 1, "Height WebThickness FlangeWidthTop FlangeWidthTopOffset FlangeThicknessTop FlangeWidthBottom FlangeWidthBottomOffset FlangeThicknessBottom",
     "Height WebThickness FlangeWidthTop FlangeWidthTopOffset FlangeThicknessTop FlangeWidthBottom FlangeWidthBottomOffset FlangeThicknessBottom"},
};
#define TYPE_COUNT ((int64_t)(sizeof(types) / sizeof(types[0])))
#define T_SECTION 1
#define T_BAR 2
#define T_GENERAL 8
#define T_PIPE 11
#define PLUGIN_NAME "Sections.Plugin.dll"

enum { K_CONSTRUCTOR, K_SET, K_GET, K_TAPER, K_DESTRUCTOR, K_UPCAST, K_DOWNCAST };
typedef struct { int kind, type, property, overload, target; int64_t argument_count; } Method;
typedef struct { int type; int64_t values[PROPERTY_COUNT]; } Object;
typedef struct { int plugin_loaded; } Library;

static __thread char last_error[256];

static int64_t fail(int64_t code, const char *format, const char *text)
{
    snprintf(last_error, sizeof last_error, format, text);
    return code;
}

static char *copy(const char *text) /* the runtime frees returned strings with free() */
{
    return text ? strdup(text) : NULL;
}

static const Type *type_of(int64_t handle)
{
    return handle >= 1 && handle <= TYPE_COUNT ? &types[handle - 1] : NULL;
}

static int property_index(const char *name, size_t length)
{
    for (int i = 0; i < PROPERTY_COUNT; i++)
        if (strlen(property_names[i]) == length && strncmp(property_names[i], name, length) == 0)
            return i;
    return -1;
}

/* The index-th word of a space-separated list (or of one '|' overload), its length in *length. */
static const char *word(const char *list, int index, size_t *length)
{
    for (int i = 0; *list && *list != '|'; i++) {
        size_t n = strcspn(list, " |");
        if (i == index) { *length = n; return list; }
        list += n;
        if (*list == ' ') list++;
    }
    return NULL;
}

static const char *overload_of(const char *constructors, int overload)
{
    for (; overload > 0; overload--) {
        constructors = strchr(constructors, '|');
        if (!constructors) return NULL;
        constructors++;
    }
    return constructors;
}

static int64_t constructor_count(const Type *type)
{
    int64_t count = *type->constructors ? 1 : 0;
    for (const char *c = type->constructors; *c; c++)
        if (*c == '|') count++;
    return count;
}

static int64_t word_count(const char *list)
{
    size_t length;
    int64_t count = 0;
    while (word(list, (int)count, &length)) count++;
    return count;
}

static int has_property(int64_t type, int property)
{
    for (; type; type = types[type - 1].base) {
        size_t length;
        const char *w;
        for (int i = 0; (w = word(types[type - 1].properties, i, &length)); i++)
            if (property_index(w, length) == property) return 1;
    }
    return 0;
}

static int64_t new_method(int kind, int type, int property, int overload, int target, int64_t argument_count)
{
    Method *method = malloc(sizeof *method);
    *method = (Method){kind, type, property, overload, target, argument_count};
    return (int64_t)(intptr_t)method;
}

/* ---- type library ---- */

EXPORT const char *Marshalling_GetLastError(void) { return copy(last_error[0] ? last_error : NULL); }

EXPORT int64_t TypeLibrary_Create(void) { return (int64_t)(intptr_t)calloc(1, sizeof(Library)); }

EXPORT int32_t TypeLibrary_Destroy(int64_t library)
{
    if (!library) return (int32_t)fail(0, "%s", "no type library");
    free((Library *)(intptr_t)library);
    return 1;
}

EXPORT int32_t Typelibrary_InitializePlugin(int64_t library, const char *plugin)
{
    if (!library || !plugin || strcmp(plugin, PLUGIN_NAME) != 0)
        return (int32_t)fail(0, "plugin %s not found", plugin ? plugin : "(null)");
    ((Library *)(intptr_t)library)->plugin_loaded = 1;
    return 1;
}

EXPORT int32_t Typelibrary_InitializeLayout(int64_t library) { return library != 0; }

EXPORT int64_t Typelibrary_CreateLayout(int64_t library, int64_t type)
{
    return library && type_of(type) ? (int64_t)sizeof(Object) : 0;
}

EXPORT int64_t TypeLibrary_GetTypeCount(int64_t library)
{
    if (!library) return fail(-1, "%s", "no type library");
    return ((Library *)(intptr_t)library)->plugin_loaded ? TYPE_COUNT : 0;
}

EXPORT int64_t TypeLibrary_GetType(int64_t library, int64_t index)
{
    if (index < 0 || index >= TypeLibrary_GetTypeCount(library)) return fail(-1, "%s", "type index out of range");
    return index + 1;
}

EXPORT int64_t TypeLibrary_GetTypeFromName(int64_t library, const char *name)
{
    for (int64_t i = 0; name && i < TypeLibrary_GetTypeCount(library); i++)
        if (strcmp(types[i].name, name) == 0) return i + 1;
    return fail(-1, "type %s not found", name ? name : "(null)");
}

EXPORT int64_t TypeLibrary_GetTypeFromCppTypeName(int64_t library, const char *cpp_name)
{
    if (cpp_name && strncmp(cpp_name, "Sections::", 10) == 0)
        return TypeLibrary_GetTypeFromName(library, cpp_name + 10);
    return fail(-1, "type %s not found", cpp_name ? cpp_name : "(null)");
}

/* ---- types ---- */

EXPORT const char *Type_GetName(int64_t type)
{
    return type_of(type) ? copy(type_of(type)->name) : (fail(0, "%s", "no such type"), NULL);
}

EXPORT const char *Type_GetCppTypeName(int64_t type)
{
    char name[128];
    if (!type_of(type)) return (fail(0, "%s", "no such type"), NULL);
    snprintf(name, sizeof name, "Sections::%s", type_of(type)->name);
    return copy(name);
}

EXPORT const char *Type_GetDLLName(int64_t type) { return type_of(type) ? copy(PLUGIN_NAME) : NULL; }

EXPORT int64_t Type_GetBaseType(int64_t library, int64_t type)
{
    if (!library || !type_of(type)) return fail(-1, "%s", "no such type");
    return type_of(type)->base;
}

EXPORT int32_t Type_IsClass(int64_t type) { return type_of(type) != NULL; }
EXPORT int32_t Type_IsEnum(int64_t type) { (void)type; return 0; }
EXPORT int32_t Type_IsSmartPointer(int64_t type) { (void)type; return 0; }
EXPORT int32_t Type_IsInterface(int64_t type) { (void)type; return 0; }
EXPORT int32_t Type_IsEmbedded(int64_t type) { (void)type; return 0; }
EXPORT int32_t Type_IsSmallValueType(int64_t library, int64_t type) { (void)library; (void)type; return 0; }
EXPORT int32_t Type_IsInterfaceCallback(int64_t type) { (void)type; return 0; }
EXPORT int64_t Type_GetInterfaceCount(int64_t library, int64_t type) { return library && type_of(type) ? 0 : fail(-1, "%s", "no such type"); }
EXPORT int64_t Type_GetEmbeddedCount(int64_t library, int64_t type) { return library && type_of(type) ? 0 : fail(-1, "%s", "no such type"); }
EXPORT int64_t Type_GetInterfaceType(int64_t library, int64_t type, int64_t index) { (void)library; (void)type; (void)index; return fail(-1, "%s", "interface index out of range"); }
EXPORT int64_t Type_GetEmbeddedType(int64_t library, int64_t type, int64_t index) { (void)library; (void)type; (void)index; return fail(-1, "%s", "embedded index out of range"); }
EXPORT const char *Type_GetMarshallingType(int64_t type) { (void)type; return NULL; }

EXPORT const char *EnumType_GetFormattedEnumValueName(int64_t type, int64_t value)
{
    (void)type; (void)value;
    return (fail(0, "%s", "not an enum type"), NULL);
}

static int derives(int64_t from, int64_t to)
{
    for (; type_of(from); from = type_of(from)->base)
        if (from == to) return 1;
    return 0;
}

EXPORT int32_t Type_IsConvertible(int64_t library, int64_t from, int64_t to) { return library && derives(from, to); }

/* Named methods: the constructors (named as the type), each property's setter (0) and getter (1),
 * and Section's Taper. */
EXPORT int64_t Type_GetNamedMethodCount(int64_t type, const char *name)
{
    const Type *t = type_of(type);
    if (!t || !name) return fail(-1, "%s", "no such type");
    if (strcmp(name, t->name) == 0) return constructor_count(t);
    if (type == T_SECTION && strcmp(name, "Taper") == 0) return 1;
    int property = property_index(name, strlen(name));
    return property >= 0 && has_property(type, property) ? 2 : 0;
}

EXPORT int64_t Type_GetNamedMethod(int64_t type, const char *name, int64_t index)
{
    if (index < 0 || index >= Type_GetNamedMethodCount(type, name)) return 0;
    const Type *t = type_of(type);
    if (strcmp(name, t->name) == 0) {
        const char *parameters = overload_of(t->constructors, (int)index);
        return new_method(K_CONSTRUCTOR, (int)type, -1, (int)index, 0, parameters ? word_count(parameters) : 0);
    }
    if (strcmp(name, "Taper") == 0) return new_method(K_TAPER, (int)type, -1, 0, 0, 3);
    return new_method(index == 0 ? K_SET : K_GET, (int)type, property_index(name, strlen(name)), (int)index, 0, index == 0 ? 2 : 1);
}

EXPORT int64_t Type_GetMethodCount(int64_t type)
{
    const Type *t = type_of(type);
    if (!t) return fail(-1, "%s", "no such type");
    return constructor_count(t) + 2 * word_count(t->properties) + (type == T_SECTION);
}

EXPORT int64_t Type_GetMethod(int64_t type, int64_t index)
{
    const Type *t = type_of(type);
    if (!t) return fail(-1, "%s", "no such type");
    if (index < 0 || index >= Type_GetMethodCount(type)) return 0;
    if (index < constructor_count(t)) return Type_GetNamedMethod(type, t->name, index);
    index -= constructor_count(t);
    size_t length;
    const char *w = word(t->properties, (int)(index / 2), &length);
    if (!w) return Type_GetNamedMethod(type, "Taper", 0);
    return new_method(index % 2 ? K_GET : K_SET, (int)type, property_index(w, length), (int)(index % 2), 0, index % 2 ? 1 : 2);
}

EXPORT const char *Method_GetName(int64_t handle)
{
    const Method *m = (const Method *)(intptr_t)handle;
    if (!m) return (fail(0, "%s", "no such method"), NULL);
    switch (m->kind) {
    case K_CONSTRUCTOR: return copy(types[m->type - 1].name);
    case K_TAPER: return copy("Taper");
    case K_SET: case K_GET: return copy(property_names[m->property]);
    default: return (fail(0, "%s", "a conversion or destructor has no name"), NULL);
    }
}

EXPORT int64_t Method_GetArgumentCount(int64_t handle)
{
    return handle ? ((const Method *)(intptr_t)handle)->argument_count : fail(-1, "%s", "no such method");
}

EXPORT int64_t TypeAspect_GetSize(int64_t aspect) { (void)aspect; return fail(-1, "%s", "no type aspects in this library"); }
EXPORT int32_t TypeAspect_IsTriviallyDestructible(int64_t aspect) { (void)aspect; return 0; }
EXPORT int32_t TypeAspect_IsPointer(int64_t aspect) { (void)aspect; return 0; }

/* ---- invokable methods ---- */

EXPORT int64_t InvokableMethod_Create(int64_t library, int64_t method) { return library ? method : fail(-1, "%s", "no type library"); }

EXPORT int64_t InvokableMethod_CreateDestructor(int64_t library, int64_t type)
{
    return library && type_of(type) ? new_method(K_DESTRUCTOR, (int)type, -1, 0, 0, 1) : fail(-1, "%s", "no such type");
}

EXPORT int64_t InvokableMethod_CreateUpCast(int64_t library, int64_t from, int64_t to)
{
    if (!Type_IsConvertible(library, from, to)) return fail(-1, "%s", "no upcast between these types");
    return new_method(K_UPCAST, (int)from, -1, 0, (int)to, 1);
}

EXPORT int64_t InvokableMethod_CreateDownCast(int64_t library, int64_t from, int64_t to)
{
    if (!Type_IsConvertible(library, to, from)) return fail(-1, "%s", "no downcast between these types");
    return new_method(K_DOWNCAST, (int)from, -1, 0, (int)to, 1);
}

static double real(int64_t bits) { double d; memcpy(&d, &bits, sizeof d); return d; }
static int64_t bits(double d) { int64_t b; memcpy(&b, &d, sizeof b); return b; }

static Object *new_object(int type)
{
    Object *object = calloc(1, sizeof *object);
    object->type = type;
    object->values[P_SHEARFACTORY] = object->values[P_SHEARFACTORZ] = bits(1.0);
    return object;
}

/* Solid rectangle, height h along z, width b along y. Torsion after Saint-Venant's series
 * approximation for a >= c: Ix = a c^3 (1/3 - 0.21 c/a (1 - c^4/(12 a^4))), Wx = a c^2/(3 + 1.8 c/a).
 * Shear areas I t / S (the area over which the largest shear stress gives the shear force). */
static void bar_properties(double h, double b, double p[16])
{
    double a = fmax(h, b), c = fmin(h, b);
    p[0] = b * h;
    p[1] = a * c * c * c * (1.0 / 3.0 - 0.21 * c / a * (1.0 - pow(c / a, 4) / 12.0));
    p[2] = b * h * h * h / 12.0;
    p[3] = h * b * b * b / 12.0;
    p[4] = 0.0;
    p[5] = a * c * c / (3.0 + 1.8 * c / a);
    p[6] = b * h * h / 6.0;
    p[7] = h * b * b / 6.0;
    p[12] = b * h * h / 8.0;
    p[13] = h * b * b / 8.0;
    p[8] = p[3] * h / p[13];
    p[9] = p[2] * b / p[12];
    p[10] = p[11] = 0.0;
    p[14] = b * h * h / 4.0;
    p[15] = h * b * b / 4.0;
}

/* Circular tube, outer diameter d, wall t: Ix = 2 I, Wx = Ix/ro, S = 2/3 (ro^3 - ri^3). */
static void pipe_properties(double d, double t, double p[16])
{
    double ro = d / 2.0, ri = ro - t;
    double i = M_PI / 4.0 * (pow(ro, 4) - pow(ri, 4)), s = 2.0 / 3.0 * (pow(ro, 3) - pow(ri, 3));
    p[0] = M_PI * (ro * ro - ri * ri);
    p[1] = 2.0 * i;
    p[2] = p[3] = i;
    p[4] = 0.0;
    p[5] = p[1] / ro;
    p[6] = p[7] = i / ro;
    p[8] = p[9] = i * 2.0 * t / s;
    p[10] = p[11] = 0.0;
    p[12] = p[13] = s;
    p[14] = p[15] = 2.0 * s;
}

static int64_t general_section(Object *section)
{
    double p[16];
    if (section->values[P_GENERAL]) return section->values[P_GENERAL];
    if (section->type == T_BAR)
        bar_properties(real(section->values[P_HEIGHT]), real(section->values[P_WIDTH]), p);
    else if (section->type == T_PIPE)
        pipe_properties(real(section->values[P_OUTERDIAMETER]), real(section->values[P_THICKNESS]), p);
    else if (section->type == T_GENERAL)
        for (int i = 0; i < 16; i++) p[i] = real(section->values[P_AREA + i]);
    else
        return fail(-1, "general properties of %s are not computed by this library", types[section->type - 1].name);
    Object *general = new_object(T_GENERAL);
    for (int i = 0; i < 16; i++) general->values[P_AREA + i] = bits(p[i]);
    general->values[P_FABRICATION] = section->values[P_FABRICATION];
    return (int64_t)(intptr_t)general;
}

EXPORT int32_t InvokableMethod_Invoke(int64_t handle, const int64_t *arguments, int64_t count, int64_t *result)
{
    const Method *m = (const Method *)(intptr_t)handle;
    *result = 0;
    if (!m) return (int32_t)fail(0, "%s", "no such method");
    if (count != m->argument_count) return (int32_t)fail(0, "%s", "wrong number of arguments");
    if (m->kind == K_CONSTRUCTOR) {
        Object *object = new_object(m->type);
        const char *parameters = overload_of(types[m->type - 1].constructors, m->overload);
        size_t length;
        const char *w;
        for (int i = 0; (w = word(parameters, i, &length)); i++)
            for (const char *end = w + length, *name = w; name < end;) {
                size_t n = strcspn(name, "/ |");
                int property = property_index(name, n < (size_t)(end - name) ? n : (size_t)(end - name));
                if (property >= 0) object->values[property] = arguments[i];
                name += n + 1;
            }
        *result = (int64_t)(intptr_t)object;
        return 1;
    }
    Object *object = (Object *)(intptr_t)arguments[0];
    if (!object) return (int32_t)fail(0, "%s", "null object");
    switch (m->kind) {
    case K_SET: object->values[m->property] = arguments[1]; break;
    case K_GET:
        if (m->property != P_GENERAL) *result = object->values[m->property];
        else if ((*result = general_section(object)) == -1) return 0;
        break;
    case K_TAPER: {
        Object *other = (Object *)(intptr_t)arguments[1];
        if (!other || other->type != object->type) return (int32_t)fail(0, "%s", "taper needs two sections of one type");
        Object *tapered = new_object(object->type);
        double t = real(arguments[2]);
        for (int i = 0; i < PROPERTY_COUNT; i++)
            tapered->values[i] = i == P_FABRICATION || i == P_ALGORITHM || i == P_GENERAL || i == P_WEBORIENTATION
                ? object->values[i] : bits(real(object->values[i]) + t * (real(other->values[i]) - real(object->values[i])));
        *result = (int64_t)(intptr_t)tapered;
        break;
    }
    /* 008's Dispose runs the derived destructor, then Section's on the same object: the object is
     * released once, by Section's. */
    case K_DESTRUCTOR: if (m->type == T_SECTION) free(object); break;
    case K_UPCAST: *result = arguments[0]; break;
    case K_DOWNCAST: *result = derives(object->type, m->target) ? arguments[0] : 0; break;
    }
    return 1;
}
