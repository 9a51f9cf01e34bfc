#!/usr/bin/env bash
# Builds and starts the stand-in servers (game server on 7000, web server on 8080 serving host/patch as the patch
# host), then the host once the web server answers. Ctrl-C stops both.
cd "$(dirname "$0")/.." || exit 1
dotnet build stubs/Server/Server.csproj && dotnet build host/Host.csproj || exit 1
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 7000 8080 host/patch &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null; do
    kill -0 $server 2>/dev/null || exit 1
    sleep 0.2
done
dotnet host/bin/Debug/net10.0/Host.dll
