/*
 * Stand-in for Rockey2.dll, the library of the Rockey2 USB licence dongle, which is a device and is
 * not rebuilt. It exports the two entry points that MainWindow declares and always answers that no
 * dongle is attached, so the program goes on to its license.txt check. The real dongle's library
 * replaces this file's build.
 */
#ifdef _WIN32
#define RY2_EXPORT __declspec(dllexport)
#else
#define RY2_EXPORT
#endif

/* The number of dongles found: none. */
RY2_EXPORT int RY2_Find(void)
{
    return 0;
}

/* Opening a dongle fails with a non-zero error, since none is attached; *hid is left as it is. */
RY2_EXPORT int RY2_Open(int mode, int uid, int *hid)
{
    (void)mode;
    (void)uid;
    (void)hid;
    return 1;
}
