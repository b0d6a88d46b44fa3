#!/usr/bin/env bash
# Stops what start.sh started: the SQL Server stand-in and its PostgreSQL cluster.
run="${TORRIRA_SQL_RUN:-/tmp/torrira-sqlserver}"
pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
[ -d "$run" ] || exit 0
# not while start.sh runs: it would restart PostgreSQL under a stand-in whose pid it has not yet written
exec 9>"$run/start.lock"; flock 9
if [ -f "$run/standin.pid" ]; then
  pid="$(cat "$run/standin.pid")"
  kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
  rm -f "$run/standin.pid"
fi
as=()
[ "$(id -u)" = 0 ] && as=(runuser -u postgres --)
[ -f "$run/pgdata/PG_VERSION" ] && "${as[@]}" "$pgbin/pg_ctl" -D "$run/pgdata" -m fast stop >/dev/null 2>&1
exit 0
