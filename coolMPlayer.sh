#!/usr/bin/env bash
# Starts 233网校播放器 as a user does: builds it when needed, starts the course server stand-in
# (stubs/CourseServer) on 127.0.0.1:8233 beside it, and uses Xvfb when there is no display.
# Usage: ./coolMPlayer.sh [file to play]
set -eu
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/src/coolMPlayer/bin/Debug/net48/coolMPlayer.exe"
[ -f "$exe" ] || dotnet build "$here/src/coolMPlayer/coolMPlayer.csproj" -nologo -v q
if ! (exec 3<>/dev/tcp/127.0.0.1/8233) 2>/dev/null; then
  python3 "$here/stubs/CourseServer/server.py" --port 8233 >/dev/null 2>&1 &
fi
if [ -n "${DISPLAY:-}" ]; then exec mono "$exe" "$@"; else exec xvfb-run -a mono "$exe" "$@"; fi
