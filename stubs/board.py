#!/usr/bin/env python3
"""Stands in for: the analyzer's control board on a serial port, in both protocols the host
speaks: the new board of PelbenorCom.cs (frames 2A LEN CMD payload CRC, "3.x" or
"pelbenor1.x" firmware) and the old board of Com.cs (12 34 10 SIZE payload).

It opens a pseudo-terminal, links DIR/PORT (e.g. ./COM1) to it and plays a board with gas
flowing, supplies in range, a furnace whose thermocouple follows the heater PWM, and IR/TC
channels on a steady baseline. A rising edge of a trigger output (furnace closed, generator
on, carrier gas ...; see MODELS) or SIGUSR1 makes a peak on ADC 0..3 after --delay seconds.
Python standard library only. See README.md beside this file."""
import argparse, errno, math, os, random, select, signal, struct, sys, time, tty

VOLT = 0.000305                     # one ADC count, both boards
OLD_DIV = [256] * 4 + [22] * 4 + [21] * 6 + [10.5] * 2   # Com.cs status divisors per channel
LINE = 1920                         # bytes/s the board sends: 19200 baud 8N1, as both hosts open it

# model: (protocol, power-on outputs, EEPROM mask, trigger outputs, extra ADC volts)
# protocol old = Com.cs; v1 = "3.x" board; v2 = "pelbenor1.x" board (PelbenorCom.cs).
# Power-on outputs: what StartupCheckEeprom (old), the v1 StartupTest store (CMD 03) and
# Common.CheckEEPROM (v2, with the mask) expect, so nothing is rewritten at start.
# Trigger: output bits a model switches on when the sample burns (furnace/pneumatic 0x8000,
# generator 0x02, carrier 0x2000, bit 17, coil 0x10). Models with none: use SIGUSR1.
OLD_T, NEW_T = 0x8002, 0x8002
MODELS = {
    'CHS500': ('old', 14, 0, OLD_T, {}), 'CS500': ('old', 12, 0, OLD_T, {}),
    'CS800': ('old', 12, 0, OLD_T, {}), 'CS900': ('old', 64, 0, OLD_T, {}),
    'CW800': ('old', 0, 0, OLD_T, {}), 'H500': ('old', 0, 0, 0xA000, {}),
    'OH900': ('old', 0, 0, OLD_T, {}), 'ON900': ('old', 0, 0, OLD_T, {}),
    'ONH2000': ('old', 0, 0, OLD_T, {}), 'SC500': ('old', 12, 0, 0xA000, {}),
    'SC800': ('old', 12, 0, 0xA000, {}),
    'CHS501': ('v1', 0, 0, NEW_T, {}), 'CS501': ('v1', 0, 0, NEW_T, {}),
    'CS801': ('v1', 0x0C, 0, NEW_T, {}), 'CS2001': ('v1', 0x0C, 0, NEW_T, {}),
    'CW801': ('v1', 0, 0, NEW_T, {}), 'H501': ('v1', 0, 0, 0xA000, {}),
    'ON901': ('v1', 0, 0, NEW_T, {}), 'ONH2001': ('v1', 0, 0, NEW_T, {}),
    'CHS502': ('v2', 0, 0xFFFF7FFF, NEW_T, {}), 'CS502': ('v2', 0, 0xFFFF7FFF, NEW_T, {}),
    'CS802': ('v2', 3, 0xFFFF7FFF, 0x8010, {24: -25.0}),   # grid current <= -20 (CS802.cs:499)
    'CS902': ('v2', 0, 0xFFFF7FFF, 0x8000, {}), 'CW802': ('v2', 0, 0xFFFF7FFF, NEW_T, {}),
    'H502': ('v2', 0, 0xFFFF7FFF, 0x28000, {}),
    'SC802': ('v2', 0, 0xFFFFFFFF, 0x28000, {24: 6.0}),    # switch position 3 >= 5 V (SC802.cs:624)
}

# ADC 0-3 whose peak rises with the profile defaults (NewIR/NewTC off): old-style IR reads
# ADC - baseline for the models in Profile.NewIR's list; TC reads baseline - ADC for OH900
# and in H mode (input 0x10 clear), ADC - baseline for ON900/ON901. All others dip.
RISE = dict.fromkeys('CHS500 CHS501 CS2001 CS500 CS501 CS800 CS801 CS900 CW800 CW801 SC500 SC800 '
                     'ON900 ON901'.split(), {0, 1, 2, 3})
RISE.update(OH900={0, 1}, ONH2000={0, 1})
TC = 'H500 OH900 ON900 ONH2000 H501 ON901 ONH2001'.split()    # Com.DeviceTC

# Steady channels in volts as the host decodes them (engineering values where the code gives
# no scaling). ChildState reads flow as volts near the config's NormalFlow (2.4..2.7 V, +-10 %)
# on ADC 7 (old) / 26 (new), and the new board's atmospheric pressure as the internal ADC's
# sensor, (0.1518 + V16/V17)/0.010591 kPa: 4.5365 V gives 100 kPa. Override with --adc.
NEW_ADC = {6: 5.0, 10: 3.23, 11: 5.0, 14: -10.0, 15: -15.0, 16: 4.5365, 17: 5.0, 18: -12.0,
           19: 24.0, 20: 12.0, 23: 5.0, 24: 0.0, 25: 1.2, 26: 2.5, 27: 2.2, 28: 2.5, 29: 2.2}
OLD_ADC = {4: 5.25, 5: 5.25, 6: 5.0, 7: 2.5, 8: 2.2, 9: 2.5, 10: 2.2, 11: 2.2, 12: 3.23,
           13: 5.0, 14: -10.0, 15: -15.0}
# Internal ADC (new CMD 02, old TP frame), wire order: +24 V, +15 V, +10 V, +5 V, pressure kPa
INTERNAL = (24.0, 15.0, 10.0, 5.0, 100.0)
INTERNAL_K = (5.545, 3.564, 2.2195, 1.12195)
STREAM_CH = list(range(12)) + list(range(16, 32))      # v2 CMD 04 channels sent each tick


def crc8(data):
    """PelbenorCom DataParse/DataSend: crc ^= b, then rotate left by one."""
    c = 0
    for b in data:
        c ^= b
        c = ((c << 1) | (c >> 7)) & 0xFF
    return c


def frame(cmd, payload=b''):
    body = bytes([0x2A, len(payload) + 4, cmd]) + payload
    return body + bytes([crc8(body)])


def internal_raws():
    """10-bit words that the host's CMD 02/TP scaling turns into INTERNAL."""
    raws = [round(v / k * 1024 / 5) for v, k in zip(INTERNAL, INTERNAL_K)]
    tpp5 = raws[3] * 5 / 1024 * INTERNAL_K[3]
    raws.append(round((INTERNAL[4] * 0.010591 - 0.1518) * tpp5 * 1024 / 5))
    return raws


class Board:
    def __init__(self, a):
        self.a = a
        self.proto, power_on, mask, trig, extra = MODELS[a.model]
        self.old = self.proto == 'old'
        self.version = a.version or ('3.1' if self.proto == 'v1' else 'pelbenor1.0')
        self.trigger = a.trigger if a.trigger is not None else trig
        self.power_on = a.eeprom_outputs if a.eeprom_outputs is not None else power_on
        self.eeprom = bytearray(b'\xff' * 512)           # new board: bytes 0-2 power-on outputs, 3-5 mask
        self.eeprom[0:6] = struct.pack('<I', self.power_on)[:3] + struct.pack('<I', mask or 0xFFFF7FFF)[:3]
        self.adc = dict(OLD_ADC if self.old else NEW_ADC)
        if self.proto == 'v1':                           # flow 9, pump 10, valve 11, IR temperature 13
            self.adc.update({9: 2.5, 10: 2.2, 11: 2.2, 13: 3.23})
        self.adc.update(extra)
        self.adc.update(a.adc)
        # loader ready: set at rest, low while the loader moves (CS800/801/900/902/2001/802)
        self.ready_bit = 0x8000 if self.proto != 'v2' else 0x80
        self.loader_bit = 0x10000 if self.proto == 'v2' else 0x4000
        self.inputs = a.inputs if a.inputs is not None else self.ready_bit
        self.rise = a.rise if a.rise is not None else RISE.get(a.model, set())
        # DAC trimming each ADC 0-3. On TC models the host swaps ADC 2/3 (the old board also
        # 0/1) and DAC 0/1, so each DAC trims the ADC the host reads under the DAC's number;
        # there DAC 3 is furnace power and ADC 2, the host's ADC 3, is trimmed by none.
        self.trim = ({0: 0, 1: 1, 3: 2} if self.old else {0: 1, 1: 0, 3: 2}) if a.model in TC else {0: 0, 1: 1, 2: 2, 3: 3}
        self.temp = a.temp
        self.peak_at = None
        self.loader_at = None
        self.out = b''
        self.rx = b''
        self.reset()

    def reset(self):
        """Power-on state; also taken again when the host closes the port."""
        if not self.old:
            self.power_on = self.eeprom[0] | self.eeprom[1] << 8 | self.eeprom[2] << 16
        self.outputs = self.power_on
        self.dac = [2048] * 4
        self.pwm = (0, 0, 0, 0)                          # I, U, P, max as last sent by CMD 06
        self.counter = 101 if not self.old else 1

    # ---- signals -------------------------------------------------------------------------
    def duty(self):
        return self.pwm[3] / 255.0

    def ir(self, ch, now):
        # a rising (old-style) channel sits where the host's DAC trim puts it: 0..Deviation mV
        v = self.a.base if ch not in self.rise else 0.0025
        if self.peak_at is not None and 0 <= now - self.peak_at <= self.a.width:
            bump = self.a.peak * (1 - math.cos(2 * math.pi * (now - self.peak_at) / self.a.width)) / 2
            v += bump if ch in self.rise else -bump
        v += random.uniform(-self.a.noise, self.a.noise)
        return v + (self.dac[self.trim[ch]] * 20 / 4096 - 10 if ch in self.trim else 0)

    def volts(self, ch, now):
        if ch < 4:
            return self.ir(ch, now)
        if ch in (7, 30) and (ch == 30 or self.proto == 'v1'):
            return self.temp * self.a.tc_gain            # furnace thermocouple
        if ch in (8, 31) and (ch == 31 or self.proto == 'v1'):
            return (25 + 273) / 100.0                    # Tref 25 degC (TRef = V*100-273)
        return self.adc.get(ch, 0.0)

    def counts(self, ch, now):
        if ch in (4, 5) and not self.old:                # heater current/voltage: raw PWM units
            return int(1000 + 3000 * self.duty()) if self.pwm[3] else 0
        return round(self.volts(ch, now) / VOLT)

    # ---- frames --------------------------------------------------------------------------
    def next_counter(self):
        c = self.counter
        if self.old:
            self.counter = (self.counter + 1) & 0xFF
        else:
            self.counter = 101 if self.counter >= 255 else self.counter + 1
        return c

    def pwm_payload(self, order):
        i, u, p, m = self.pwm
        now_, zero = m, 50                               # duty now; 50 mains zero crossings
        tail = {'v1': (now_, m, zero), 'v2': (m, now_, zero)}[order]
        return struct.pack('<HHI', i, u, p) + bytes(tail)

    def status(self, now):
        if self.proto == 'v1':
            p = bytes([self.next_counter()]) + struct.pack('<HH', self.outputs & 0xFFFF, self.inputs & 0xFFFF)
            p += self.pwm_payload('v1')
            for ch in range(16):
                n = self.counts(ch, now)
                if ch in (14, 15):
                    n = round(n / 2)                     # the host doubles ADC 14 and 15
                p += struct.pack('<iH', n * 8, 8)
            p += struct.pack('<4H', *self.dac)
            return frame(1, p)
        if self.proto == 'v2':
            f = frame(3, bytes([self.next_counter()]) + struct.pack('<I', self.outputs)[:3] + bytes([self.inputs & 0xFF]))
            for ch in STREAM_CH:
                f += frame(4, struct.pack('<BiB', ch, self.counts(ch, now) * 8, 8))
            return f + frame(5, self.pwm_payload('v2'))
        p = bytes([0, 0, self.next_counter()]) + struct.pack('<HH', self.inputs & 0xFFFF, self.outputs & 0xFFFF)
        for ch in range(16):
            n = round(self.volts(ch, now) * OLD_DIV[ch] / VOLT)
            p += struct.pack('<i', max(-0x800000, min(0x7FFFFF, n)))[:3]
        p += struct.pack('<4H', *self.dac)
        return bytes([0x12, 0x34, 0x10, len(p)]) + p

    def internal(self):
        raws = struct.pack('<5H', *internal_raws())
        if self.old:
            self.next_counter()                          # the host counts a TP frame too
            p = bytes([2, 0]) + raws
            return bytes([0x12, 0x34, 0x10, len(p)]) + p
        return frame(2, raws)

    # ---- host commands -------------------------------------------------------------------
    def set_outputs(self, value, now):
        rising = value & ~self.outputs
        if rising & self.trigger:
            self.peak_at = now + self.a.delay
        if rising & self.loader_bit:
            self.loader_at = now + 1.0
        self.outputs = value

    def command(self, cmd, p, now):
        if cmd == 0:
            v = self.version
            self.send(frame(0, v.encode() if not v[0].isdigit() else bytes([int(v.split('.')[0]) * 16 + int(v.split('.')[1])])))
        elif cmd == 2:
            self.set_outputs(p[0] | p[1] << 8, now)
        elif cmd == 7:
            self.set_outputs(p[0] | p[1] << 8 | p[2] << 16, now)
        elif cmd == 3:
            self.eeprom[0:2] = p                         # store power-on outputs
        elif cmd == 4:
            self.dac = list(struct.unpack('<4H', p))
        elif cmd == 5:
            self.send(self.internal())
        elif cmd == 6:
            i, u, pw, m = struct.unpack('<HHIB', p)
            self.pwm = (i, u, pw, m)
        elif cmd == 8:
            self.send(b''.join(frame(6, struct.pack('<HB', n, self.eeprom[n])) for n in range(512)))
        elif cmd == 9:
            self.eeprom[p[0] | p[1] << 8] = p[2]
        # 01 link (keepalive) and 0A blower need no answer

    def parse_new(self, now):
        while True:
            k = self.rx.find(b'\x2a')
            if k < 0:
                self.rx = b''
                return
            self.rx = self.rx[k:]
            if len(self.rx) < 2:
                return
            n = self.rx[1]
            if n < 4:                                    # no frame is that short: resync
                self.log(self.rx[:2], False)
                self.rx = self.rx[1:]
                continue
            if len(self.rx) < n:
                return
            f, self.rx = self.rx[:n], self.rx[n:]
            ok = crc8(f[:-1]) == f[-1]
            self.log(f, ok)
            size = {0: 0, 1: 0, 2: 2, 3: 2, 4: 8, 5: 0, 6: 9, 7: 3, 8: 0, 9: 3, 10: 1}
            if ok and size.get(f[2]) == n - 4:
                self.command(f[2], f[3:-1], now)
            elif ok:
                self.send(frame(0xFF, bytes([3, f[2]])))      # unsupported command
            else:
                self.send(frame(0xFF, bytes([2, f[2]])))         # CRC error

    def parse_old(self, now):
        size = {2: 3, 3: 1, 4: 9, 5: 1, 6: 1, 7: 3}
        while self.rx:
            n = size.get(self.rx[0])
            if n is None:
                self.log(self.rx[:1], False)
                self.rx = self.rx[1:]
                continue
            if len(self.rx) < n:
                return
            f, self.rx = self.rx[:n], self.rx[n:]
            self.log(f, True)
            if f[0] == 7:
                self.power_on = f[1] | f[2] << 8             # applied at the next power-on
            elif f[0] != 6 and f[0] != 3:                    # 06 link, 03 clear error
                self.command(f[0], f[1:], now)

    def log(self, f, ok):
        if self.a.log:
            print('%.3f rx %s%s' % (time.time(), f.hex(' '), '' if ok else ' (dropped)'), file=sys.stderr, flush=True)

    def send(self, data):
        self.out += data

    # ---- time ----------------------------------------------------------------------------
    def tick(self, now, dt):
        target = 25 + self.duty() * (self.a.tmax - 25)
        self.temp += (target - self.temp) * min(1.0, dt / self.a.tau)
        if self.loader_at is not None:
            t = now - self.loader_at
            if 0 <= t < 3:
                self.inputs &= ~self.ready_bit           # loader moving
            elif t >= 3:
                self.inputs |= self.ready_bit
                self.loader_at = None
        if self.peak_at is not None and now > self.peak_at + self.a.width:
            self.peak_at = None
        self.send(self.status(now))


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--model', default='CS902', choices=sorted(MODELS), help='device model (protocol, defaults)')
    ap.add_argument('--version', help='firmware text answered to CMD 00: "3.1" (one byte) or "pelbenor1.0"')
    ap.add_argument('--dir', default='.', help='folder for the COMn link (default .)')
    ap.add_argument('--port', default='COM1', help='link name (default COM1)')
    ap.add_argument('--peak', type=float, default=2.0, help='peak height in volts (default 2.0)')
    ap.add_argument('--width', type=float, default=10.0, help='peak width in seconds (default 10)')
    ap.add_argument('--delay', type=float, default=6.0, help='seconds from trigger to peak start (default 6)')
    ap.add_argument('--rise', help='ADC channels 0-3 whose peak rises (old IR/TC), e.g. 0,1 ("" none)')
    ap.add_argument('--base', type=float, default=5.0, help='baseline volts of dipping channels (default 5.0)')
    ap.add_argument('--noise', type=float, default=0.0003, help='baseline noise, +-volts (default 0.0003)')
    ap.add_argument('--trigger', type=lambda s: int(s, 0), help='output bits whose rising edge starts a peak')
    ap.add_argument('--inputs', type=lambda s: int(s, 0), help='digital input word (default: loader ready only)')
    ap.add_argument('--eeprom-outputs', type=lambda s: int(s, 0), help='power-on outputs (EEPROM bytes 0-2)')
    ap.add_argument('--adc', action='append', default=[], help='CH=VOLTS, a steady channel value (repeatable)')
    ap.add_argument('--temp', type=float, default=25.0, help='furnace start temperature, degC')
    ap.add_argument('--tmax', type=float, default=1600.0, help='furnace temperature at full PWM, degC')
    ap.add_argument('--tau', type=float, default=20.0, help='furnace time constant, seconds')
    ap.add_argument('--tc-gain', type=float, default=0.005, help='thermocouple volts per degC (default 0.005)')
    ap.add_argument('--log', action='store_true', help='print received frames to stderr')
    a = ap.parse_args()
    if a.rise is not None:
        a.rise = {int(c) for c in a.rise.split(',') if c}
    a.adc = {int(k): float(v) for k, v in (s.split('=') for s in a.adc)}
    b = Board(a)

    master, slave = os.openpty()
    tty.setraw(slave)
    name = os.ttyname(slave)
    os.close(slave)                                      # the host opens it by name
    os.set_blocking(master, False)
    link = os.path.join(a.dir, a.port)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(name, link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    signal.signal(signal.SIGUSR1, lambda *_: setattr(b, 'peak_at', time.time() + a.delay))
    print('%s board %s (%s) on %s -> %s' % (a.model, b.version if not b.old else 'old', b.proto, link, name), flush=True)

    host = False
    next_tick = last = free = time.time()              # free: when the line has sent the last write
    try:
        while True:
            now = time.time()
            send = b.out and host
            r, w, _ = select.select([master], [master] if send and now >= free else [], [],
                                    max(0.0, min(next_tick, free if send else next_tick) - now))
            now = time.time()
            if r or now >= next_tick:
                try:
                    data = os.read(master, 4096)
                except BlockingIOError:
                    data = b''                           # port open, nothing sent
                except OSError as e:
                    if e.errno != errno.EIO:
                        raise
                    data = None                          # nobody has the port open
                if data is None:
                    if host:                             # host closed the port: power-on state
                        b.reset()
                        b.out = b.rx = b''
                    host = False
                    time.sleep(0.1)
                else:
                    host = True
                    b.rx += data
                    b.parse_old(now) if b.old else b.parse_new(now)
            if now >= next_tick:
                if host:
                    b.tick(now, now - last)
                last = now
                next_tick = max(next_tick + 0.5, now + 0.1)
            if w and b.out:
                try:
                    n = os.write(master, b.out[:LINE // 10])
                    b.out = b.out[n:]
                    free = now + n / LINE
                except BlockingIOError:
                    pass
    except (KeyboardInterrupt, SystemExit):
        pass
    finally:
        if os.path.islink(link) and os.readlink(link) == name:
            os.unlink(link)


if __name__ == '__main__':
    main()
