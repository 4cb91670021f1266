#!/bin/sh
# Stand-in for the ZENTAZO unit on a serial port: runs zentazo.py (the unit) in the foreground
# behind a pseudo-terminal linked as ./COM6 in the current directory, which SerialPort opens for
# port name "COM6". The unit is one process for as long as this runs, so its state survives any
# number of opens and closes of ./COM6: `ignoreeof` keeps socat reading the pty after a client
# has closed it instead of ending on the hang-up, and socat holds the pty open meanwhile.
# INT/TERM/HUP stop the unit and remove ./COM6; a SIGKILL of this script leaves the unit running
# (./COM6 still works) rather than a dangling ./COM6.
# Also builds libmodemlines.so (modem lines for Mono's SerialPort, see modemlines.c) if missing.
here=$(cd "$(dirname "$0")" && pwd)
if [ ! -f "$here/libmodemlines.so" ] || [ "$here/modemlines.c" -nt "$here/libmodemlines.so" ]; then
    gcc -shared -fPIC -o "$here/libmodemlines.so" "$here/modemlines.c" -ldl || exit 1
fi
rm -f COM6
socat pty,link=COM6,raw,echo=0,ignoreeof exec:"python3 $here/zentazo.py" &
unit=$!
trap 'kill $unit 2>/dev/null' INT TERM HUP
wait $unit
