#!/usr/bin/env bash
# The start command: builds the game and the server stand-in, starts the server stand-in on 127.0.0.1 and runs the
# game from the splash screen with every HTTP request going to it through the proxy setting (http_proxy).
# Commands come from standard input (see README); the profile is kept in $GAME_DATA_DIR (default ./data).
set -e
cd "$(dirname "$0")"
dotnet build src/Game.csproj -nologo -v q -clp:ErrorsOnly >&2
dotnet build stubs/Server/Server.csproj -nologo -v q -clp:ErrorsOnly >&2
PORT=${SERVER_PORT:-8095}
SERVER_PORT=$PORT dotnet stubs/Server/bin/Debug/net10.0/Server.dll >/dev/null 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.1; done
http_proxy=http://127.0.0.1:$PORT dotnet src/bin/Debug/net10.0/Game.dll
