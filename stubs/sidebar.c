/*
 * Stand-in for the Windows Sidebar (sidebar.exe): it only waits until it is killed,
 * so that the process list shows it while it runs.
 */
#include <unistd.h>

int main(void) {
	for (;;)
		pause();
}
