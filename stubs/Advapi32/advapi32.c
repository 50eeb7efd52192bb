/*
 * Stand-in for the three registry calls of Windows' Advapi32.dll that Gur.Wow64RegistryKey
 * makes (RegOpenKeyExA, RegQueryValueExA, RegCloseKey), built as libAdvapi32.so beside
 * Rendavan.exe. It reads Mono's registry store, so what Microsoft.Win32.Registry writes is read
 * back here: the machine hive under $MONO_REGISTRY_PATH (else /etc/mono/registry), the user hive
 * under ~/.mono/registry; each key a lower-case folder, its values in values.xml.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234

#define REG_SZ 1
#define REG_EXPAND_SZ 2
#define REG_BINARY 3
#define REG_DWORD 4
#define REG_MULTI_SZ 7
#define REG_QWORD 11

typedef struct { char *dir; } key_t_;

static int is_root(uintptr_t h)
{
	return h >= 0x80000000 && h <= 0x80000005;
}

static const char *hive_dir(uintptr_t h, char *buf, size_t size)
{
	const char *machine = getenv("MONO_REGISTRY_PATH");
	const char *home = getenv("HOME");
	if (!machine)
		machine = "/etc/mono/registry";
	switch (h) {
	case 0x80000000: snprintf(buf, size, "%s/ClassesRoot", machine); break;
	case 0x80000001: snprintf(buf, size, "%s/.mono/registry/CurrentUser", home ? home : ""); break;
	case 0x80000002: snprintf(buf, size, "%s/LocalMachine", machine); break;
	case 0x80000003: snprintf(buf, size, "%s/Users", machine); break;
	case 0x80000005: snprintf(buf, size, "%s/CurrentConfig", machine); break;
	default: return NULL;
	}
	return buf;
}

uint32_t RegOpenKeyExA(uintptr_t hKey, const char *subKey, uint32_t options, int32_t sam, key_t_ **result)
{
	char base[4096], path[8192];
	const char *parent = hive_dir(hKey, base, sizeof base);
	struct stat st;
	size_t n;
	char *p;

	if (!parent && hKey && !is_root(hKey))
		parent = ((key_t_ *)hKey)->dir;
	if (!parent)
		return ERROR_INVALID_HANDLE;
	snprintf(path, sizeof path, "%s/%s", parent, subKey ? subKey : "");
	for (p = path + strlen(parent); *p; p++)
		*p = *p == '\\' ? '/' : tolower((unsigned char)*p);
	n = strlen(path);
	while (n > 1 && path[n - 1] == '/')
		path[--n] = 0;
	if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
		return ERROR_FILE_NOT_FOUND;
	*result = malloc(sizeof(key_t_));
	(*result)->dir = strdup(path);
	return ERROR_SUCCESS;
}

uint32_t RegCloseKey(key_t_ *key)
{
	if (key && !is_root((uintptr_t)key)) {
		free(key->dir);
		free(key);
	}
	return ERROR_SUCCESS;
}

/* Replaces the XML entities of text[0..len) in place and returns the new length. */
static size_t unescape(char *text, size_t len)
{
	static const char *names[] = { "&lt;", "&gt;", "&amp;", "&quot;", "&apos;" };
	static const char chars[] = "<>&\"'";
	size_t in = 0, out = 0;
	int i;

	while (in < len) {
		for (i = 0; i < 5; i++)
			if (strncmp(text + in, names[i], strlen(names[i])) == 0)
				break;
		if (i < 5) {
			text[out++] = chars[i];
			in += strlen(names[i]);
		} else
			text[out++] = text[in++];
	}
	return out;
}

static size_t base64_decode(const char *in, size_t len, unsigned char *out)
{
	static const char table[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
	uint32_t bits = 0;
	int count = 0;
	size_t n = 0, i;
	const char *c;

	for (i = 0; i < len; i++) {
		if (!(c = strchr(table, in[i])) || !in[i])
			continue;
		bits = bits << 6 | (uint32_t)(c - table);
		if ((count += 6) >= 8) {
			count -= 8;
			out[n++] = (unsigned char)(bits >> count);
		}
	}
	return n;
}

/* Finds the <value> element named name in xml; sets its type, text and text length. */
static int find_value(char *xml, const char *name, char **type, char **text, size_t *len)
{
	char *v = xml, *attr, *end;

	while ((v = strstr(v, "<value")) != NULL) {
		v += 6;
		if (!(attr = strstr(v, "name=\"")) || !(end = strchr(attr + 6, '"')))
			return 0;
		attr += 6;
		*end = 0;
		unescape(attr, strlen(attr) + 1);
		if (strcasecmp(attr, name ? name : "") != 0) {
			v = end + 1;
			continue;
		}
		if (!(*type = strstr(end + 1, "type=\"")))
			return 0;
		*type += 6;
		*strchr(*type, '"') = 0;
		*text = strchr(*type + strlen(*type) + 1, '>') + 1;
		if ((*text)[-2] == '/')
			*len = 0;
		else
			*len = strstr(*text, "</value>") - *text;
		return 1;
	}
	return 0;
}

uint32_t RegQueryValueExA(key_t_ *key, const char *valueName, uint32_t reserved, uint32_t *type, unsigned char *data, int32_t *size)
{
	char path[8300], *xml, *kind, *text, *s, *e;
	size_t len, n = 0;
	unsigned char *out;
	uint32_t rc = ERROR_SUCCESS;
	FILE *f;
	long fsize;

	if (!key || is_root((uintptr_t)key))
		return ERROR_INVALID_HANDLE;
	snprintf(path, sizeof path, "%s/values.xml", key->dir);
	if (!(f = fopen(path, "rb")))
		return ERROR_FILE_NOT_FOUND;
	fseek(f, 0, SEEK_END);
	fsize = ftell(f);
	rewind(f);
	xml = calloc(1, fsize + 1);
	fsize = (long)fread(xml, 1, fsize, f);
	fclose(f);
	if (!find_value(xml, valueName, &kind, &text, &len)) {
		free(xml);
		return ERROR_FILE_NOT_FOUND;
	}
	out = calloc(1, 2 * len + 8);
	if (strcmp(kind, "int") == 0) {
		int32_t v = (int32_t)strtol(text, NULL, 10);
		memcpy(out, &v, n = 4);
		*type = REG_DWORD;
	} else if (strcmp(kind, "qword") == 0) {
		int64_t v = strtoll(text, NULL, 10);
		memcpy(out, &v, n = 8);
		*type = REG_QWORD;
	} else if (strcmp(kind, "bytearray") == 0) {
		n = base64_decode(text, len, out);
		*type = REG_BINARY;
	} else if (strcmp(kind, "string-array") == 0) {
		text[len] = 0;
		for (s = text; (s = strstr(s, "<string>")) != NULL; s = e + 9) {
			s += 8;
			e = strstr(s, "</string>");
			n += unescape(memcpy(out + n, s, e - s), e - s);
			out[n++] = 0;
		}
		out[n++] = 0;
		*type = REG_MULTI_SZ;
	} else {
		n = unescape(memcpy(out, text, len), len);
		out[n++] = 0;
		*type = strcmp(kind, "expand") == 0 ? REG_EXPAND_SZ : REG_SZ;
	}
	if (data && (size_t)*size < n)
		rc = ERROR_MORE_DATA;
	else if (data)
		memcpy(data, out, n);
	*size = (int32_t)n;
	free(out);
	free(xml);
	return rc;
}
