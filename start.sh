#!/usr/bin/env bash
# Starts the portal stand-in on a free port and the app on the phone stand-in against it.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ZenleRo.sln -v q -nologo >/dev/null
portal_out=$(mktemp)
dotnet stubs/Portal/bin/Debug/net10.0/ZenleRo.Portal.dll --port 0 >"$portal_out" &
portal=$!
trap 'kill $portal 2>/dev/null; rm -f "$portal_out"' EXIT
until grep -q ZENLERO_HOSTS "$portal_out"; do sleep 0.2; done
export "$(head -1 "$portal_out")"
export ZENLERO_FILES="${ZENLERO_FILES:-$HOME/.zenlero-phone}"
dotnet example/bin/Debug/net10.0/ZenleRo.Example.dll
