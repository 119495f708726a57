#!/usr/bin/env bash
# Installs what is missing, builds the site, starts the stand-ins, fastcgi-mono-server4 and nginx,
# and serves the site on http://127.0.0.1:8080/ until Ctrl-C, which stops all it started.
# KEYWORDS_DB names the SQL Server stand-in's database (stubs/keywords.db unless set).
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null \
	|| ! command -v nginx >/dev/null || ! command -v python3 >/dev/null; then
	$SUDO apt-get update
	DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y mono-complete mono-fastcgi-server4 nginx-light python3
fi
dotnet build src/dravaria.csproj

# Mono's thread pool otherwise holds the site's parallel engine requests back for seconds, past its
# waits for the engines
export MONO_THREADS_PER_CPU=50
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$work"' EXIT
trap 'exit 0' INT TERM
python3 stubs/sqlserver.py --db "${KEYWORDS_DB:-stubs/keywords.db}" &
python3 stubs/engines.py &
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 &
sed "s|@ROOT@|$root/src|" host/nginx.conf > "$work/nginx.conf"
nginx -p "$work" -c "$work/nginx.conf" -g 'daemon off;' &
for port in 1433 8118; do
	for i in $(seq 150); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
# the first request compiles the pages
for i in $(seq 120); do
	status=$( (exec 3<>/dev/tcp/127.0.0.1/8080 && printf 'GET / HTTP/1.0\r\n\r\n' >&3 && head -1 <&3) 2>/dev/null || true)
	case "$status" in *" 200 "*) break ;; esac
	sleep 1
done
case "$status" in *" 200 "*) echo "dravaria: http://127.0.0.1:8080/" ;; *) echo "the site did not start" >&2; exit 1 ;; esac
wait
