#!/usr/bin/env bash
# Builds every project of Backend.slnx and runs both test projects.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all LANG=${LANG:-en_US.UTF-8}
log=$(mktemp)
dotnet build Backend.slnx -v q -nologo
dotnet test tests/Backend.Tests --no-build -nologo | tee "$log"
xvfb-run -a dotnet test tests/Platform.Tests --no-build -nologo | tee -a "$log"
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
echo "tests: $passed passed, $failed failed"
