#!/bin/sh
# Builds the compiled stand-ins in this folder: the pty shim (gcc) and Installer.exe (Mono's mcs),
# and links notepad.exe, the name the program starts, to the Notepad script.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
mcs -out:Installer.exe Installer.cs
ln -sf notepad notepad.exe
