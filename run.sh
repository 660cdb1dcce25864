#!/usr/bin/env bash
# Builds the game and starts it on the 800x480 display; with no display, on an Xvfb of its own.
set -euo pipefail
cd "$(dirname "$0")"
. ./install.sh

dotnet build src -c Release -v quiet -nologo

if [ -z "${DISPLAY:-}" ]; then
    echo "No DISPLAY: starting Xvfb on :99 at 800x480x24; the game runs there (DISPLAY=:99)."
    Xvfb :99 -screen 0 800x480x24 -nolisten tcp >/dev/null 2>&1 &
    export DISPLAY=:99
    sleep 1
fi

exec dotnet src/bin/Release/net10.0/ArcadeTowerDefense.dll
