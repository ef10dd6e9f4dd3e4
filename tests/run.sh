#!/usr/bin/env bash
# Installs what is missing, builds the program and its tests, and runs the tests under Mono.
set -eu
cd "$(dirname "$0")/.."

need=""
for p in mono-devel libmono-system-windows-forms4.0-cil libmono-system-management4.0-cil libmono-system-serviceprocess4.0-cil xvfb xauth; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
command -v javac >/dev/null || need="$need default-jdk-headless"
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

dotnet build -v q tests/InstallVerification.Tests.csproj

export MONO_IOMAP=all
export PATH="$PWD/stubs:$PATH"
export MONO_REGISTRY_PATH="$PWD/tests/bin/registry"
runner="$(dotnet nuget locals global-packages -l | cut -d' ' -f2-)xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
mono "$runner" tests/bin/Debug/net48/InstallVerification.Tests.dll | tee tests/bin/xunit.txt
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' tests/bin/xunit.txt |
    awk '{ print "Tests: " ($1 - $2 - $3 - $4) " passed, " ($2 + $3) " failed, " $4 " skipped" }'
exit $rc
