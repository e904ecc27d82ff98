#!/usr/bin/env bash
# Starts the MediaCustomer service on this machine with its stand-ins: the API stand-in on
# 127.0.0.1 (port VALNEZA_API_PORT, default 5080) serving stubs/sample/PlayerConfig.xml, the SFTP
# stand-in with the sample player serial as user and stubs/sample/media as its files, and a data
# folder holding stubs/sample/valneza.config as the service's working directory. Ctrl+C stops it.
#   usage: run-service.sh [RUN_FOLDER]   (default /tmp/valneza-run; as root)
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
run=${1:-/tmp/valneza-run}
port=${VALNEZA_API_PORT:-5080}
sample=$top/stubs/sample
serial=$(grep -o '<PlaN><Serial>[^<]*' "$sample/PlayerConfig.xml" | sed 's/.*>//')
password=$(grep -o '<Password>[^<]*' "$sample/PlayerConfig.xml" | sed 's/.*>//')

mkdir -p "$run/data" "$run/api" "$run/sftp"
[ -f "$run/data/valneza.config" ] || cp "$sample/valneza.config" "$run/data/"
cp "$sample/PlayerConfig.xml" "$run/api/"
cp "$sample/media/"*.moh "$run/sftp/"
bash "$top/stubs/sftp/start.sh" "$serial" "$password" "$run/sftp"

dotnet build "$top/stubs/ApiServer/ApiServer.csproj" -v q -nologo >/dev/null
dotnet build "$top/007_MediaCustomer/MediaCustomer.csproj" -v q -nologo >/dev/null
dotnet "$top/stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll" "$port" "$run/api" > "$run/api/api.log" 2>&1 &
api=$!
trap 'kill $api' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done

echo "data folder: $run/data   API requests: $run/api/requests.log"
cd "$run/data"
VALNEZA_API_HOST="http://127.0.0.1:$port" dotnet "$top/007_MediaCustomer/bin/Debug/net10.0/MediaCustomer.dll"
