#!/usr/bin/env bash
# Builds everything, starts PostgreSQL and the host (scripts/start.sh), runs the tests over HTTP,
# then stops what it started. Exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")/.."
run=$(pwd)/.run

trap 'bash scripts/stop.sh' EXIT

bash scripts/start.sh || { tail -50 "$run/fastcgi.log" 2>/dev/null; exit 1; }
dotnet build tests/TradeManage.Tests.csproj -nologo -v q || exit 1
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
mono "$runner" tests/bin/Debug/net48/TradeManage.Tests.dll | tee "$run/tests.log"
rc=${PIPESTATUS[0]}
# the plain closing line: N passed, N failed
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$run/tests.log" |
  awk '{ t+=$1; e+=$2; f+=$3; s+=$4 } END { printf "%d passed, %d failed, %d skipped\n", t-e-f-s, e+f, s }'
exit $rc
