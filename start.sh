#!/usr/bin/env bash
# Starts the program the way the installer does, on the stand-in installation stubs/installation:
# installs, builds and starts what the run needs (setup.sh), fills the installation's folder into
# copies of its check list and Mono registry, and runs the program from that folder, so that it
# reads stubs/installation/conf/config.properties. Prints the exit code and exits with it.
# Usage: bash start.sh [CHECKLIST.json [VERSION]]
set -eu
checklist=$(realpath "${1:-$(dirname "$0")/stubs/installation/checklist.json}")
source "$(dirname "$0")/setup.sh"

installation="$PWD/stubs/installation"
run=/tmp/installverification-run
rm -rf "$run"
mkdir -p "$run"
cp -r "$installation/registry" "$run/registry"
sed "s|@INSTALLATION@|$installation|g" "$checklist" > "$run/checklist.json"
find "$run/registry" -name values.xml -exec sed -i "s|@INSTALLATION@|$installation|g" {} +
export MONO_REGISTRY_PATH="$run/registry"

cd "$installation"
set +e
mono "$OLDPWD/src/bin/Debug/net48/InstallVerification.exe" "$run/checklist.json" "${2:-2.0.1}"
code=$?
echo "exit code $code"
exit $code
