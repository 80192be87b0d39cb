#!/usr/bin/env bash
# Installs what a clean Debian machine lacks, builds the solution and runs the tests under Xvfb.
# Ends with the line "N passed, N failed".
set -u -o pipefail
cd "$(dirname "$0")"

need=""
for c in mono:mono-complete xvfb-run:xvfb gcc:gcc python3:python3; do
	command -v "${c%%:*}" >/dev/null 2>&1 || need="$need ${c#*:}"
done
# Printing and the print preview go through CUPS under Mono: a PDF printer (cups-pdf) stands in.
[ -x /usr/sbin/cupsd ] && [ -e /usr/lib/cups/backend/cups-pdf ] || need="$need cups printer-driver-cups-pdf"
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/x86_64-linux-gnu/libgdiplus.so.0 ] || [ -n "$(ls /usr/lib/*/libgdiplus.so* 2>/dev/null)" ] || need="$need libgdiplus"
if [ -n "$need" ]; then
	apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need >/dev/null || { echo "0 passed, 1 failed"; exit 1; }
fi

if ! dotnet build Pelbenor.sln -nologo -v q 2>&1 | tail -3; then echo "0 passed, 1 failed"; exit 1; fi
[ -f 002_Pelbenor/Bin/Pelbenor.exe ] || { echo "0 passed, 1 failed"; exit 1; }

# The link tests open a pseudo-terminal as a serial port, which Mono does through the pty shim.
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl || { echo "0 passed, 1 failed"; exit 1; }
# Mono looks for printers once, so the scheduler runs, with a default printer, before the tests.
lpstat -r 2>/dev/null | grep -q "is running" || { cupsd; for i in 1 2 3 4 5; do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done; }
lpstat -d 2>/dev/null | grep -q ": " || { lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd && lpadmin -d PDF; }

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
bin=tests/Pelbenor.Tests/bin/Debug/net48
export MONO_IOMAP=all
# The tests keep the registry values they write (passwords) out of the machine's registry.
export MONO_REGISTRY_PATH=$(mktemp -d)
# The program's folders are found beside the folder of the running executable (App.PathRoot): the
# runner runs from Bin/ of a new run folder laid out as the build lays out the program's.
root=$MONO_REGISTRY_PATH/run
mkdir -p "$root/Bin" "$root/Errors" "$root/Standards" && cp -r 002_Pelbenor/Root/. "$root/" && cp "$(dirname "$runner")"/* "$root/Bin/" || { echo "0 passed, 1 failed"; exit 1; }
runner=$root/Bin/xunit.console.exe
results=$MONO_REGISTRY_PATH/tests.xml
xvfb-run -a -s "-screen 0 1280x1024x24" env LD_PRELOAD="$PWD/stubs/ptyshim.so" mono "$runner" "$bin/Pelbenor.Tests.dll" -xml "$results" -noshadow | tail -40
python3 - "$results" <<'PY'
import xml.etree.ElementTree as ET, sys
try:
    r = ET.parse(sys.argv[1]).getroot().find('assembly')
    p, f = int(r.get('passed')), int(r.get('failed')) + int(r.get('errors', 0))
except Exception:
    p, f = 0, 1
print("%d passed, %d failed" % (p, f))
sys.exit(1 if f or not p else 0)
PY
