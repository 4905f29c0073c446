#!/usr/bin/env bash
# Builds the app, the stand-ins, the stand-in server, the start and the tests, then runs the tests under Mono.
set -eu
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -c Release -nologo -v q
pkgs=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
mono "$pkgs/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/Tests.dll -parallel none "$@"
