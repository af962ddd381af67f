#!/usr/bin/env bash
# Builds every project of Backend.slnx and runs both test projects.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all LANG=${LANG:-en_US.UTF-8}
dotnet build Backend.slnx -v q -nologo
dotnet test tests/Backend.Tests --no-build -nologo
xvfb-run -a dotnet test tests/Platform.Tests --no-build -nologo
