#!/bin/bash
# Starts the PostgreSQL server that stands in for the Access database (see stubs/OleDb) on
# 127.0.0.1, creates the role and database galrenix when missing, and loads the schema
# (Galrenix/Galrenix.sql) and the Access functions (stubs/OleDb/access.sql).
# Settings: GALRENIX_PGDATA (data folder), GALRENIX_PGPORT (default 5433).
set -euo pipefail
cd "$(dirname "$0")/.."

DADOS="${GALRENIX_PGDATA:-/tmp/galrenix-pg}"
PORTA="${GALRENIX_PGPORT:-5433}"
BIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"

como_postgres() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

if [ ! -f "$DADOS/PG_VERSION" ]; then
    mkdir -p "$DADOS"
    [ "$(id -u)" = 0 ] && chown postgres "$DADOS"
    como_postgres "$BIN/initdb" -D "$DADOS" -U postgres --auth=trust -E UTF8 >/dev/null
fi

if ! como_postgres "$BIN/pg_ctl" -D "$DADOS" status >/dev/null 2>&1; then
    como_postgres "$BIN/pg_ctl" -D "$DADOS" -w -l "$DADOS/servidor.log" \
        -o "-c listen_addresses=127.0.0.1 -p $PORTA -k $DADOS" start >/dev/null
fi

export PGOPTIONS="-c client_min_messages=warning"
PSQL="psql -q -h 127.0.0.1 -p $PORTA -v ON_ERROR_STOP=1"
if [ -z "$($PSQL -U postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'galrenix'")" ]; then
    $PSQL -U postgres -c "CREATE ROLE galrenix LOGIN PASSWORD 'galrenix'"
fi
if [ -z "$($PSQL -U postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'galrenix'")" ]; then
    $PSQL -U postgres -c "CREATE DATABASE galrenix OWNER galrenix"
fi
$PSQL -U galrenix -d galrenix -f Galrenix/Galrenix.sql -f stubs/OleDb/access.sql
echo "PostgreSQL em 127.0.0.1:$PORTA, banco galrenix: Host=127.0.0.1;Port=$PORTA;Username=galrenix;Password=galrenix;Database=galrenix"
