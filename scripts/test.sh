#!/usr/bin/env bash
# The README command: on a clean checkout it installs what is missing (Mono, MariaDB), starts the
# local database, builds the solution and runs every test project under Mono. It ends with the line
# "N passed, N failed" and fails when a build or a test fails.
set -uo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mariadb-server >/dev/null || exit 1
fi
bash scripts/db.sh start || { echo "the local MariaDB did not start"; exit 1; }
dotnet build Zenmetra.slnx -nologo -v q -clp:ErrorsOnly || { echo "build failed"; exit 1; }
export MONO_IOMAP=all PATH="$root/stubs/Windows:$PATH"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
passed=0; failed=0; status=0; report=""
for dll in tests/*/bin/Debug/*.Tests.dll; do
  out=$(mono "$runner" "$dll" -noshadow 2>&1); rc=$?
  echo "$out" | tail -n 15
  report="$report$(echo "$out" | grep -A6 '\[FAIL\]')"
  line=$(echo "$out" | grep -E 'Total: [0-9]+' | tail -n 1)
  total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/'); errs=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  fails=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); skips=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  if [ -z "$line" ]; then failed=$((failed + 1)); status=1; continue; fi
  passed=$((passed + total - fails - skips)); failed=$((failed + fails + errs))
  [ $rc -ne 0 ] && status=1
done
[ -n "$report" ] && echo "$report"
echo "$passed passed, $failed failed"
[ $failed -eq 0 ] && exit $status || exit 1
