#!/usr/bin/env bash
# Starts EPDB: setup.sh first (it skips what is done), then builds if needed, under Xvfb when
# there is no display. The SM902 cabinets are a serial device: socat stands in for them, making the
# ports /tmp/SM902PT and /tmp/SM902CA named in EPDB.ini and appending what the program sends them
# to /tmp/SM902PT.log and /tmp/SM902CA.log (stubs/SM902/serialpty.c lets Mono open them).
cd "$(dirname "$0")"
bash setup.sh || exit 1
EXE=EPDB_GalbelorPartDataBase/bin/Debug/EPDB_GalbelorPartDataBase.exe
[ -f $EXE ] || dotnet build EPDB_GalbelorPartDataBase/EPDB_GalbelorPartDataBase.csproj | tail -3
for p in PT CA; do
    [ -e /tmp/SM902$p ] || (socat -u pty,raw,echo=0,link=/tmp/SM902$p,ignoreeof OPEN:/tmp/SM902$p.log,creat,append &)
done
export MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/SM902/serialpty.so $PWD/stubs/iomap/iomap.so"
# Without a desktop, files and folders are "opened" by the stand-in stubs/desktop/xdg-open.
command -v xdg-open >/dev/null || export PATH=$PWD/stubs/desktop:$PATH
cd "$(dirname $EXE)"
if [ -z "$DISPLAY" ]; then
    exec xvfb-run -a -s "-screen 0 1600x1000x24" mono EPDB_GalbelorPartDataBase.exe
fi
exec mono EPDB_GalbelorPartDataBase.exe
