#!/usr/bin/env bash
# Host example written for this project: builds and starts the server replacement (stubs/PelviDor.Server)
# on 127.0.0.1 and the app through the host example, which sends the app's HTTP to that server.
# Usage: stubs/AndroidHost/run.sh [--fresh]   (--fresh: a new install, the app's data and the server's
# changes are dropped). Port: PELVIDOR_SERVER_PORT (default 5080). Input: typed lines, or a file piped in.
# When the app ends its process to be started again (the host exits with 75), a fresh process starts it.
set -euo pipefail
cd "$(dirname "$0")/../.."
port="${PELVIDOR_SERVER_PORT:-5080}"
run="stubs/AndroidHost/bin/run"
if [ "${1:-}" = "--fresh" ]; then
    rm -rf "$run"
fi
mkdir -p "$run"
dotnet build stubs/PelviDor.Server/PelviDor.Server.csproj -v q --nologo
dotnet build stubs/AndroidHost/AndroidHost.csproj -v q --nologo
dotnet stubs/PelviDor.Server/bin/Debug/net10.0/PelviDor.Server.dll --Port "$port" --StateFile "$run/server-state.json" > "$run/server.log" 2>&1 &
server=$!
trap 'kill "$server" 2>/dev/null || true' EXIT
for _ in $(seq 100); do
    if (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        break
    fi
    sleep 0.2
done
status=75
while [ "$status" = 75 ]; do
    status=0
    dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll --data "$run/AppData" --server "http://127.0.0.1:$port" || status=$?
done
exit "$status"
