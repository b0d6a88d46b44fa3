#!/usr/bin/env bash
# Stops what start.sh started: the SQL Server stand-in and its PostgreSQL cluster.
run="${TORRIRA_SQL_RUN:-/tmp/torrira-sqlserver}"
pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
if [ -f "$run/standin.pid" ]; then kill "$(cat "$run/standin.pid")" 2>/dev/null; rm -f "$run/standin.pid"; fi
as=()
[ "$(id -u)" = 0 ] && as=(runuser -u postgres --)
[ -f "$run/pgdata/PG_VERSION" ] && "${as[@]}" "$pgbin/pg_ctl" -D "$run/pgdata" -m fast stop >/dev/null 2>&1
exit 0
