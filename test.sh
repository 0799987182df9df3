#!/bin/bash
# Installs what a new machine lacks, builds everything and runs the tests under Mono and Xvfb,
# with the temporary folder inside the case-insensitive folder. The tests start the fax API
# stand-in (stubs/FaxApi) themselves, in process.
set -e
cd "$(dirname "$0")"
source stubs/host.sh
host_install
dotnet build SELVILOR.Printer.slnx --disable-build-servers -v q -nologo
trap host_down EXIT
trap 'exit 143' INT TERM
host_up
export XDG_DATA_HOME="$HOST_RUN/data" UPDATER_LOG="$HOST_RUN/updater.log"
dotnet test tests/SELVILOR.Printer.Tests --no-build --disable-build-servers -nologo "$@"
