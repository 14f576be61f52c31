#!/usr/bin/env bash
# Builds the solution and runs every test project under Mono inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PCS.sln -c Release
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net481/xunit.console.exe"
export MONO_IOMAP=all
log=$(mktemp)
status=0
for project in tests/*/; do
  name=$(basename "$project")
  xvfb-run -a mono "$runner" "$project/bin/Release/net48/$name.dll" -noshadow | tee -a "$log" || status=1
done
awk '/Total: [0-9]+, Errors/ { gsub(",", ""); t += $3; e += $5; f += $7; s += $9 }
     END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' "$log"
rm -f "$log"
exit $status
