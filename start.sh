#!/usr/bin/env bash
# Starts the back-end stand-in and the app (the Android head run as a console phone) together.
# Usage: ./start.sh [port]   -- then type device commands (see README), or pipe a file of them in.
set -e
cd "$(dirname "$0")"
port=${1:-5080}
dotnet build BelvoLix.sln -v q -nologo >/dev/null
dotnet stubs/ResellerServer/bin/Debug/net10.0/ResellerServer.dll --port "$port" --data stubs/ResellerServer/merchant.json > "${SERVER_LOG:-/tmp/belvolix-server.log}" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
BELVOLIX_SERVER_URL="http://127.0.0.1:$port" dotnet BelvoLix.Android/bin/Debug/net10.0/BelvoLix.Droid.dll
