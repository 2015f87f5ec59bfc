#!/usr/bin/env bash
# Runs the given command with a private PostgreSQL cluster on 127.0.0.1, at the port the tests'
# settings (tests/App.config) name; the cluster is made in a temporary folder and removed after.
# Usage: bash tests/with-postgres.sh dotnet test Bravinex.sln
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=$(grep -o 'Port=[0-9]*' "$here/App.config" | head -1 | cut -d= -f2)
pgbin=$(ls -d /usr/lib/postgresql/*/bin | tail -1)
pgdir=$(mktemp -d)
pgrun=""
if [ "$(id -u)" = 0 ]; then chown postgres "$pgdir"; pgrun="runuser -u postgres --"; fi
$pgrun "$pgbin/initdb" -D "$pgdir/data" -A trust -U postgres >/dev/null
$pgrun "$pgbin/pg_ctl" -D "$pgdir/data" -l "$pgdir/log" -w -o "-p $port -k $pgdir -c listen_addresses=127.0.0.1" start >/dev/null
trap '$pgrun "$pgbin/pg_ctl" -D "$pgdir/data" -m fast stop >/dev/null; rm -rf "$pgdir"' EXIT
"$@"
