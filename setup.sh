#!/usr/bin/env bash
# Installs from Debian's packages what the build, the tests and the game need, and the content
# builder from the tool manifest.
set -euo pipefail
cd "$(dirname "$0")"
sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo
$sudo apt-get update
$sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends \
    xvfb xauth xdotool imagemagick libsdl2-2.0-0 libopenal-dev libgl1-mesa-dri \
    libfreeimage-dev ffmpeg fonts-dejavu-core fontconfig
# The content builder runs these names for audio and finds them on PATH.
$sudo ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
$sudo ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
dotnet tool restore
