#!/bin/bash
# Starts the radio stand-in (RadioStandIn) on the far end of a virtual serial line, a
# pseudo-terminal pair made by socat, and stops it again; or runs the program against it.
#   radio.sh build                  builds ptyioctl.so (the modem-line stand-in) and RadioStandIn
#   radio.sh start PATH [OPTIONS]   starts the stand-in with PATH as the program's port; OPTIONS go
#                                   to RadioStandIn (--image FILE --password P --platform BND|ZZD|SL
#                                   --version V)
#   radio.sh stop PATH              stops it
#   radio.sh run [PATH]             builds, starts the stand-in at PATH (/tmp/cps-radio), runs the
#                                   program with ptyioctl.so preloaded, and stops the stand-in after
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
standin=$here/RadioStandIn/bin/Debug/net48/RadioStandIn.exe

case "$1" in
build)
    gcc -shared -fPIC -o "$here/ptyioctl.so" "$here/ptyioctl.c" -ldl
    dotnet build "$here/RadioStandIn/RadioStandIn.csproj" -nologo -v q
    ;;
start)
    path=$2
    shift 2
    [ -f "$here/ptyioctl.so" ] && [ -f "$standin" ] || "$0" build
    rm -f "$path"
    socat PTY,link="$path",raw,echo=0 EXEC:"mono $standin $*" &
    echo $! > "$path.pid"
    for i in $(seq 100); do [ -e "$path" ] && break; sleep 0.1; done
    ;;
stop)
    kill "$(cat "$2.pid")" 2>/dev/null || true
    rm -f "$2.pid"
    ;;
run)
    path=${2:-/tmp/cps-radio}
    "$0" build
    dotnet build "$root/src/CPS_NoneDisplay.csproj" -nologo -v q
    "$0" start "$path" --image "$path.img"
    echo "The radio stand-in listens at $path: type it into the window's Port box."
    run=""
    [ -n "$DISPLAY" ] || run="xvfb-run -a"
    LD_PRELOAD=$here/ptyioctl.so $run mono "$root/src/bin/Debug/net48/CPS_NoneDisplay.exe" || true
    "$0" stop "$path"
    ;;
*)
    sed -n '2,11p' "$0"
    exit 2
    ;;
esac
