#!/usr/bin/env python3
"""Stands in for: the automation master that drives the analyzer over the Autec link
(002_Pelbenor/src/Autec.cs), where the program is the slave.

Opens a pseudo-terminal linked as DIR/PORT (default ./COM5; set the device configuration's
UseAutecCommunication to that port) and sends each command given as an argument, then each
line read from stdin, as one request: STX, wait for DLE, the payload with every DLE doubled,
DLE ETX and BCC (XOR of all bytes after STX); DLE acknowledges it, NAK rejects it. The
program's reply comes the same way (STX, answered DLE; frame; answered DLE) and is printed
decoded. Python standard library only.

Commands: status | config | states | start WEIGHT ID | abort | reboot | result |
calibrate V1 V2 V3 V4 ('-' skips a channel; a trailing 'w' sets the channel's water flag,
else C/S targets are taken as CO2/SO3) | reset [F1..F5] (consumable counters, default all) |
furnace 0|1 | profile [NAME] | cleaner | gas 0|1 | restart | raw HEX.. | wait SECONDS |
until DESC [SECONDS] (status every second until its description is DESC, e.g. 90)."""
import argparse, errno, os, select, signal, struct, sys, time, tty

STX, ETX, DLE, NAK = 0x02, 0x03, 0x10, 0x15
DESC = {0: 'Ready', 10: 'FurnaceClose', 20: 'FlowCheck', 30: 'Prepurging', 40: 'BaselineStability',
        50: 'Analysis', 60: 'Postwaiting', 70: 'FurnaceOpen', 80: 'Finalizing', 90: 'ResultReady'}


def frame(payload):
    """Payload with DLE doubled, DLE ETX and BCC, as Autec.ParseRead builds its replies."""
    body = bytearray()
    for b in payload:
        body += bytes([b, b]) if b == DLE else bytes([b])
    body += bytes([DLE, ETX])
    bcc = 0
    for b in body:
        bcc ^= b
    return bytes(body + bytes([bcc]))


class Link:
    def __init__(self, fd, log):
        self.fd, self.log, self.rx = fd, log, bytearray()

    def send(self, data):
        if self.log:
            print('tx %s' % data.hex(' '), file=sys.stderr, flush=True)
        os.write(self.fd, data)

    def byte(self, timeout):
        """Next byte, or None after timeout seconds (also while the program has the port shut)."""
        end = time.time() + timeout
        while not self.rx:
            left = end - time.time()
            if left <= 0:
                return None
            select.select([self.fd], [], [], min(left, 0.05))
            try:
                data = os.read(self.fd, 256)
            except BlockingIOError:
                continue
            except OSError as e:
                if e.errno != errno.EIO:
                    raise
                time.sleep(0.05)                         # no one has the port open
                continue
            if self.log and data:
                print('rx %s' % data.hex(' '), file=sys.stderr, flush=True)
            self.rx += data
        return self.rx.pop(0)

    def request(self, payload):
        """Sends one request; True when the program acknowledged it with DLE."""
        for _ in range(3):
            self.rx.clear()
            self.send(bytes([STX]))
            b = self.byte(1.0)
            while b == NAK:                              # the NAK sent when the port opens
                b = self.byte(1.0)
            if b != DLE:
                continue
            self.send(frame(payload))
            b = self.byte(1.0)
            if b == DLE:
                return True
            print('request %s: %s' % (payload.hex(' '), 'NAK' if b == NAK else 'no answer'), flush=True)
        return False

    def reply(self, timeout=3.0):
        """The program's reply payload, unstuffed, or None."""
        b = self.byte(timeout)
        while b is not None and b != STX:
            b = self.byte(timeout)
        if b is None:
            return None
        self.send(bytes([DLE]))
        raw, data, dle = bytearray(), bytearray(), False
        while True:
            b = self.byte(0.5)
            if b is None:
                return None
            raw.append(b)
            if dle and b == ETX:
                break
            if dle or b != DLE:
                data.append(b)
            dle = not dle and b == DLE
        bcc = 0
        for x in raw:
            bcc ^= x
        check = self.byte(0.5)
        if check != bcc:
            self.send(bytes([NAK]))
            print('reply BCC %s, expected %02x' % (check, bcc), flush=True)
            return None
        self.send(bytes([DLE]))
        return bytes(data)


def floats(data, n):
    return list(struct.unpack('>%df' % n, data[:4 * n]))


def decode(d):
    cmd = d[0]
    if cmd == 1 and len(d) >= 3:
        flags = [n for bit, n in ((2, 'furnace open'), (16, 'flow wrong'), (32, 'valve wrong')) if d[1] & bit]
        return 'status %s%s, %s' % ('analysis' if d[1] & 1 else 'ready', ''.join(', ' + f for f in flags),
                                    DESC.get(d[2], d[2]))
    if cmd == 2 and len(d) >= 99:
        f = floats(d[13:], 16)
        ch = ' '.join('%d: lin %g cal %g base %g blank %g' % (i + 1, *f[4 * i:4 * i + 4]) for i in range(4))
        return ('config %d channels %r, TimeMin %d, TimeMax %d, on %s, negative %d, %s, CO2 %d, S %d, '
                'consumables %s' % (d[1], d[2:6].decode('ascii', 'replace'), d[6], d[7], list(d[8:12]), d[12],
                                    ch, d[77], d[78], ['%g' % v for v in floats(d[79:], 5)]))
    if cmd == 3 and len(d) >= 56:
        names = 'Tpp24 Tpp15 Tpp10 Tpp5 Tpm10 Tpm15 pressure pumpV pumpLH valveV IRT'.split()
        v = floats(d[1:], 11)
        return 'states ' + ', '.join('%s %.3g%s' % (n, x, '' if ok else ' (bad)') for n, x, ok in zip(names, v, d[45:56]))
    if cmd == 7 and len(d) >= 44:
        v = floats(d[8:], 4)
        r = floats(d[28:], 4)
        return ('result %02d.%02d.%d %02d:%02d:%02d C %g CO2 %g S %g SO3 %g, C channel %s, S channel %s, %d s, '
                'channels %s' % (d[1], d[2], d[3] | d[4] << 8, d[5], d[6], d[7], *v, chr(d[24]), chr(d[25]),
                                 d[26] | d[27] << 8, ['%g' % x for x in r]))
    if cmd == 11 and len(d) > 2:
        return 'application %r' % d[1:].split(b'\0')[0].decode('ascii', 'replace')
    names = {4: 'start', 5: 'abort', 6: 'reboot', 8: 'calibrate', 9: 'reset', 10: 'furnace', 11: 'profile',
             12: 'cleaner', 13: 'gas', 14: 'restart'}
    return '%s %s' % (names.get(cmd, 'reply'), ' '.join('%02x' % x for x in d[1:]))


def payload(words):
    c, a = words[0], words[1:]
    if c == 'start':
        return bytes([4]) + struct.pack('>f', float(a[0])) + a[1].encode('ascii')[:16].ljust(16, b'\0')
    if c == 'calibrate':
        vals = [v.rstrip('w') for v in a[:4]]
        return (bytes([8] + [v != '-' for v in vals]) + b''.join(struct.pack('>f', float(v) if v != '-' else 0) for v in vals)
                + bytes(v.endswith('w') for v in a[:4]))
    if c == 'reset':
        return bytes([9] + [int(x) for x in (a or ['1'] * 5)])
    if c == 'profile':
        return bytes([11]) + ' '.join(a).encode('ascii')
    if c in ('furnace', 'gas'):
        return bytes([10 if c == 'furnace' else 13, int(a[0])])
    if c == 'raw':
        return bytes.fromhex(''.join(a))
    simple = {'status': 1, 'config': 2, 'states': 3, 'abort': 5, 'reboot': 6, 'result': 7, 'cleaner': 12, 'restart': 14}
    return bytes([simple[c]])


def run(link, line):
    words = line.split()
    if not words:
        return
    if words[0] == 'wait':
        time.sleep(float(words[1]))
        return
    if words[0] == 'until':
        end = time.time() + (float(words[2]) if len(words) > 2 else 600)
        while time.time() < end:
            if link.request(bytes([1])):
                d = link.reply()
                if d and len(d) >= 3 and d[0] == 1:
                    print(decode(d), flush=True)
                    if d[2] == int(words[1]):
                        return
            time.sleep(1)
        print('until %s: timed out' % words[1], flush=True)
        return
    try:
        p = payload(words)
    except (KeyError, IndexError, ValueError) as e:
        print('? %s (%s)' % (line.strip(), e), flush=True)
        return
    if not link.request(p):
        print('%s: not acknowledged' % words[0], flush=True)
        return
    d = link.reply()
    print(decode(d) if d else '%s: no reply' % words[0], flush=True)


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--dir', default='.', help='folder for the COMn link (default .)')
    ap.add_argument('--port', default='COM5', help='link name (default COM5)')
    ap.add_argument('--log', action='store_true', help='print the bytes on the line to stderr')
    ap.add_argument('commands', nargs='*', help='commands to send first, e.g. status "start 1000 S1"')
    a = ap.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)
    name = os.ttyname(slave)
    os.close(slave)                                      # the program opens it by name
    os.set_blocking(master, False)
    link = os.path.join(a.dir, a.port)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(name, link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    print('master on %s -> %s' % (link, name), flush=True)
    try:
        l = Link(master, a.log)
        for c in a.commands:
            run(l, c)
        for line in sys.stdin:
            run(l, line)
    except (KeyboardInterrupt, SystemExit):
        pass
    finally:
        if os.path.islink(link) and os.readlink(link) == name:
            os.unlink(link)


if __name__ == '__main__':
    main()
