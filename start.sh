#!/usr/bin/env bash
# Builds and starts the economy server stand-in and the example host together; the example reads
# its commands from standard input. PORT picks the server's port (default 5080).
set -euo pipefail
cd "$(dirname "$0")"
port="${PORT:-5080}"
dotnet build example/Example.csproj -v q --nologo >&2
dotnet build stubs/EconomyServer/EconomyServer.csproj -v q --nologo >&2
dotnet stubs/EconomyServer/bin/Debug/net10.0/EconomyServer.dll "$port" >&2 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
ALMEREL_API_URL="http://127.0.0.1:$port/" dotnet example/bin/Debug/net10.0/Example.dll
