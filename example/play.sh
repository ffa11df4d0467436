#!/usr/bin/env bash
# Starts the game server stand-in and the game together; the server stops when the game quits.
# Usage: bash example/play.sh [URL]  (commands on standard input)
set -e
cd "$(dirname "$0")/.."
url="${1:-http://127.0.0.1:5080/}"
dotnet build stubs/GameServer -v q -nologo > /dev/null
dotnet build example -v q -nologo > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$url" < /dev/null &
server=$!
trap 'kill $server 2> /dev/null' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll "$url"
