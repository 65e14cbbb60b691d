#!/usr/bin/env bash
# Starts the NormeRo stand-in (log: CONFIGS/normero.log) and the iikoFront stand-in with the built plugin loaded.
# CONFIGS (default ./configs) is the plugin's configs folder; NORMERO_PORT (default 8089) the NormeRo stand-in's port.
set -e
cd "$(dirname "$0")/.."
CONFIGS=${CONFIGS:-$PWD/configs}
PORT=${NORMERO_PORT:-8089}
mkdir -p "$CONFIGS"
[ -f "$CONFIGS/ClientData.conf" ] || echo "{\"TestHost\":true,\"TestHostUrl\":\"http://127.0.0.1:$PORT\",\"LiveHostUrl\":\"http://127.0.0.1:$PORT\"}" > "$CONFIGS/ClientData.conf"
mono stubs/NormeRo/bin/Debug/net48/NormeRo.exe "$PORT" demo-client demo-secret >> "$CONFIGS/normero.log" 2>&1 &
trap 'kill $!' EXIT
sleep 1
mono stubs/Front/bin/Debug/net48/Front.exe src/bin/Debug/net48/Resto.Front.Api.LorraNix.dll "$CONFIGS"
