#!/usr/bin/env bash
# Builds the solution and runs every test project under Mono inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PCS.sln -c Release
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net481/xunit.console.exe"
export MONO_IOMAP=all
status=0
for project in tests/*/; do
  name=$(basename "$project")
  xvfb-run -a mono "$runner" "$project/bin/Release/net48/$name.dll" -noshadow || status=1
done
exit $status
