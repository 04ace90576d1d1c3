/* Stand-in for Windows' user32.dll under Mono: SetParent has no window system to re-parent in, so it returns no previous parent. */
void *SetParent(void *hWndChild, void *hWndNewParent)
{
	return 0;
}
