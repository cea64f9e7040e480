#!/usr/bin/env bash
# Builds the app, installs its npm packages and serves it with nginx in front of fastcgi-mono-server4
# on http://127.0.0.1:$PORT/ (8080 unless set), in the foreground; Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
APP=$PWD/src/BulletOnRails4NET
dotnet build src/BulletOnRails4NET -nologo -v q
(cd "$APP" && npm install --no-audit --no-fund --silent)
conf=$(mktemp -d)
cat > "$conf/nginx.conf" <<CONF
daemon off;
pid $conf/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path $conf/body;
  fastcgi_temp_path $conf/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $APP;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$conf"' EXIT
trap 'exit 130' INT TERM
fastcgi-mono-server4 --socket=tcp:127.0.0.1:$FASTCGI_PORT --applications=/:$APP &
nginx -c "$conf/nginx.conf" &
echo "Serving http://127.0.0.1:$PORT/Club"
wait -n
