#!/usr/bin/env bash
# Builds the Sequencer and runs every test under Mono and Xvfb, with the stand-ins from stubs/.
set -e
cd "$(dirname "$0")"
. stubs/env.sh
export XDG_CONFIG_HOME="$(mktemp -d)"
xvfb-run -a dotnet test Sequencer.slnx
