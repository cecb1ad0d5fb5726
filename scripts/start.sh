#!/usr/bin/env bash
# Builds the program, starts PostgreSQL with a fresh database from src/App_Data/schema.sql and
# the host (nginx + fastcgi-mono-server4) on http://127.0.0.1:${PORT:-8080}/.
# What it starts is written to .run/*.pid; scripts/stop.sh stops it again.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)
run=$root/.run
port=${PORT:-8080}
pgport=5433
fcgiport=${FCGI_PORT:-9000}
export MONO_IOMAP=all

dotnet build src/TradeManage.csproj -nologo -v q

# stop what an earlier start left running
bash scripts/stop.sh
rm -rf "$run"; mkdir -p "$run"; chmod 755 "$run"

# PostgreSQL
pgdata=$run/pg
mkdir -p "$pgdata"; chown postgres "$pgdata"
runuser -u postgres -- initdb -D "$pgdata" -A trust -E UTF8 --locale=C.UTF-8 >"$run/initdb.log"
runuser -u postgres -- pg_ctl -D "$pgdata" -o "-p $pgport -k /tmp -c listen_addresses=127.0.0.1" -l "$pgdata/postgres.log" -w start >/dev/null
psql -h 127.0.0.1 -p $pgport -U postgres -q -c "create role trade login password 'trade'" -c "create database trade owner trade"
psql -h 127.0.0.1 -p $pgport -U trade -d trade -q -v ON_ERROR_STOP=1 -f src/App_Data/schema.sql >/dev/null

# fastcgi-mono-server4 behind nginx
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$fcgiport >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
cat >"$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/nginx-body;
  fastcgi_temp_path $run/nginx-fastcgi;
  server {
    listen 127.0.0.1:$port;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgiport;
    }
  }
}
CONF
nginx -c "$run/nginx.conf"

for i in $(seq 1 120); do
  if [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Login.aspx")" = 200 ]; then
    echo "running on http://127.0.0.1:$port/"
    exit 0
  fi
  sleep 1
done
echo "the host did not answer; see $run/fastcgi.log" >&2
exit 1
