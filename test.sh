#!/usr/bin/env bash
# Builds the game and runs its tests on an 800x480 X display of their own.
set -euo pipefail
cd "$(dirname "$0")"
. ./install.sh

dotnet build tests -v quiet -nologo
export ALSOFT_DRIVERS=null
xvfb-run -a -s "-screen 0 800x480x24 -nolisten tcp" dotnet test tests --no-build -nologo "$@"
