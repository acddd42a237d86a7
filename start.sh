#!/usr/bin/env bash
# Starts the catalog server stand-in and the player, which reaches it through http_proxy.
set -eu
cd "$(dirname "$0")"
port="${PORT:-8765}"
dotnet build Viewer.slnx -v q -nologo >/dev/null
dotnet stubs/CatalogServer/bin/Debug/net10.0/CatalogServer.dll "$port" > /tmp/catalog-server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
http_proxy="http://127.0.0.1:$port" dotnet player/bin/Debug/net10.0/Player.dll
