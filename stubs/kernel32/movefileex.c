/* Stand-in for the Windows host call kernel32.dll MoveFileEx (Mono maps the DllImport here by a dllmap in the
 * program's .config). Its callers move files at the next start (MOVEFILE_DELAY_UNTIL_REBOOT): the move is
 * recorded as Windows records it for that start, one "source|target" line in the file named by
 * PENDING_FILE_RENAME_OPERATIONS (default /tmp/PendingFileRenameOperations). Paths are taken as the program
 * gives them, '\' read as '/'. */
#include <stdio.h>
#include <stdlib.h>

static void unix_path(char *dst, const char *src, size_t n)
{
    size_t i;
    for (i = 0; src[i] && i + 1 < n; i++)
        dst[i] = src[i] == '\\' ? '/' : src[i];
    dst[i] = 0;
}

int MoveFileEx(const char *existing, const char *target, int flags)
{
    char from[4096], to[4096];
    const char *log = getenv("PENDING_FILE_RENAME_OPERATIONS");
    FILE *f;
    if (!existing)
        return 0;
    unix_path(from, existing, sizeof from);
    unix_path(to, target ? target : "", sizeof to);
    f = fopen(log ? log : "/tmp/PendingFileRenameOperations", "a");
    if (!f)
        return 0;
    fprintf(f, "%s|%s\n", from, to);
    fclose(f);
    return 1;
}
