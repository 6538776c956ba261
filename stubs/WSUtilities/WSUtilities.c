/*
 * Stand-in for the vendor's WSUtilities.dll, the reader of its branding file
 * (Syromex.CBS.CustomizeClient). A small working replacement: LoadCustomizeXMLFileW reads the
 * XML file through Debian's libxml2, and the other calls answer from it by name, language code
 * and type. Strings arrive as UTF-8, as Mono marshals the declarations' LPTStr on Linux.
 *
 * The file's plainest form, one element per language holding its settings and page URLs:
 *
 *   <customize>
 *     <languages>
 *       <ENG>
 *         <setting name="AID">12</setting>
 *         <setting name="EnableAD">false</setting>
 *         <url name="OrderPage">https://example.invalid/buy</url>
 *       </ENG>
 *     </languages>
 *   </customize>
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <libxml/parser.h>
#include <libxml/tree.h>

typedef int BOOL;

static xmlDocPtr doc;

enum { LANGUAGE_NAME, SETTING_NAME, URL_NAME };

static int is_element(xmlNodePtr node, const char *name)
{
    return node->type == XML_ELEMENT_NODE && (!name || strcmp((const char *)node->name, name) == 0);
}

static xmlNodePtr languages(void)
{
    xmlNodePtr root = doc ? xmlDocGetRootElement(doc) : NULL;
    for (xmlNodePtr node = root ? root->children : NULL; node; node = node->next)
        if (is_element(node, "languages"))
            return node;
    return NULL;
}

/* The element of that language; a language the file does not hold answers from its ENG element. */
static xmlNodePtr language_node(const char *language)
{
    xmlNodePtr list = languages();
    for (xmlNodePtr node = list ? list->children : NULL; node; node = node->next)
        if (is_element(node, language))
            return node;
    return language && strcmp(language, "ENG") != 0 ? language_node("ENG") : NULL;
}

/* The item of that name in that language; an empty type takes settings and URLs alike. */
static xmlNodePtr find_item(const char *name, const char *language, const char *type)
{
    xmlNodePtr lang = language_node(language);
    for (xmlNodePtr node = lang ? lang->children : NULL; node; node = node->next) {
        if (!is_element(node, type && *type ? type : NULL))
            continue;
        xmlChar *itemName = xmlGetProp(node, (const xmlChar *)"name");
        int match = itemName && strcmp((const char *)itemName, name) == 0;
        xmlFree(itemName);
        if (match)
            return node;
    }
    return NULL;
}

static BOOL copy_out(const char *text, char *buffer, int64_t size)
{
    if (!buffer || size <= 0)
        return 0;
    strncpy(buffer, text, (size_t)size - 1);
    buffer[size - 1] = '\0';
    return 1;
}

BOOL LoadCustomizeXMLFileW(const char *fileName)
{
    xmlDocPtr loaded = xmlReadFile(fileName, NULL, XML_PARSE_NONET | XML_PARSE_NOBLANKS);
    if (!loaded)
        return 0;
    if (doc)
        xmlFreeDoc(doc);
    doc = loaded;
    return 1;
}

BOOL ReadCustomizeInfoW(const char *name, const char *language, char *value, int64_t valueSize, const char *type, int64_t typeSize)
{
    (void)typeSize;
    xmlNodePtr item = find_item(name, language, type);
    if (!item)
        return 0;
    xmlChar *text = xmlNodeGetContent(item);
    BOOL ok = copy_out(text ? (const char *)text : "", value, valueSize);
    xmlFree(text);
    return ok;
}

BOOL ReadCustomizeBoolInfoW(const char *name, const char *language)
{
    char value[16];
    if (!ReadCustomizeInfoW(name, language, value, sizeof value, "", 0))
        return 0;
    return strcasecmp(value, "true") == 0 || strcmp(value, "1") == 0 || strcasecmp(value, "yes") == 0;
}

typedef struct {
    int kind;
    xmlNodePtr next;
} Enumerator;

/* Languages, or the setting or URL names of one language; valueType is not used. */
void *CustomizeNameEnumeratorW(int kind, const char *valueType, const char *language)
{
    (void)valueType;
    Enumerator *e = calloc(1, sizeof *e);
    if (!e)
        return NULL;
    e->kind = kind;
    xmlNodePtr parent = kind == LANGUAGE_NAME ? languages() : language_node(language);
    e->next = parent ? parent->children : NULL;
    return e;
}

BOOL EnumerateCustomizeNameW(void *enumerator, char *value, int64_t valueSize)
{
    Enumerator *e = enumerator;
    const char *type = e && e->kind == SETTING_NAME ? "setting" : e && e->kind == URL_NAME ? "url" : NULL;
    for (; e && e->next; e->next = e->next->next) {
        xmlNodePtr node = e->next;
        if (!is_element(node, type))
            continue;
        e->next = node->next;
        if (e->kind == LANGUAGE_NAME)
            return copy_out((const char *)node->name, value, valueSize);
        xmlChar *name = xmlGetProp(node, (const xmlChar *)"name");
        BOOL ok = copy_out(name ? (const char *)name : "", value, valueSize);
        xmlFree(name);
        return ok;
    }
    return 0;
}

void ReleaseCustomizeNameEnumerator(void *enumerator)
{
    free(enumerator);
}
