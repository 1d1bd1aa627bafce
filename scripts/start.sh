#!/bin/bash
# Starts the program on http://localhost:8080 and runs until stopped (Ctrl-C): PostgreSQL on 127.0.0.1 (the glet
# role and database, with GLET_DataLayer/schema.sql, are created when missing; GLET_FRESH_DB=1 makes the database
# anew), fastcgi-mono-server4 serving src/ (built first) on 127.0.0.1:9000, and nginx in front of it.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build -nologo -v q "$root/src/GLET_WebApi.csproj"
pg_ctlcluster 15 main start 2>/dev/null || true
until pg_isready -q -h 127.0.0.1; do sleep 1; done
sql() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(sql "select 1 from pg_roles where rolname = 'glet'")" = 1 ] || sql "create role glet login password 'glet'"
[ -z "$GLET_FRESH_DB" ] || sql "drop database if exists glet"
if [ "$(sql "select 1 from pg_database where datname = 'glet'")" != 1 ]; then
  sql "create database glet owner glet"
  PGPASSWORD=glet psql -q -h 127.0.0.1 -U glet -d glet -v ON_ERROR_STOP=1 -f "$root/GLET_DataLayer/schema.sql"
fi
cat > /tmp/glet-nginx.conf <<CONF
daemon off; pid /tmp/glet-nginx.pid; error_log stderr;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:8080; root $root/src;
    location / { include /etc/nginx/fastcgi.conf; fastcgi_param PATH_INFO ""; fastcgi_pass 127.0.0.1:9000; }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 &
nginx -p /tmp -c /tmp/glet-nginx.conf &
wait
