#!/usr/bin/env bash
# Installs what is missing, builds the site and runs all the tests against the site and the
# stand-ins, started by start.sh on a fresh database and stopped afterwards.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v chromium >/dev/null; then	# the browser of the scripts' test
	SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
	$SUDO apt-get update
	DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y chromium
fi
work=$(mktemp -d)
KEYWORDS_DB="$work/keywords.db" ./start.sh > "$work/site.log" 2>&1 &
site=$!
trap 'kill $site 2>/dev/null; wait $site; rm -rf "$work"' EXIT
until grep -q "^dravaria: http" "$work/site.log"; do
	kill -0 $site 2>/dev/null || { cat "$work/site.log"; exit 1; }
	sleep 1
done
# as start.sh does for the site: the tests fetch the engines in parallel too
export MONO_THREADS_PER_CPU=50
dotnet test tests/dravaria.Tests
