#!/usr/bin/env bash
# Starts the backend stand-in and the host example together; the server stops when the app ends.
# Commands are read from standard input (see README.md).
set -euo pipefail
cd "$(dirname "$0")/.."
export SERVER_URL="${SERVER_URL:-http://127.0.0.1:5080}"
dotnet build -v q -nologo stubs/Server/Server.csproj >&2
dotnet build -v q -nologo example/Example.csproj >&2
dotnet stubs/Server/bin/Debug/net10.0/Server.dll >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "$SERVER_URL/index.php/index/Wxuser/cxServertime"; do sleep 0.2; done
dotnet example/bin/Debug/net10.0/Example.dll
