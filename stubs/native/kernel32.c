/* Stand-in for the two kernel32.dll Wow64 file-system redirection calls that
 * Utilities/NativeAPI.cs imports. This host has no file-system redirection, so there is nothing
 * to turn off or back on: both succeed. Mapped under Mono with
 * <dllmap dll="kernel32.dll" target="libkernel32.so"/> in the program's .exe.config.
 * Build: gcc -shared -fPIC -o libkernel32.so stubs/native/kernel32.c */

/* BOOL Wow64DisableWow64FsRedirection(PVOID *OldValue) */
int Wow64DisableWow64FsRedirection(void **old_value)
{
    if (old_value != 0)
    {
        *old_value = 0;
    }
    return 1;
}

/* BOOL Wow64RevertWow64FsRedirection(PVOID OldValue) */
int Wow64RevertWow64FsRedirection(void *old_value)
{
    (void)old_value;
    return 1;
}
