#!/bin/bash
# Starts the launcher under Mono and Xvfb against a local source folder that this script fills:
# /tmp/velrovo-sample/source holds version.xml and Production/Sample-1.0.0.zip (update/HashChecker.exe
# and its hash file). The launcher installs it to ~/.local/share/VelrovoSample/Sample/bin and starts it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out=/tmp/velrovo-sample
rm -rf "$out" && mkdir -p "$out/pkg/update" "$out/source/Production"
dotnet build "$here/../src/Velrovo.AutoUpdate.Launcher.csproj" --artifacts-path "$out/art" -v q -clp:ErrorsOnly
dotnet build "$here/../../005_HashChecker/src/HashChecker.csproj" --artifacts-path "$out/art" -v q -clp:ErrorsOnly
cp "$out/art/bin/HashChecker/debug/HashChecker.exe" "$out/pkg/update/"
mono "$out/pkg/update/HashChecker.exe" -dir "$out/pkg/update" -o HashChecker.hash
(cd "$out/pkg" && python3 -c "import shutil; shutil.make_archive('$out/source/Production/Sample-1.0.0', 'zip', '.', 'update')")
cp "$here/version.xml" "$out/source/"
launcher="$out/art/bin/Velrovo.AutoUpdate.Launcher/debug"
cp "$here/launcher.xml" "$launcher/"
cd "$launcher"
LANG=en_US.UTF-8 MONO_IOMAP=all xvfb-run -a mono launcher.exe "$@"
