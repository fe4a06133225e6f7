#!/usr/bin/env bash
# ./run.sh test  - installs what is missing, builds, loads the sample rows, starts the site and runs the tests
# ./run.sh start - the same without the tests: serves the site on http://127.0.0.1:8080 in the foreground
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD

dpkg -s mono-fastcgi-server4 mono-mcs nginx mariadb-server >/dev/null 2>&1 || {
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-fastcgi-server4 mono-mcs nginx mariadb-server
}
dotnet build POSMySQL -nologo -v q

if ! mysqladmin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  mysqld_safe >/dev/null 2>&1 &
  for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS pos CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'pos'@'127.0.0.1' IDENTIFIED BY 'pos'; GRANT ALL ON pos.* TO 'pos'@'127.0.0.1';"
mysql pos < db/schema.sql

cat > /tmp/rewardedit-nginx.conf <<EOF
daemon off; pid /tmp/rewardedit-nginx.pid; error_log stderr;
events {}
http { access_log off; server { listen 127.0.0.1:8080; root $ROOT;
  location / { fastcgi_pass 127.0.0.1:9000; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO "";
    fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
EOF
fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:9000 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
echo "Sign in: http://127.0.0.1:8080/stubs/SignIn.aspx?StaffID=1&LangID=1 (LangID 2 for Thai)"
echo "Then open: http://127.0.0.1:8080/src/RewardEditPromo.aspx?KeyID=1"
if [ "${1:-}" = start ]; then nginx -c /tmp/rewardedit-nginx.conf; exit; fi
nginx -c /tmp/rewardedit-nginx.conf &
for _ in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/stubs/SignIn.aspx && break; sleep 2; done
dotnet test tests -nologo
