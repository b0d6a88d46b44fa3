#!/usr/bin/env bash
# Starts the SQL Server stand-in (see Program.cs): a private PostgreSQL cluster on loopback and,
# in front of it, the stand-in on TCP $TORRIRA_SQL_PORT (1433) with the SQL Browser answer on
# UDP 1434. Needs Debian's postgresql (and gss-ntlmssp for integrated security under Mono) and
# the dotnet SDK. Writes its state, logs and pid files under $TORRIRA_SQL_RUN; stop.sh stops both.
# A second instance (other TORRIRA_SQL_RUN and ports) wants TORRIRA_SQL_BROWSER=0, or it may take UDP 1434.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
run="${TORRIRA_SQL_RUN:-/tmp/torrira-sqlserver}"
pgport="${TORRIRA_PGPORT:-55432}"
port="${TORRIRA_SQL_PORT:-1433}"
pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
[ -x "$pgbin/initdb" ] || { echo "PostgreSQL not found: apt-get install postgresql" >&2; exit 1; }
mkdir -p "$run"
# one start at a time per run directory (test fixtures may call this together); the servers
# started below do not inherit the lock, so it ends with this script
exec 9>"$run/start.lock"; flock 9
as=()
if [ "$(id -u)" = 0 ]; then as=(runuser -u postgres --); chown postgres "$run"; fi

if [ ! -f "$run/pgdata/PG_VERSION" ]; then
  "${as[@]}" "$pgbin/initdb" -D "$run/pgdata" -U postgres -E UTF8 --locale=C.UTF-8 >/dev/null 2>&1
  # the stand-in's own role connects freely; SQL logins are roles whose passwords PostgreSQL checks
  printf '%s\n' 'host all postgres 127.0.0.1/32 trust' 'host all postgres ::1/128 trust' \
    'host all all 127.0.0.1/32 scram-sha-256' 'host all all ::1/128 scram-sha-256' | "${as[@]}" tee "$run/pgdata/pg_hba.conf" >/dev/null
fi
if ! "${as[@]}" "$pgbin/pg_ctl" -D "$run/pgdata" status >/dev/null 2>&1; then
  "${as[@]}" "$pgbin/pg_ctl" -D "$run/pgdata" -w -l "$run/pgdata/postgres.log" \
    -o "-c listen_addresses=127.0.0.1 -p $pgport -k $run/pgdata" start >/dev/null 9>&-
fi

# the Windows user's credentials that integrated security sends (the stand-in accepts any)
[ -f "$run/ntlm_user" ] || echo "$(hostname | tr a-z A-Z):$(id -un):standin" > "$run/ntlm_user"

if [ -f "$run/standin.pid" ] && kill -0 "$(cat "$run/standin.pid")" 2>/dev/null; then exit 0; fi
# a stand-in that no pid file names (stop.sh can't stop it) would answer in place of this one
if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  echo "TCP port $port is taken by a process that $run/standin.pid does not name; stop it first:" >&2
  ss -tlpn "sport = :$port" >&2
  exit 1
fi
dotnet build "$here/SqlServerStandIn.csproj" -c Release --artifacts-path "$run/build" -o "$run/bin" -v q -nologo >"$run/build.log" 2>&1 || { cat "$run/build.log" >&2; exit 1; }
TORRIRA_SQL_PORT="$port" TORRIRA_SQL_PG="Host=127.0.0.1;Port=$pgport;Username=postgres" TORRIRA_SQL_LOG="$run/standin.log" \
  nohup dotnet "$run/bin/SqlServerStandIn.dll" >>"$run/standin.out" 2>&1 < /dev/null 9>&- &
echo $! > "$run/standin.pid"
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    echo "SQL Server stand-in on 127.0.0.1,$port (instance SQLEXPRESS), PostgreSQL on 127.0.0.1:$pgport"
    exit 0
  fi
  kill -0 "$(cat "$run/standin.pid")" 2>/dev/null || break
  sleep 1
done
echo "SQL Server stand-in did not start; see $run/standin.out and $run/standin.log" >&2
cat "$run/standin.out" >&2
exit 1
