#!/usr/bin/env bash
# Installs what is missing, builds the site and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")"
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
if ! command -v mono >/dev/null; then
	$SUDO apt-get update
	DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y mono-complete
fi
dotnet test tests/dravaria.Tests
