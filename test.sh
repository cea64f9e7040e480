#!/usr/bin/env bash
# Builds the app and the tests, starts the app with run.sh on its own ports, runs the tests against it and stops it.
set -e
cd "$(dirname "$0")"
export PORT=${TEST_PORT:-8090} FASTCGI_PORT=${TEST_FASTCGI_PORT:-9090}
export APP_URL=http://127.0.0.1:$PORT/
dotnet build tests -nologo -v q
./run.sh > test-server.log 2>&1 &
server=$!
trap 'status=$?; kill $server; wait $server || true; exit $status' EXIT
for i in $(seq 120); do
  curl -sf -o /dev/null "${APP_URL}Club/GetGridMetaData" && break
  kill -0 $server || { cat test-server.log; exit 1; }
  sleep 1
done
dotnet test tests --no-build -nologo
