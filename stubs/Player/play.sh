#!/usr/bin/env bash
# Starts the program as a player runs it: the stand-in game server on free loopback ports, then the start
# (stubs/Player) with UNITY_HOST_MAP pointing the code's hosts at that server. Commands are read from standard
# input (type them, or pipe a file). UNITY_PERSISTENT_DATA_PATH keeps the save data between runs (default ./PersistentData).
# With UNITY_HOST_MAP already set, no server is started: the player uses the one that the setting names.
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
dotnet build "$root/Weldaren.sln" -v q -nologo >&2
export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-$PWD/PersistentData}"
if [ -n "${UNITY_HOST_MAP:-}" ]; then exec dotnet "$root/stubs/Player/bin/Debug/net10.0/Player.dll"; fi
out="$root/stubs/GameServer/bin/Debug/net10.0"
log=$(mktemp)
dotnet "$out/GameServer.dll" --http-port 0 --https-port 0 > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -f "$log"' EXIT
until grep -q listening "$log"; do sleep 0.2; kill -0 $server || { cat "$log" >&2; exit 1; }; done
http=$(sed -n 's/.*http=\([0-9]*\).*/\1/p' "$log"); https=$(sed -n 's/.*https=\([0-9]*\).*/\1/p' "$log")
echo "game server on 127.0.0.1:$http (http) and :$https (https); its state: curl http://127.0.0.1:$http/state" >&2
export UNITY_HOST_MAP="api.example:80=127.0.0.1:$http,api.example:443=127.0.0.1:$https,assets.weldaren.example=127.0.0.1:$http,frontapi.weldaren.jp:80=127.0.0.1:$http,frontapi.weldaren.jp:443=127.0.0.1:$https"
dotnet "$root/stubs/Player/bin/Debug/net10.0/Player.dll"
