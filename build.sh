#!/bin/sh
# Runs dotnet with the given arguments, with the content builder's tools on PATH: MGCB looks up
# ffmpeg and ffprobe as mgcb-ffmpeg and mgcb-ffprobe, so links to Debian's are kept in .tools/.
cd "$(dirname "$0")"
mkdir -p .tools
ln -sf /usr/bin/ffmpeg .tools/mgcb-ffmpeg
ln -sf /usr/bin/ffprobe .tools/mgcb-ffprobe
PATH="$PWD/.tools:$PATH" exec dotnet "$@"
