#!/usr/bin/env bash
# Stops what scripts/start.sh started (the host and PostgreSQL), as written to .run/.
cd "$(dirname "$0")/.."
run=$(pwd)/.run
for f in "$run"/*.pid; do [ -e "$f" ] && kill "$(cat "$f")" 2>/dev/null; done
[ -d "$run/pg" ] && runuser -u postgres -- pg_ctl -D "$run/pg" stop -m fast >/dev/null 2>&1
exit 0
