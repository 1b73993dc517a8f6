#!/usr/bin/env bash
# Stand-in for the desktop program's machine (see DesktopServer.cs): the app binds UDP 8766 itself,
# so the DesktopSync stand-in runs in a network namespace of its own, made here, joined to this
# machine by a veth pair (host side 10.231.0.1/24, namespace side 10.231.0.2/24).
#
#   netns.sh up <user-id> [data.json]            make the namespace, start the stand-in in it, print
#                                                LANDAVIK_BROADCAST=10.231.0.2 (the app's target)
#   netns.sh down                                stop the stand-in, remove the namespace
#   netns.sh run <user-id> [data.json] -- <cmd>  up, run <cmd> with LANDAVIK_BROADCAST exported, down
#
# Needs root and iproute2 (`ip`). The stand-in must be built first
# (dotnet build stubs/DesktopSync/DesktopSync.csproj); DESKTOPSYNC_DLL overrides its path.
# Its output goes to $DESKTOPSYNC_LOG (default /tmp/landavik-pc.log).
set -euo pipefail

NS=landavik-pc
HOST_IF=lvk-host
NS_IF=lvk-pc
HOST_IP=10.231.0.1
NS_IP=10.231.0.2
DIR=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
DLL=${DESKTOPSYNC_DLL:-$DIR/bin/Debug/net10.0/DesktopSync.dll}
DOTNET=${DOTNET:-$(command -v dotnet || echo dotnet)}
LOG=${DESKTOPSYNC_LOG:-/tmp/landavik-pc.log}
PIDFILE=/tmp/landavik-pc.pid

die() { echo "netns.sh: $*" >&2; exit 1; }

command -v ip >/dev/null 2>&1 || die "'ip' is missing; install iproute2 (apt-get install -y iproute2)"

ns_exists() { ip netns list 2>/dev/null | awk '{print $1}' | grep -qx "$NS"; }

down() {
    if [ -f "$PIDFILE" ]; then
        local pid
        pid=$(cat "$PIDFILE")
        if kill -0 "$pid" 2>/dev/null; then
            kill "$pid" 2>/dev/null || true
            for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
            kill -9 "$pid" 2>/dev/null || true
        fi
        rm -f "$PIDFILE"
    fi
    if ns_exists; then ip netns del "$NS"; fi
    # The veth pair goes with the namespace; this only cleans up after a half-made setup.
    ip link del "$HOST_IF" 2>/dev/null || true
}

up() {
    local user=${1:-} data=${2:-}
    [ -n "$user" ] || die "usage: netns.sh up <user-id> [data.json]"
    [ -f "$DLL" ] || die "$DLL not found; build stubs/DesktopSync/DesktopSync.csproj first"
    [ -z "$data" ] || [ -f "$data" ] || die "data file $data not found"
    ns_exists && die "namespace $NS already exists; run 'netns.sh down' first"

    ip netns add "$NS" &&
        ip link add "$HOST_IF" type veth peer name "$NS_IF" &&
        ip link set "$NS_IF" netns "$NS" &&
        ip addr add "$HOST_IP/24" dev "$HOST_IF" &&
        ip link set "$HOST_IF" up &&
        ip netns exec "$NS" ip link set lo up &&
        ip netns exec "$NS" ip addr add "$NS_IP/24" dev "$NS_IF" &&
        ip netns exec "$NS" ip link set "$NS_IF" up ||
        { down; die "could not make the namespace $NS (root needed)"; }

    local args=(--user "$user")
    [ -z "$data" ] || args+=(--data "$(cd "$(dirname "$data")" && pwd)/$(basename "$data")")
    ip netns exec "$NS" "$DOTNET" "$DLL" "${args[@]}" >"$LOG" 2>&1 &
    local pid=$!
    echo "$pid" >"$PIDFILE"

    for _ in $(seq 300); do
        grep -q "listening on" "$LOG" 2>/dev/null && break
        kill -0 "$pid" 2>/dev/null || { cat "$LOG" >&2; down; die "the stand-in stopped"; }
        sleep 0.1
    done
    grep -q "listening on" "$LOG" || { cat "$LOG" >&2; down; die "the stand-in did not start"; }

    echo "LANDAVIK_BROADCAST=$NS_IP"
}

cmd=${1:-}
[ $# -gt 0 ] && shift
case "$cmd" in
    up)
        up "$@"
        ;;
    down)
        down
        ;;
    run)
        user=${1:-}; data=
        [ $# -gt 0 ] && shift
        if [ $# -gt 0 ] && [ "$1" != "--" ]; then data=$1; shift; fi
        [ "${1:-}" = "--" ] && shift
        [ -n "$user" ] && [ $# -gt 0 ] || die "usage: netns.sh run <user-id> [data.json] -- <command>"
        trap down EXIT
        up "$user" "$data" >/dev/null
        export LANDAVIK_BROADCAST=$NS_IP
        set +e
        "$@"
        rc=$?
        set -e
        exit $rc
        ;;
    *)
        die "usage: netns.sh up <user-id> [data.json] | down | run <user-id> [data.json] -- <command>"
        ;;
esac
