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

dotnet build Pelbenor.sln -nologo -v q >/dev/null || { echo "build failed" >&2; exit 1; }
[ -f stubs/ptyshim.so ] && [ -f stubs/Installer.exe ] && [ -e stubs/notepad.exe ] || bash stubs/build.sh || exit 1
# Printing asks CUPS (its PDF printer where the machine has none; see test.sh); root starts it.
lpstat -r 2>/dev/null | grep -q "is running" || cupsd 2>/dev/null
run=002_Pelbenor/Bin

# The last used profile is the one whose folder or files were written last, as
# Profile.LastAccess finds it; its device, board port and balance port pick the stand-ins.
read -r model port balance <<<"$(python3 - <<'PY'
import glob, os, xml.etree.ElementTree as ET
def last(d):
    return max([os.path.getmtime(d)] + [os.path.getmtime(f) for f in glob.glob(d + '/*') if os.path.isfile(f)])
files = sorted(glob.glob('002_Pelbenor/Profiles/*/profile.xml'), key=lambda f: last(os.path.dirname(f)))
device, port, balance = 'CS902', 'COM1', 'COM2'
if files:
    try:
        text = open(files[-1], encoding='utf-8', errors='replace').read()
        root = ET.fromstring(text[:text.rfind('<!--')] if '<!--' in text else text)
        device = root.findtext('Device') or device
        port = root.findtext('CommunicationPort') or port
        balance = root.findtext('BalanceSettings/ComPort') or balance
    except Exception:
        pass
print(device, port, balance)
PY
)"
model=${PELBENOR_MODEL:-$model}

python3 stubs/board.py --model "$model" --port "$port" --dir "$run" --peak "${PELBENOR_PEAK:-2.0}" &
python3 stubs/balance.py --weight "${PELBENOR_WEIGHT:-1.0}" --port "$balance" --dir "$run" &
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
