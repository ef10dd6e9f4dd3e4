#!/usr/bin/env bash
# Installs what is missing, builds, starts the databases (setup.sh), and runs the tests under Mono.
set -eu
source "$(dirname "$0")/../setup.sh"

export MONO_REGISTRY_PATH="$PWD/tests/bin/registry"
runner="$(dotnet nuget locals global-packages -l | cut -d' ' -f2-)xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" tests/bin/Debug/net48/InstallVerification.Tests.dll | tee tests/bin/xunit.txt
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' tests/bin/xunit.txt |
    awk '{ print "Tests: " ($1 - $2 - $3 - $4) " passed, " ($2 + $3) " failed, " $4 " skipped" }'
exit $rc
