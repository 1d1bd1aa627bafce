#!/bin/bash
# Builds, starts the program on a fresh database, runs the tests in tests/ against it and stops what it started.
set -e
cd "$(dirname "$0")/.."
dotnet build src/GLET_WebApi.csproj
pg_isready -q -h 127.0.0.1 || pg_started=1
GLET_FRESH_DB=1 setsid bash scripts/start.sh > /tmp/glet-start.log 2>&1 &
pid=$!
trap 'kill -- -$pid; [ -z "$pg_started" ] || pg_ctlcluster 15 main stop' EXIT
for i in $(seq 180); do curl -sf -o /dev/null http://localhost:8080/ && break; sleep 1; done
dotnet test tests
