#!/bin/bash
# Starts the tool (default) or the helper service on Linux/Mono with the stand-ins of stubs/ (see README.md):
#   stubs/start.sh [tool|helper]
# Card images X.img are served from $SDSCAN_CARD_DIR (default ~/sdcards) by libkernel32.so; the tool also starts
# the update server stand-in (stubs/update on 127.0.0.1:8765) for as long as it runs.
root=$(cd "$(dirname "$0")/.." && pwd)
helper="$root/SDScanUtilityHelper/bin/Debug/net48"
export LD_LIBRARY_PATH="$root/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
export SDSCAN_CARD_DIR="${SDSCAN_CARD_DIR:-$HOME/sdcards}"
mkdir -p "$SDSCAN_CARD_DIR"

case "${1:-tool}" in
helper)
    exec mono-service --no-daemon -l:/tmp/SDScanUtilityHelper.lock -d:"$helper" "$helper/SDScanUtilityHelper.exe"
    ;;
tool)
    export SDSCAN_HELPER_DIR="${SDSCAN_HELPER_DIR:-$helper}"
    export MONO_HELP_VIEWER="${MONO_HELP_VIEWER:-xdg-open}"
    python3 -m http.server 8765 --bind 127.0.0.1 --directory "$root/stubs/update" >/dev/null 2>&1 &
    server=$!
    trap 'kill $server' EXIT
    mono "$root/SDScanUtility/bin/Debug/net48/SDScanUtility.exe"
    ;;
*)
    echo "usage: $0 [tool|helper]" >&2
    exit 2
    ;;
esac
