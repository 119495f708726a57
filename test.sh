#!/usr/bin/env bash
# Installs what is missing, builds the site and runs all the tests, with the stand-ins started on
# a fresh database and stopped afterwards.
set -euo pipefail
cd "$(dirname "$0")"
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
if ! command -v mono >/dev/null || ! command -v python3 >/dev/null; then
	$SUDO apt-get update
	DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y mono-complete python3
fi
# Mono's thread pool otherwise holds parallel first requests back for seconds, past the site's
# waits for the engines
export MONO_THREADS_PER_CPU=50
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
python3 stubs/sqlserver.py --db "$work/keywords.db" &
python3 stubs/engines.py &
for port in 1433 8118; do
	for i in $(seq 100); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
dotnet test tests/dravaria.Tests
