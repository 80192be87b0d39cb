#!/bin/sh
# Builds the compiled stand-ins in this folder: the pty shim (gcc) and Installer.exe (Mono's mcs).
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
mcs -out:Installer.exe Installer.cs
