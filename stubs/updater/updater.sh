#!/bin/sh
# Stand-in for the program's updater: copied beside the program's exe as "Updater.exe" (see stubs/stubs.targets).
# The program starts it as: Updater.exe -s "<download url>" -t "<exe path>" -r
# It appends its arguments as one line to $UPDATER_LOG (default: updater.log beside this script) and exits 0.
log="${UPDATER_LOG:-$(dirname "$0")/updater.log}"
printf '%s\n' "$*" >> "$log"
exit 0
