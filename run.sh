#!/usr/bin/env bash
# ./run.sh start: MariaDB with the database and schema, the build, and the site behind nginx on 127.0.0.1:8080
# ./run.sh test:  the same, then the tests; stops what it started and fails when a test fails
set -e
cd "$(dirname "$0")"
site=http://127.0.0.1:8080/Pages/CompanyItem.aspx

stop() {
    [ -f run/nginx.pid ] && nginx -p "$PWD/" -c conf/nginx.conf -s quit 2>/dev/null || true
    [ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
    rm -f run/*.pid
}

mkdir -p run /var/lib/quasalia/files
service mariadb start > run/mariadb.log
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS quasalia CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'quasalia'@'localhost' IDENTIFIED BY 'quasalia';
GRANT ALL ON quasalia.* TO 'quasalia'@'localhost';
SQL
mysql quasalia < src/WADAL/Company.sql
dotnet build src/QuasaLia.slnx -nologo -v q
stop
MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$PWD/src/www/backend" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$PWD/" -c conf/nginx.conf
for i in $(seq 60); do curl -sf -o /dev/null "$site" && break; sleep 2; done
echo "$site"

if [ "$1" = test ]; then
    trap 'stop; service mariadb stop > /dev/null' EXIT
    dotnet test tests
fi
