# Sourced by run.sh and test.sh: installs what a fresh Debian machine lacks to build and run the
# game, and puts Debian's ffmpeg on the PATH under the names the content builder calls.
packages="ffmpeg fontconfig fonts-dejavu-core xvfb xauth libgl1-mesa-dri"
if [ "$(uname -m)" = aarch64 ]; then
    # MonoGame's own SDL, OpenAL, FreeType and FreeImage libraries are built for x86_64 only.
    packages="$packages libsdl2-2.0-0 libopenal-dev libfreetype-dev libfreeimage-dev"
fi
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    sudo=""
    [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update -qq
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq $missing >/dev/null
fi

mkdir -p obj/tools
ln -sf "$(command -v ffprobe)" obj/tools/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" obj/tools/mgcb-ffmpeg
export PATH="$PWD/obj/tools:$PATH"

# OpenAL's null device stands in for a sound card when the machine has none.
if [ ! -e /dev/snd ] && [ -z "${ALSOFT_DRIVERS:-}" ]; then
    export ALSOFT_DRIVERS=null
fi
