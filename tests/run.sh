#!/usr/bin/env bash
# Builds the program and its tests, starts the course server stand-in, runs every test under Xvfb.
set -eu
cd "$(dirname "$0")/.."
dotnet build tests/coolMPlayer.Tests/coolMPlayer.Tests.csproj -nologo -v q
if ! (exec 3<>/dev/tcp/127.0.0.1/8233) 2>/dev/null; then
  python3 stubs/CourseServer/server.py --port 8233 >/dev/null 2>&1 & srv=$!
  trap 'kill $srv' EXIT
  sleep 1
fi
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)
timeout 1800 xvfb-run -a mono "$runner/xunit.console.exe" tests/coolMPlayer.Tests/bin/Debug/net48/coolMPlayer.Tests.dll -parallel none -noshadow "$@"
