/*
 * Stand-in for AdaptFileSystem.dll, the native client library of the robot controller.
 *
 * No controller can be reached here, so this library does the controller's file work
 * on a folder of this machine: the one that DclBase.ControllerUrl names (Connect's url).
 * Every top-level folder NAME of it is the storage device "NAME:"; HOME is the RobotPatch
 * device and INTERNAL a hidden one. Controller paths are "DEV:/a/b" or "/DEV/a/b", with an
 * optional "ctrl:" prefix; local paths are paths of this machine, in which '\' counts as '/'.
 * Strings cross as UTF-16; the codes returned are those of ReturnCodeRobAPI.
 * Built by stubs/AdaptFileSystem.targets into libAdaptFileSystem.dll.so.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fnmatch.h>
#include <ftw.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* ReturnCodeRobAPI */
#define NO_DATA -1001
#define FILE_NOT_FOUND -1002
#define PATH_NOT_FOUND -1003
#define TARGET_NOT_AVAILABLE -1004
#define ERR_NO_SUCH_DEVICE -1006
#define ERR_FILE_ALREADY_EXIST -1007
#define DEVICE_FULL -1010
#define ERR_PATH_ACCESS_VIOLATION -1013

/* FileType, System.IO.FileAttributes and StorageDeviceType */
#define TYPE_FILE 1
#define TYPE_DIRECTORY 2
#define ATTR_HIDDEN 0x2
#define ATTR_DIRECTORY 0x10
#define ATTR_NORMAL 0x80
#define DEVICE_OTHER 0
#define DEVICE_ROBOT_PATCH 1

typedef uint16_t char16;

typedef struct
{
	uint16_t Year, Month, Day, Hour, Minute, Second, MilliSecond;
} RobFileTime;

typedef struct
{
	char16 *Name;
	int32_t Type;
	int32_t Attributes;
} RobFileInfo;

typedef struct
{
	char16 *Name;
	int32_t Type;
	int32_t Attributes;
	int64_t Size;
	RobFileTime CreationTime;
	RobFileTime LastAccessTime;
	RobFileTime LastWriteTime;
} RobFileInfoEx;

typedef struct
{
	char16 *Name;
	int32_t Type;
	int32_t Show;
} RobStorageDeviceInfo;

typedef struct
{
	int used;
	char *root;
	char error[1024];
} Client;

static Client *clients;
static int clientCount;
static char generalError[1024];

/* ---- strings ---- */

static char *ToUtf8(const char16 *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	char *out = malloc(n * 3 + 1), *p = out;
	for (size_t i = 0; i < n; i++)
	{
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			*p++ = (char)c;
		else if (c < 0x800)
		{
			*p++ = (char)(0xC0 | c >> 6);
			*p++ = (char)(0x80 | (c & 0x3F));
		}
		else if (c < 0x10000)
		{
			*p++ = (char)(0xE0 | c >> 12);
			*p++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		}
		else
		{
			*p++ = (char)(0xF0 | c >> 18);
			*p++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*p++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*p = 0;
	return out;
}

/* Writes s as UTF-16 to dst (when not NULL); returns the number of char16 written, terminator included. */
static size_t PutUtf16(char16 *dst, const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	while (*p)
	{
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		for (; more && (*p & 0xC0) == 0x80; more--)
			c = (c << 6) | (*p++ & 0x3F);
		if (c >= 0x10000)
		{
			if (dst)
			{
				dst[n] = (char16)(0xD800 + ((c - 0x10000) >> 10));
				dst[n + 1] = (char16)(0xDC00 + ((c - 0x10000) & 0x3FF));
			}
			n += 2;
		}
		else
		{
			if (dst)
				dst[n] = (char16)c;
			n++;
		}
	}
	if (dst)
		dst[n] = 0;
	return n + 1;
}

static char16 *NewUtf16(const char *s)
{
	char16 *out = malloc(PutUtf16(NULL, s) * sizeof(char16));
	PutUtf16(out, s);
	return out;
}

/* ---- clients and errors ---- */

static Client *GetClient(int client)
{
	return client >= 0 && client < clientCount && clients[client].used ? &clients[client] : NULL;
}

static int Fail(Client *c, int code, const char *format, ...)
{
	va_list args;
	va_start(args, format);
	vsnprintf(c ? c->error : generalError, sizeof(generalError), format, args);
	va_end(args);
	return code;
}

static int CodeOf(int err)
{
	switch (err)
	{
	case ENOENT: return FILE_NOT_FOUND;
	case ENOTDIR: return PATH_NOT_FOUND;
	case EEXIST: case ENOTEMPTY: return ERR_FILE_ALREADY_EXIST;
	case ENOSPC: return DEVICE_FULL;
	default: return ERR_PATH_ACCESS_VIOLATION;
	}
}

static int FailErrno(Client *c, const char *what, const char *path)
{
	int err = errno;
	return Fail(c, CodeOf(err), "%s '%s': %s", what, path, strerror(err));
}

/* ---- paths ---- */

/* '\' counts as '/', repeated slashes as one, and a trailing slash is dropped. */
static char *Normalize(char *path)
{
	char *out = path;
	for (char *p = path; *p; p++)
	{
		char ch = *p == '\\' ? '/' : *p;
		if (ch != '/' || out == path || out[-1] != '/')
			*out++ = ch;
	}
	if (out - path > 1 && out[-1] == '/')
		out--;
	*out = 0;
	return path;
}

static char *LocalPath(const char16 *path)
{
	return Normalize(ToUtf8(path));
}

/* The local path of a controller path, or NULL if it names no storage device. */
static char *ControllerPath(Client *c, const char *path)
{
	if (strncmp(path, "ctrl:", 5) == 0)
		path += 5;
	const char *device = path, *rest;
	size_t length;
	if (*path == '/' || *path == '\\')
	{
		device = path + strspn(path, "/\\");
		length = strcspn(device, "/\\");
		rest = device + length;
	}
	else
	{
		length = strcspn(path, ":/\\");
		if (path[length] != ':')
			return NULL;
		rest = path + length + 1;
	}
	if (length == 0)
		return NULL;
	char *local = malloc(strlen(c->root) + strlen(path) + 3);
	sprintf(local, "%s/%.*s/%s", c->root, (int)length, device, rest);
	return Normalize(local);
}

static char *ResolveController(Client *c, const char16 *path)
{
	char *text = ToUtf8(path);
	char *local = ControllerPath(c, text);
	if (!local)
		Fail(c, ERR_NO_SUCH_DEVICE, "No such storage device: '%s'", text);
	free(text);
	return local;
}

/* The client and the local path of a controller path; NULL, with the code, when either is missing. */
static char *Resolve(int client, const char16 *path, Client **c, int *code)
{
	*c = GetClient(client);
	if (!*c)
	{
		*code = Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
		return NULL;
	}
	char *local = ResolveController(*c, path);
	*code = local ? 0 : ERR_NO_SUCH_DEVICE;
	return local;
}

static int IsDirectory(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static char *JoinPath(const char *folder, const char *name)
{
	char *path = malloc(strlen(folder) + strlen(name) + 2);
	sprintf(path, "%s/%s", folder, name);
	return path;
}

static int CompareNames(const void *a, const void *b)
{
	return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The sorted names in a folder that match pattern (all when NULL), after "." and ".." when withDots; NULL if the folder can't be read. */
static char **ReadNames(const char *folder, const char *pattern, int withDots, size_t *count)
{
	DIR *dir = opendir(folder);
	if (!dir)
		return NULL;
	size_t capacity = 16;
	char **names = malloc(capacity * sizeof(char *));
	*count = 0;
	if (withDots)
	{
		names[(*count)++] = strdup(".");
		names[(*count)++] = strdup("..");
	}
	size_t first = *count;
	struct dirent *entry;
	while ((entry = readdir(dir)) != NULL)
	{
		if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0)
			continue;
		if (pattern && fnmatch(pattern, entry->d_name, FNM_CASEFOLD) != 0)
			continue;
		if (*count == capacity)
			names = realloc(names, (capacity *= 2) * sizeof(char *));
		names[(*count)++] = strdup(entry->d_name);
	}
	closedir(dir);
	qsort(names + first, *count - first, sizeof(char *), CompareNames);
	return names;
}

static void FreeNames(char **names, size_t count)
{
	for (size_t i = 0; i < count; i++)
		free(names[i]);
	free(names);
}

/* ---- file information ---- */

static RobFileTime ToRobTime(struct timespec ts)
{
	struct tm t;
	localtime_r(&ts.tv_sec, &t);
	RobFileTime r = { (uint16_t)(t.tm_year + 1900), (uint16_t)(t.tm_mon + 1), (uint16_t)t.tm_mday,
		(uint16_t)t.tm_hour, (uint16_t)t.tm_min, (uint16_t)t.tm_sec, (uint16_t)(ts.tv_nsec / 1000000) };
	return r;
}

/* Fills the RobFileInfo or RobFileInfoEx at item for the entry name of local path. */
static void FillInfo(void *item, int details, const char *path, const char *name, char16 *nameText)
{
	struct stat st;
	RobFileInfoEx *info = item;
	int exists = stat(path, &st) == 0;
	int isDirectory = exists && S_ISDIR(st.st_mode);
	info->Name = nameText;
	info->Type = isDirectory ? TYPE_DIRECTORY : TYPE_FILE;
	info->Attributes = isDirectory ? ATTR_DIRECTORY : ATTR_NORMAL;
	if (name[0] == '.' && strcmp(name, ".") != 0 && strcmp(name, "..") != 0)
		info->Attributes |= ATTR_HIDDEN;
	if (details && exists)
	{
		info->Size = isDirectory ? 0 : st.st_size;
		info->CreationTime = ToRobTime(st.st_ctim);
		info->LastAccessTime = ToRobTime(st.st_atim);
		info->LastWriteTime = ToRobTime(st.st_mtim);
	}
}

/* Lists a folder, or the names in its folder that match the last part of the path. */
static int SearchItems(int client, const char16 *path, int details, void **result, int *noOfItems, int *size)
{
	Client *c;
	int code;
	char *folder = Resolve(client, path, &c, &code);
	if (!folder)
		return code;
	char *text = ToUtf8(path);
	size_t textLength = strlen(text);
	int wholeFolder = textLength == 0 || strchr("/\\:", text[textLength - 1]) != NULL;
	free(text);
	const char *pattern = NULL;
	char *slash = strrchr(folder, '/');
	if (!wholeFolder && (strpbrk(slash + 1, "*?") || !IsDirectory(folder)))
	{
		*slash = 0;
		pattern = strcmp(slash + 1, "*.*") == 0 ? "*" : slash + 1;
	}
	size_t count;
	char **names = ReadNames(folder, pattern, pattern == NULL, &count);
	if (!names)
	{
		code = Fail(c, PATH_NOT_FOUND, "Path not found: '%s'", folder);
		free(folder);
		return code;
	}
	if (count == 0)
	{
		code = Fail(c, FILE_NOT_FOUND, "No file matches '%s' in '%s'", pattern, folder);
		*noOfItems = 0;
	}
	else
	{
		size_t stride = details ? sizeof(RobFileInfoEx) : sizeof(RobFileInfo), strings = 0;
		for (size_t i = 0; i < count; i++)
			strings += PutUtf16(NULL, names[i]);
		char *block = calloc(1, count * stride + strings * sizeof(char16));
		char16 *nameText = (char16 *)(block + count * stride);
		for (size_t i = 0; i < count; i++)
		{
			char *full = JoinPath(folder, names[i]);
			PutUtf16(nameText, names[i]);
			FillInfo(block + i * stride, details, full, names[i], nameText);
			nameText += PutUtf16(NULL, names[i]);
			free(full);
		}
		*result = block;
		*noOfItems = (int)count;
		*size = (int)stride;
	}
	FreeNames(names, count);
	free(folder);
	return code;
}

/* ---- copying ---- */

static int CopyLocalFile(Client *c, const char *src, const char *dest)
{
	FILE *in = fopen(src, "rb");
	if (!in)
		return FailErrno(c, "Cannot read", src);
	FILE *out = fopen(dest, "wb");
	if (!out)
	{
		fclose(in);
		return FailErrno(c, "Cannot write", dest);
	}
	char buffer[65536];
	size_t n;
	int code = 0;
	while ((n = fread(buffer, 1, sizeof(buffer), in)) > 0)
	{
		if (fwrite(buffer, 1, n, out) != n)
		{
			code = FailErrno(c, "Cannot write", dest);
			break;
		}
	}
	fclose(in);
	if (fclose(out) != 0 && code == 0)
		code = FailErrno(c, "Cannot write", dest);
	return code;
}

static int CopyLocalTree(Client *c, const char *src, const char *dest)
{
	size_t count;
	char **names = ReadNames(src, NULL, 0, &count);
	if (!names)
		return Fail(c, PATH_NOT_FOUND, "Path not found: '%s'", src);
	int code = 0;
	if (mkdir(dest, 0777) != 0 && errno != EEXIST)
		code = FailErrno(c, "Cannot create", dest);
	for (size_t i = 0; code == 0 && i < count; i++)
	{
		char *from = JoinPath(src, names[i]);
		char *to = JoinPath(dest, names[i]);
		code = IsDirectory(from) ? CopyLocalTree(c, from, to) : CopyLocalFile(c, from, to);
		free(from);
		free(to);
	}
	FreeNames(names, count);
	return code;
}

/* Copies between two local paths, each given as a controller path or as a local one. */
static int Copy(int client, const char16 *src, int srcIsController, const char16 *dest, int destIsController, int tree)
{
	Client *c = GetClient(client);
	if (!c)
		return Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
	char *from = srcIsController ? ResolveController(c, src) : LocalPath(src);
	char *to = destIsController ? ResolveController(c, dest) : LocalPath(dest);
	int code = ERR_NO_SUCH_DEVICE;
	if (from && to)
	{
		if (tree)
			code = CopyLocalTree(c, from, to);
		else if (IsDirectory(from))
			code = Fail(c, FILE_NOT_FOUND, "Not a file: '%s'", from);
		else
			code = CopyLocalFile(c, from, to);
	}
	free(from);
	free(to);
	return code;
}

static int RemoveEntry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
	return remove(path);
}

/* ---- exported entry points ---- */

int Connect(const char16 *url, uint32_t clientID, int32_t *client)
{
	char *root = url ? LocalPath(url) : NULL;
	if (!root || !IsDirectory(root))
	{
		Fail(NULL, TARGET_NOT_AVAILABLE, "Cannot connect to the controller at '%s'", root ? root : "");
		free(root);
		return TARGET_NOT_AVAILABLE;
	}
	int slot = 0;
	while (slot < clientCount && clients[slot].used)
		slot++;
	if (slot == clientCount)
		clients = realloc(clients, ++clientCount * sizeof(Client));
	memset(&clients[slot], 0, sizeof(Client));
	clients[slot].used = 1;
	clients[slot].root = root;
	*client = slot;
	return 0;
}

void Disconnect(int client)
{
	Client *c = GetClient(client);
	if (c)
	{
		free(c->root);
		c->used = 0;
	}
}

int HandleEnvironmentVariable(int client, const char16 *path, char16 **result)
{
	Client *c = GetClient(client);
	*result = NULL;
	if (!c)
		return Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
	char *text = ToUtf8(path);
	size_t capacity = (strlen(text) + 1) * (strlen(c->root) + 10);
	char *out = malloc(capacity), *o = out;
	const char *p = text;
	int code = 0;
	while (*p && code == 0)
	{
		size_t length = *p == '(' ? strspn(p + 1, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_") : 0;
		if (length == 0 || strncmp(p + 1 + length, "$)", 2) != 0)
		{
			*o++ = *p++;
			continue;
		}
		char name[64];
		snprintf(name, sizeof(name), "%.*s", (int)length, p + 1);
		char *folder = JoinPath(c->root, name);
		int isKnown = strcmp(name, "HOME") == 0 || strcmp(name, "SYSTEM") == 0
			|| strcmp(name, "RELEASE") == 0 || strcmp(name, "INTERNAL") == 0;
		if (!isKnown || !IsDirectory(folder))
			code = Fail(c, NO_DATA, "No environment variable '%s$'", name);
		else if (strcmp(name, "INTERNAL") == 0)
			o += sprintf(o, "%s", folder);
		else
			o += sprintf(o, "%s:/", name);
		free(folder);
		p += length + 3;
	}
	*o = 0;
	if (code == 0)
		*result = NewUtf16(out);
	free(out);
	free(text);
	return code;
}

int Search(int client, const char16 *path, void **result, int *noOfItems, int *size)
{
	return SearchItems(client, path, 0, result, noOfItems, size);
}

int SearchWithDetails(int client, const char16 *path, void **result, int *noOfItems, int *size)
{
	return SearchItems(client, path, 1, result, noOfItems, size);
}

int GetFileInfo(int client, const char16 *path, RobFileInfoEx **info, int *size)
{
	Client *c;
	int code;
	char *local = Resolve(client, path, &c, &code);
	struct stat st;
	if (local && stat(local, &st) != 0)
		code = FailErrno(c, "Cannot find", local);
	else if (local)
	{
		const char *name = strrchr(local, '/') + 1;
		char *block = calloc(1, sizeof(RobFileInfoEx) + PutUtf16(NULL, name) * sizeof(char16));
		char16 *nameText = (char16 *)(block + sizeof(RobFileInfoEx));
		PutUtf16(nameText, name);
		FillInfo(block, 1, local, name, nameText);
		*info = (RobFileInfoEx *)block;
		*size = sizeof(RobFileInfoEx);
	}
	free(local);
	return code;
}

int DirectoryExists(int client, const char16 *path, int32_t *bExist)
{
	Client *c = GetClient(client);
	if (!c)
		return Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
	char *text = ToUtf8(path);
	char *local = ControllerPath(c, text);
	*bExist = local != NULL && IsDirectory(local);
	free(local);
	free(text);
	return 0;
}

int CreateDir(int client, const char16 *path)
{
	Client *c;
	int code;
	char *local = Resolve(client, path, &c, &code);
	if (local && mkdir(local, 0777) != 0)
		code = FailErrno(c, "Cannot create directory", local);
	free(local);
	return code;
}

int RemoveDir(int client, const char16 *path, int recursive)
{
	Client *c;
	int code;
	char *local = Resolve(client, path, &c, &code);
	if (local && !IsDirectory(local))
		code = Fail(c, PATH_NOT_FOUND, "No directory '%s'", local);
	else if (local && (recursive ? nftw(local, RemoveEntry, 16, FTW_DEPTH | FTW_PHYS) : rmdir(local)) != 0)
		code = FailErrno(c, "Cannot remove directory", local);
	free(local);
	return code;
}

int DelFile(int client, const char16 *path)
{
	Client *c;
	int code;
	char *local = Resolve(client, path, &c, &code);
	if (local && unlink(local) != 0)
		code = FailErrno(c, "Cannot remove file", local);
	free(local);
	return code;
}

int Rename(int client, const char16 *srcPath, const char16 *newPath)
{
	Client *c = GetClient(client);
	if (!c)
		return Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
	char *from = ResolveController(c, srcPath);
	char *newText = ToUtf8(newPath);
	char *to = NULL;
	if (from && strpbrk(newText, ":/\\") == NULL)
	{
		/* a bare name renames the file in its folder */
		to = malloc(strlen(from) + strlen(newText) + 2);
		sprintf(to, "%.*s/%s", (int)(strrchr(from, '/') - from), from, newText);
	}
	else if (from)
		to = ResolveController(c, newPath);
	int code = ERR_NO_SUCH_DEVICE;
	if (from && to)
	{
		struct stat st;
		if (stat(to, &st) == 0)
			code = Fail(c, ERR_FILE_ALREADY_EXIST, "File already exists: '%s'", to);
		else
			code = rename(from, to) == 0 ? 0 : FailErrno(c, "Cannot rename", from);
	}
	free(from);
	free(to);
	free(newText);
	return code;
}

int CopyFileExx(int client, const char16 *srcPath, const char16 *newPath)
{
	return Copy(client, srcPath, 1, newPath, 1, 0);
}

int CopyDirectoryEx(int client, const char16 *srcPath, const char16 *newPath)
{
	return Copy(client, srcPath, 1, newPath, 1, 1);
}

int PutFile(int client, const char16 *srcPath, const char16 *destPath)
{
	return Copy(client, srcPath, 0, destPath, 1, 0);
}

int PutDirectory(int client, const char16 *localName, const char16 *remoteName)
{
	return Copy(client, localName, 0, remoteName, 1, 1);
}

int GetFile(int client, const char16 *srcPath, const char16 *destPath)
{
	return Copy(client, srcPath, 1, destPath, 0, 0);
}

int GetDirectory(int client, const char16 *remoteName, const char16 *localName)
{
	return Copy(client, remoteName, 1, localName, 0, 1);
}

int GetStorageDevices(int client, RobStorageDeviceInfo **result, int *noOfItems, int *size)
{
	Client *c = GetClient(client);
	if (!c)
		return Fail(NULL, TARGET_NOT_AVAILABLE, "Not connected");
	size_t entries, count = 0, strings = 0;
	char **names = ReadNames(c->root, NULL, 0, &entries);
	if (!names)
		return FailErrno(c, "Cannot read", c->root);
	for (size_t i = 0; i < entries; i++)
	{
		/* keep the folders, named "NAME:" */
		char *path = JoinPath(c->root, names[i]);
		if (names[i][0] != '.' && IsDirectory(path))
		{
			names[count] = realloc(names[i], strlen(names[i]) + 2);
			strcat(names[count], ":");
			strings += PutUtf16(NULL, names[count++]);
		}
		else
			free(names[i]);
		free(path);
	}
	char *block = calloc(1, count * sizeof(RobStorageDeviceInfo) + strings * sizeof(char16));
	char16 *nameText = (char16 *)(block + count * sizeof(RobStorageDeviceInfo));
	for (size_t i = 0; i < count; i++)
	{
		RobStorageDeviceInfo *device = (RobStorageDeviceInfo *)block + i;
		device->Name = nameText;
		device->Type = strcmp(names[i], "HOME:") == 0 ? DEVICE_ROBOT_PATCH : DEVICE_OTHER;
		device->Show = strcmp(names[i], "INTERNAL:") != 0;
		nameText += PutUtf16(nameText, names[i]);
		free(names[i]);
	}
	free(names);
	*result = (RobStorageDeviceInfo *)block;
	*noOfItems = (int)count;
	*size = sizeof(RobStorageDeviceInfo);
	return 0;
}

int GetLastErrorInfo(int client, char16 **text)
{
	Client *c = GetClient(client);
	if (!c || !c->error[0])
		return NO_DATA;
	*text = NewUtf16(c->error);
	return 0;
}

int GetLastErrorInfoGeneral(char16 **text)
{
	if (!generalError[0])
		return NO_DATA;
	*text = NewUtf16(generalError);
	return 0;
}

/* Each array, structure and string handed out is one block. */
void FreeString(void *data)
{
	free(data);
}

void FreeArray(void *data, int noOfItems)
{
	free(data);
}

void FreeInfoArray(void *data, int noOfItems)
{
	free(data);
}

void FreeInfoStructure(void *data)
{
	free(data);
}
