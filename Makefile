# Builds the program, its tests and the stand-ins for Windows in stubs/ (see README.md).
STUBS := $(CURDIR)/stubs/bin
SIDEBAR_DIR := /Windows Sidebar
export LD_LIBRARY_PATH := $(STUBS)$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))

.PHONY: stubs build run test

# The stand-in libraries for kernel32, powrprof, dwmapi and user32, and the Sidebar stand-in
# where Mono starts the program's "\Windows Sidebar\sidebar.exe".
stubs:
	mkdir -p $(STUBS) "$(SIDEBAR_DIR)"
	gcc -shared -fPIC -O2 -Wall -o $(STUBS)/libkernel32.so stubs/windows.c -lX11 -lpthread
	for lib in powrprof dwmapi user32; do ln -sf libkernel32.so $(STUBS)/lib$$lib.so; done
	gcc -O2 -Wall -o "$(SIDEBAR_DIR)/sidebar.exe" stubs/sidebar.c

build:
	dotnet build src

# The stand-in state folder is $WINDOWS_STANDIN_DIR, by default ~/.windows-standin.
run: stubs build
	WINDOWS_STANDIN_DIR="$${WINDOWS_STANDIN_DIR:-$$HOME/.windows-standin}" mono src/bin/Debug/net48/VistaBatterySaver.exe

# Each run has its own HOME, so its settings, registry and stand-in state stay out of the user's.
test: stubs
	dotnet build tests
	export DOTNET_CLI_HOME=$$HOME HOME=$$(mktemp -d); \
	WINDOWS_STANDIN_DIR=$$HOME/.windows-standin dotnet test tests --no-build
