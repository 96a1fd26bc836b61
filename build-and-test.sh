#!/usr/bin/env bash
# Builds the whole solution and runs the xunit tests under Mono (with a virtual display for the forms).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build MakeSFR.sln -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none
