#!/usr/bin/env bash
# Starts Stack Heroes in the example host, with the server stand-in on a loopback port (PORT, default 8642).
# Commands are read from standard input; see README.md.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/Server/Server.csproj -v q -nologo > /dev/null
dotnet build example/Example.csproj -v q -nologo > /dev/null
port=${PORT:-8642}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" > server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
http_proxy=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Example.dll
