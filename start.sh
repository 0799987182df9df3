#!/bin/bash
# Starts the program against the stand-ins: builds, mounts the case-insensitive temporary folder,
# starts the fax API stand-in on 127.0.0.1 with its seed data, points the program at it through
# the import file that CustomConfig reads (with the stand-in's demo login), runs the program with
# Mono (under Xvfb where no DISPLAY is set) and stops the stand-ins when it exits.
set -e
cd "$(dirname "$0")"
source stubs/host.sh
host_install
dotnet build SELVILOR.Printer.slnx --disable-build-servers -v q -nologo
trap 'set +e; kill $APP $API 2>/dev/null; wait $APP $API 2>/dev/null; host_down' EXIT
trap 'exit 143' INT TERM
host_up
PORT="${FAXAPI_PORT:-8765}"
mono stubs/FaxApi/bin/Debug/net48/FaxApi.exe "$PORT" stubs/FaxApi/data.json "$HOST_RUN/outbox" &
API=$!
CONFIG="${XDG_DATA_HOME:-$HOME/.local/share}/Print Driver"
mkdir -p "$CONFIG"
cat > "$CONFIG/user.config" <<XML
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <configSections>
    <section name="userSettings" type="System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
  </configSections>
  <userSettings>
    <setting name="APIEndpoint" serializeAs="String"><value>http://127.0.0.1:$PORT</value></setting>
    <setting name="Setting1" serializeAs="String"><value>demo</value></setting>
    <setting name="Setting2" serializeAs="String"><value>demo1234</value></setting>
  </userSettings>
</configuration>
XML
echo "Fax API stand-in on 127.0.0.1:$PORT, outbox $HOST_RUN/outbox, browser log $BROWSER_LOG"
mono src/bin/Debug/net48/SELVILOR.Printer.exe &
APP=$!
wait $APP
