#!/usr/bin/env bash
# Builds the Sequencer and runs every test under Mono and Xvfb, with the stand-ins from stubs/.
set -e
cd "$(dirname "$0")"
. stubs/env.sh
dotnet build Sequencer.slnx
# The tests run in a home of their own, so that nothing left there by earlier runs or by a
# person's own use of the program (the file dialog's last folder, the settings) reaches them.
export HOME="$(mktemp -d)"
export XDG_CONFIG_HOME="$HOME/.config"
xvfb-run -a dotnet test Sequencer.slnx --no-build
