#!/usr/bin/env bash
# ./run.sh: builds the site and serves it on http://127.0.0.1:8080/ until stopped.
# ./run.sh test: the same in the background on new databases, runs the tests, then stops.
set -e
cd "$(dirname "$0")"
data=src/App_Data
if [ "$1" = test ]; then rm -f $data/*.sqlite; fi
mkdir -p run
dotnet build src -nologo -v q
mcs -out:run/SqlServer.exe -r:System.Data -r:Mono.Data.Sqlite stubs/SqlServer.cs
[ -f $data/Table_1.sqlite ] || sqlite3 $data/Table_1.sqlite < $data/Table_1.sql
[ -f $data/aspnetdb.sqlite ] || sqlite3 $data/aspnetdb.sqlite < $data/aspnetdb.sql

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
mono run/SqlServer.exe 14330 $data/Table_1.sqlite & pids+=($!)
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 & pids+=($!)
nginx -p "$PWD/" -c nginx.conf -e run/nginx-error.log & pids+=($!)

if [ "$1" = test ]; then
    for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/ && break; sleep 1; done
    dotnet test tests -nologo
else
    echo "Serving http://127.0.0.1:8080/ (Ctrl+C stops)"
    wait
fi
