#!/usr/bin/env bash
# Starts the updater after the build, with the update server stand-in: python3's http.server on
# 127.0.0.6:80 (the manifestURL setting) over a folder holding tests/UpdateServer/Product.manifest
# and the harmless Setup.exe. The settings are those 002_CallAlert/Host/start.sh installs. With no
# display it runs under xvfb-run.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
updates=${CALLALERT_STATE:-/var/tmp/callalert}/updates
mkdir -p "$updates"
cp "$root/tests/UpdateServer/Product.manifest" "$root/tests/UpdateServer/Setup/bin/Debug/net48/Setup.exe" "$updates/"
python3 -m http.server 80 --bind 127.0.0.6 --directory "$updates" > "$updates.log" 2>&1 &
trap "kill $!" EXIT
sleep 1
cd "$root/006_RemoteUpdate/bin/Debug/net48"
export TEMP=${TEMP:-/tmp} MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then mono RemoteUpdate.exe; else xvfb-run -a mono RemoteUpdate.exe; fi
