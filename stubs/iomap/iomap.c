/*
 * Stand-in for the Windows drives the program names (V:\EnCours, L:\PCB_lib...). Mono 6.8 still
 * takes '\' as a path separator in its managed code when MONO_IOMAP is set, but its file layer no
 * longer maps such paths, so "V:\EnCours\X" would be one odd file name in the current folder.
 * Preloaded into mono (LD_PRELOAD), this maps every path handed to the C library that holds a '\'
 * or a drive letter, as MONO_IOMAP=all did: '\' becomes '/', the last "X:" (at the start or after
 * a '/') becomes $EPDB_DRIVES/X (default /tmp/EPDB/drives/X), and a name that does not exist is
 * looked up without regard to case; making a mapped folder makes its missing parents. Other paths
 * are left alone.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <dirent.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/time.h>
#include <unistd.h>
#include <utime.h>

#define REAL(name) ((__typeof__(&name))dlsym(RTLD_NEXT, #name))

/* Each name of x_path that does not exist is looked up without regard to case in its folder; the
 * search stops at the first one found in neither way. */
static void fold_case(char *x_path)
{
    struct stat l_st;
    char l_out[PATH_MAX * 2] = "";
    char *l_save, *l_part;
    int l_missing = 0;

    if (REAL(lstat)(x_path, &l_st) == 0 || x_path[0] != '/')
        return;
    for (l_part = strtok_r(x_path + 1, "/", &l_save); l_part; l_part = strtok_r(NULL, "/", &l_save))
    {
        size_t l_len = strlen(l_out);
        snprintf(l_out + l_len, sizeof(l_out) - l_len, "/%s", l_part);
        if (l_missing || REAL(lstat)(l_out, &l_st) == 0)
            continue;
        l_out[l_len] = 0;
        DIR *l_dir = REAL(opendir)(l_len ? l_out : "/");
        struct dirent *l_ent;
        const char *l_found = l_part;
        while (l_dir && (l_ent = readdir(l_dir)))
        {
            if (strcasecmp(l_ent->d_name, l_part) == 0)
            {
                l_found = l_ent->d_name;
                break;
            }
        }
        snprintf(l_out + l_len, sizeof(l_out) - l_len, "/%s", l_found);
        l_missing = l_found == l_part;
        if (l_dir)
            closedir(l_dir);
    }
    strcpy(x_path, l_out[0] ? l_out : "/");
}

/* x_path mapped into x_buf, or x_path itself when it holds no '\' and no drive letter. */
static const char *map(const char *x_path, char *x_buf)
{
    const char *l_drive = NULL;
    int i;

    if (!x_path)
        return x_path;
    for (i = 0; x_path[i]; i++)
    {
        if ((i == 0 || x_path[i - 1] == '/' || x_path[i - 1] == '\\') && x_path[i + 1] == ':'
            && ((x_path[i] | 32) >= 'a' && (x_path[i] | 32) <= 'z')
            && (x_path[i + 2] == 0 || x_path[i + 2] == '/' || x_path[i + 2] == '\\'))
            l_drive = x_path + i;
    }
    if (!l_drive && !strchr(x_path, '\\'))
        return x_path;
    if (l_drive)
    {
        const char *l_root = getenv("EPDB_DRIVES");
        snprintf(x_buf, PATH_MAX, "%s/%c%s", l_root ? l_root : "/tmp/EPDB/drives", l_drive[0] & ~32, l_drive + 2);
    }
    else
        snprintf(x_buf, PATH_MAX, "%s", x_path);
    for (char *l_c = x_buf; *l_c; l_c++)
        if (*l_c == '\\')
            *l_c = '/';
    fold_case(x_buf);
    return x_buf;
}

#define MAPPED(x) char x##_buf[PATH_MAX * 2]; const char *x##_m = map(x, x##_buf)

int open(const char *path, int flags, ...)
{
    va_list l_ap;
    va_start(l_ap, flags);
    mode_t l_mode = va_arg(l_ap, mode_t);
    va_end(l_ap);
    MAPPED(path);
    return REAL(open)(path_m, flags, l_mode);
}

int open64(const char *path, int flags, ...)
{
    va_list l_ap;
    va_start(l_ap, flags);
    mode_t l_mode = va_arg(l_ap, mode_t);
    va_end(l_ap);
    MAPPED(path);
    return REAL(open64)(path_m, flags, l_mode);
}

int stat(const char *path, struct stat *buf) { MAPPED(path); return REAL(stat)(path_m, buf); }
int lstat(const char *path, struct stat *buf) { MAPPED(path); return REAL(lstat)(path_m, buf); }
int access(const char *path, int mode) { MAPPED(path); return REAL(access)(path_m, mode); }
/* Mono makes only the names it sees as missing; a mapped path gets its missing parents too. */
int mkdir(const char *path, mode_t mode)
{
    MAPPED(path);
    if (path_m != path)
    {
        for (char *l_c = path_buf + 1; (l_c = strchr(l_c, '/')); l_c++)
        {
            *l_c = 0;
            REAL(mkdir)(path_buf, mode);
            *l_c = '/';
        }
    }
    return REAL(mkdir)(path_m, mode);
}
int rmdir(const char *path) { MAPPED(path); return REAL(rmdir)(path_m); }
int unlink(const char *path) { MAPPED(path); return REAL(unlink)(path_m); }
int chmod(const char *path, mode_t mode) { MAPPED(path); return REAL(chmod)(path_m, mode); }
int chdir(const char *path) { MAPPED(path); return REAL(chdir)(path_m); }
DIR *opendir(const char *path) { MAPPED(path); return REAL(opendir)(path_m); }
FILE *fopen(const char *path, const char *mode) { MAPPED(path); return REAL(fopen)(path_m, mode); }
int utime(const char *path, const struct utimbuf *times) { MAPPED(path); return REAL(utime)(path_m, times); }
int utimes(const char *path, const struct timeval times[2]) { MAPPED(path); return REAL(utimes)(path_m, times); }
ssize_t readlink(const char *path, char *buf, size_t size) { MAPPED(path); return REAL(readlink)(path_m, buf, size); }
char *realpath(const char *path, char *resolved) { MAPPED(path); return REAL(realpath)(path_m, resolved); }
int statfs(const char *path, struct statfs *buf) { MAPPED(path); return REAL(statfs)(path_m, buf); }
int statvfs(const char *path, struct statvfs *buf) { MAPPED(path); return REAL(statvfs)(path_m, buf); }
int rename(const char *from, const char *to) { MAPPED(from); MAPPED(to); return REAL(rename)(from_m, to_m); }
int link(const char *from, const char *to) { MAPPED(from); MAPPED(to); return REAL(link)(from_m, to_m); }
int symlink(const char *from, const char *to) { MAPPED(to); return REAL(symlink)(from, to_m); }
