#!/usr/bin/env python3
"""Stands in for: the laboratory balance on a serial port (002_Pelbenor/src/Balance.cs).

Opens a pseudo-terminal linked as DIR/PORT (default ./COM2). Each request command (default
ESC P CR LF) is answered at once with one 16-byte packet such as "+   1.2345 g  \\r\\n", which
Balance.ParseBalance reads as 1234.5 (mg). The tare command (default ESC T CR LF) makes later
weights relative to the current one. With --stream the packet is sent every 500 ms unasked
(the profile's CommandRequest "#"). Python standard library only."""
import argparse, errno, os, re, select, signal, sys, time, tty


def command(text):
    """Balance.cs notation: a backslash and three decimal digits give one byte."""
    return bytes(int(m[1:]) if m.startswith('\\') else ord(m) for m in re.findall(r'\\\d{3}|.', text, re.S))


def packet(grams):
    p = ('-' if grams < 0 else '+') + '%9.4f g  \r\n' % abs(grams)
    return p.encode('ascii')[-16:].rjust(16)


def main():
    ap = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    ap.add_argument('--weight', type=float, default=1.2345, help='weight on the pan in grams (default 1.2345)')
    ap.add_argument('--dir', default='.', help='folder for the COMn link (default .)')
    ap.add_argument('--port', default='COM2', help='link name (default COM2)')
    ap.add_argument('--request', default=r'\027P\013\010', help='request command, Balance.cs notation')
    ap.add_argument('--tare', default=r'\027T\013\010', help='tare command, Balance.cs notation')
    ap.add_argument('--stream', action='store_true', help='send a packet every 500 ms unasked')
    ap.add_argument('--log', action='store_true', help='print received bytes and answers to stderr')
    a = ap.parse_args()
    request, tare = command(a.request), command(a.tare)
    gross, zero = a.weight, 0.0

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
    print('balance %.4f g on %s -> %s' % (gross, link, name), flush=True)

    rx, host, next_send = b'', False, time.time()
    try:
        while True:
            select.select([master], [], [], 0.1)
            try:
                data = os.read(master, 256)
                host = True
            except BlockingIOError:
                data, host = b'', True
            except OSError as e:
                if e.errno != errno.EIO:
                    raise
                data, host, rx = b'', False, b''         # port closed by the host
            rx += data
            if data and a.log:
                print('rx %s' % data.hex(' '), file=sys.stderr, flush=True)
            while True:
                i = rx.find(request) if request else -1
                j = rx.find(tare) if tare else -1
                if i < 0 and j < 0:
                    rx = rx[-16:]
                    break
                if j >= 0 and (i < 0 or j < i):
                    zero, rx = gross, rx[j + len(tare):]
                    if a.log:
                        print('tare at %.4f g' % gross, file=sys.stderr, flush=True)
                else:
                    rx = rx[i + len(request):]
                    os.write(master, packet(gross - zero))
                    if a.log:
                        print('tx %r' % packet(gross - zero), file=sys.stderr, flush=True)
            if a.stream and host and time.time() >= next_send:
                next_send = time.time() + 0.5
                try:
                    os.write(master, packet(gross - zero))
                except BlockingIOError:
                    pass
            if not host:
                time.sleep(0.1)
    except (KeyboardInterrupt, SystemExit):
        pass
    finally:
        if os.path.islink(link) and os.readlink(link) == name:
            os.unlink(link)


if __name__ == '__main__':
    main()
