#!/usr/bin/env bash
# Builds everything (OBVATO.sln) and runs the xunit tests under Mono; the last line reads "N passed, N failed".
# The database tests need PostgreSQL: OBVATO_DB_HOST, OBVATO_DB_PORT, OBVATO_DB_USER, OBVATO_DB_PASSWORD
# (.ci/run starts one on 127.0.0.1 and sets them).
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build OBVATO.sln -c Release -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed (build)"; exit 1; }
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472)/xunit.console.exe
out=$(mktemp)
mono "$runner" tests/OBVATO.Tests/bin/Release/net48/OBVATO.Tests.dll -noappdomain -parallel none 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
line=$(grep -E 'Total: [0-9]+' "$out" | tail -1)
num() { local v; v=$(grep -oE "$1: [0-9]+" <<<"$line" | grep -oE '[0-9]+'); echo "${v:-0}"; }
total=$(num Total); errors=$(num Errors); failed=$(num Failed); skipped=$(num Skipped)
passed=$((total - failed - errors - skipped))
if [ "$total" -eq 0 ]; then errors=$((errors + 1)); fi   # no test ran: the run failed
echo "$passed passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ $((failed + errors)) -eq 0 ]
