#!/usr/bin/env bash
# Sourced by tests/run.sh and start.sh: installs the Debian packages that are missing, builds the
# program, its tests and the SQL Server stand-in, and starts on loopback what the database check
# talks to: Debian's PostgreSQL on 127.0.0.1:54329 with the role and database installverification
# (password installverification), and the SQL Server stand-in on 127.0.0.1:14339 with the user sa
# (password Secret-1). It puts stubs/ on PATH for the ENC( stand-in and sets MONO_IOMAP.
set -eu
cd "$(dirname "${BASH_SOURCE[0]}")"

need=""
for p in mono-devel libmono-system-windows-forms4.0-cil libmono-system-management4.0-cil libmono-system-serviceprocess4.0-cil xvfb xauth postgresql; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
command -v javac >/dev/null || need="$need default-jdk-headless"
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

dotnet build -v q -nologo tests/InstallVerification.Tests.csproj
dotnet build -v q -nologo stubs/TdsServer/TdsServer.csproj

pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
pgdata=/tmp/installverification-pg
if ! "$pgbin/pg_isready" -q -h 127.0.0.1 -p 54329; then
    rm -rf "$pgdata"
    install -d -o postgres -g postgres "$pgdata"
    runuser -u postgres -- "$pgbin/initdb" -D "$pgdata" -U postgres -A trust --auth-host=scram-sha-256 >/dev/null
    runuser -u postgres -- "$pgbin/pg_ctl" -D "$pgdata" -l "$pgdata/log" -w -o "-p 54329 -k $pgdata -c listen_addresses=127.0.0.1" start >/dev/null
    runuser -u postgres -- psql -q -h "$pgdata" -p 54329 -U postgres \
        -c "CREATE ROLE installverification LOGIN PASSWORD 'installverification'" \
        -c "CREATE DATABASE installverification OWNER installverification"
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/14339) 2>/dev/null; then
    nohup mono stubs/TdsServer/bin/Debug/net48/TdsServer.exe 14339 sa Secret-1 >/tmp/installverification-tds.log 2>&1 &
    for i in $(seq 50); do
        (exec 3<>/dev/tcp/127.0.0.1/14339) 2>/dev/null && break
        sleep 0.2
    done
fi

export MONO_IOMAP=all
export PATH="$PWD/stubs:$PATH"
