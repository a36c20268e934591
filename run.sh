#!/usr/bin/env bash
# Starts the program: the local server (stubs/Server) on a loopback port, then the device (stubs/Device)
# pointed at it. The device reads its commands on stdin; extra arguments go to the device.
set -euo pipefail
cd "$(dirname "$0")"
port="${PORT:-5080}"
mkdir -p .device
dotnet build Bravavel.sln -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$port" >"${SERVER_LOG:-.device/server.log}" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do curl -fs "http://127.0.0.1:$port/.well-known/openid-configuration" >/dev/null && break; sleep 0.2; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll --server "http://127.0.0.1:$port" "$@"
