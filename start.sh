#!/usr/bin/env bash
# Starts Pelbenor as its users do, here under Mono: builds if needed, lays out the run folder,
# starts the stand-ins of the analyzer board and the balance for the last used profile, then the
# program (under Xvfb when no DISPLAY is set). Arguments go to the program:
#   ./start.sh [/autoloadlastprofile] [/user:NAME]
# PELBENOR_MODEL overrides the board model, PELBENOR_WEIGHT the balance weight in grams (1.0),
# PELBENOR_PEAK the board's peak height in volts (2.0).
set -u
cd "$(dirname "$0")"
top=$PWD

dotnet build Pelbenor.slnx -nologo -v q >/dev/null || { echo "build failed" >&2; exit 1; }
[ -f stubs/ptyshim.so ] && [ -f stubs/Installer.exe ] && [ -e stubs/notepad.exe ] || bash stubs/build.sh || exit 1
# Printing asks CUPS (its PDF printer where the machine has none; see test.sh); root starts it.
lpstat -r 2>/dev/null | grep -q "is running" || cupsd 2>/dev/null
run=002_Pelbenor/Bin

# The last used profile is the newest profile folder; its device and port pick the board.
read -r model port <<<"$(python3 - <<'PY'
import glob, os, xml.etree.ElementTree as ET
files = sorted(glob.glob('002_Pelbenor/Profiles/*/profile.xml'), key=os.path.getmtime)
device, port = 'CS902', 'COM1'
if files:
    try:
        text = open(files[-1], encoding='utf-8', errors='replace').read()
        root = ET.fromstring(text[:text.rindex('>', 0, text.rindex('<!--')) + 1])
        device = root.findtext('Device') or device
        port = root.findtext('CommunicationPort') or port
    except Exception:
        pass
print(device, port)
PY
)"
model=${PELBENOR_MODEL:-$model}

python3 stubs/board.py --model "$model" --port "$port" --dir "$run" --peak "${PELBENOR_PEAK:-2.0}" &
python3 stubs/balance.py --weight "${PELBENOR_WEIGHT:-1.0}" --port COM2 --dir "$run" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
sleep 1

export MONO_IOMAP=all LD_PRELOAD=$top/stubs/ptyshim.so PATH=$top/stubs:$PATH
cd "$run"
if [ -n "${DISPLAY:-}" ]; then
	mono Pelbenor.exe "$@"
else
	# Xvfb has no window manager; openbox, where installed, lets the main window maximize.
	xvfb-run -a -s "-screen 0 1280x1024x24" bash -c '{ command -v openbox >/dev/null && openbox & } ; mono Pelbenor.exe "$@"' pelbenor "$@"
fi
