#!/usr/bin/env bash
# Stand-in for SQL Server (test and development only).
#   start.sh [file.sql …]   creates a throwaway PostgreSQL 15 cluster in a temporary folder, starts it and the
#                           TDS stand-in on 127.0.0.1, runs the given .sql files through the stand-in (GO
#                           between batches, as sqlcmd would) and returns once it answers.
#   start.sh stop           stops both by their PIDs and removes the folder.
# Settings (environment): STANDIN_PORT (14333, as in appsettings.json), STANDIN_PG_PORT (54330),
# STANDIN_DB (GasInventory), STANDIN_STATE (/tmp/gasinventory-standin).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${STANDIN_PORT:-14333}
pg_port=${STANDIN_PG_PORT:-54330}
db=${STANDIN_DB:-GasInventory}
state=${STANDIN_STATE:-/tmp/gasinventory-standin}
pgbin=/usr/lib/postgresql/15/bin

as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

stop() {
  [ -f "$state/standin.pid" ] && kill "$(cat "$state/standin.pid")" 2>/dev/null || true
  if [ -f "$state/data/postmaster.pid" ]; then
    pid=$(head -1 "$state/data/postmaster.pid"); kill "$pid" 2>/dev/null || true
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
  fi
  rm -rf "$state"
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop

if [ ! -x "$pgbin/initdb" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi

mkdir -p "$state/data"
[ "$(id -u)" = 0 ] && chown -R postgres "$state"
as_pg "$pgbin/initdb" -D "$state/data" -A trust -U postgres -E UTF8 --locale=C.UTF-8 >"$state/initdb.log"
as_pg "$pgbin/pg_ctl" -D "$state/data" -l "$state/pg.log" -w \
  -o "-p $pg_port -k $state -c listen_addresses=127.0.0.1 -c fsync=off" start >/dev/null
as_pg "$pgbin/createdb" -h 127.0.0.1 -p "$pg_port" -U postgres "$db"

pgcs="Host=127.0.0.1;Port=$pg_port;Username=postgres;Database=$db"
dotnet build "$here/SqlServerStandIn.csproj" -c Release -o "$state/bin" -v q -nologo >"$state/build.log" || { cat "$state/build.log"; exit 1; }
nohup dotnet "$state/bin/SqlServerStandIn.dll" --port "$port" --pg "$pgcs" >"$state/standin.log" 2>&1 &
echo $! >"$state/standin.pid"

for _ in $(seq 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.2
done
(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { cat "$state/standin.log"; exit 1; }

if [ $# -gt 0 ]; then dotnet "$state/bin/SqlServerStandIn.dll" --pg "$pgcs" --load "$@"; fi
echo "SQL Server stand-in on 127.0.0.1:$port (PostgreSQL on $pg_port, database $db)"
