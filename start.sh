#!/bin/bash
# Builds the Web Part into example/bin, then serves example/Default.aspx on http://127.0.0.1:8080/
# with mono-fastcgi-server4 (FastCGI on 127.0.0.1:9000) behind nginx. Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v fastcgi-mono-server4 >/dev/null || missing="$missing mono-fastcgi-server4"
command -v nginx >/dev/null || missing="$missing nginx-light"
if [ -n "$missing" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
dotnet build src -o example/bin
trap 'exit' INT TERM
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/example" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/example/" -c nginx.conf -e stderr &
echo "Serving http://127.0.0.1:8080/"
wait -n
