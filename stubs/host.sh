# Sourced by start.sh and test.sh: sets up the Windows-host stand-ins on a Linux machine.
#   host_install  installs the Debian packages a new machine lacks (Mono, Xvfb, FUSE, gcc, and
#                 Ghostscript and LibreOffice for the fax API stand-in's conversions)
#   host_up       mounts the case-insensitive temporary folder (stubs/casefs.py) and points TMPDIR
#                 into it, starts Xvfb where no DISPLAY is set, and puts the browser stand-in
#                 (stubs/bin/xdg-open) first on PATH
#   host_down     stops and unmounts what host_up started
HOST_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"

host_install() {
    local need=""
    command -v mono >/dev/null || need="$need mono-devel"
    command -v Xvfb >/dev/null || need="$need xvfb xauth"
    /usr/bin/python3 -c 'import fuse' 2>/dev/null || need="$need python3-fusepy"
    command -v fusermount3 >/dev/null || command -v fusermount >/dev/null || need="$need fuse3"
    command -v gcc >/dev/null || need="$need gcc"
    command -v gs >/dev/null || need="$need ghostscript"
    local lo
    for lo in writer calc impress draw; do
        dpkg -s "libreoffice-$lo-nogui" >/dev/null 2>&1 || dpkg -s "libreoffice-$lo" >/dev/null 2>&1 || need="$need libreoffice-$lo-nogui"
    done
    if [ -n "$need" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
    fi
}

host_up() {
    # Lower case throughout: the program lower-cases whole paths, and only the part inside the
    # mount ignores case.
    HOST_RUN="/tmp/printer-run.$(tr -dc a-z0-9 </dev/urandom | head -c 8)"
    mkdir -p -m 700 "$HOST_RUN/back" "$HOST_RUN/tmp"
    /usr/bin/python3 "$HOST_ROOT/stubs/casefs.py" "$HOST_RUN/back" "$HOST_RUN/tmp"
    export TMPDIR="$HOST_RUN/tmp"
    if [ -z "$DISPLAY" ]; then
        local n=90
        while [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
        Xvfb ":$n" -screen 0 1280x1024x24 >/dev/null 2>&1 &
        HOST_XVFB=$!
        export DISPLAY=":$n"
        sleep 1
    fi
    export PATH="$HOST_ROOT/stubs/bin:$PATH"
    export BROWSER_LOG="$HOST_RUN/browser.log"
}

host_down() {
    [ -n "$HOST_XVFB" ] && kill "$HOST_XVFB" 2>/dev/null
    if [ -n "$HOST_RUN" ]; then
        fusermount3 -u "$HOST_RUN/tmp" 2>/dev/null || fusermount -u "$HOST_RUN/tmp" 2>/dev/null
        rm -rf "$HOST_RUN"
    fi
    HOST_XVFB= HOST_RUN=
}
