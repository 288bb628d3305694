#!/usr/bin/env bash
# ./run.sh site          builds everything, starts PostgreSQL and the site on 127.0.0.1:$PORT
# ./run.sh client [URL]  starts the client from the site's XAP, as the browser's plug-in would
# ./run.sh test          builds, starts PostgreSQL and the site, runs the tests
set -euo pipefail
cd "$(dirname "$0")"
export PORT=${PORT:-8080} MONO_IOMAP=all PGOPTIONS=--client-min-messages=warning
site=$PWD/Silverlight_RIA_Entity.Web
run=/tmp/scheduler-site

wait_for() {
    for _ in $(seq 120); do "$@" && return; sleep 1; done
    "$@"
}

database() {
    pg_ctlcluster $(pg_lsclusters -h | awk 'NR==1 {print $1, $2}') start > /dev/null 2>&1 || true
    wait_for pg_isready -q -h 127.0.0.1
    su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname = 'scheduler'\"" | grep -q 1 ||
        su postgres -c "psql -qc \"CREATE ROLE scheduler LOGIN PASSWORD 'scheduler'\""
    su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname = 'schedule'\"" | grep -q 1 ||
        su postgres -c "createdb -O scheduler schedule"
    PGPASSWORD=scheduler psql -q -h 127.0.0.1 -U scheduler -d schedule -f "$site/SqlAppointments.sql"
}

start_site() {
    [ -f $run/nginx.pid ] && kill "$(cat $run/nginx.pid)" 2>/dev/null || true
    pkill -f fastcgi-mono-server4 || true
    mkdir -p $run
    cat > $run/nginx.conf <<CONF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PORT;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_split_path_info ^(.+?\.(?:aspx|axd))(/.*)\$;
            fastcgi_param PATH_INFO \$fastcgi_path_info;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 > $run/mono.log 2>&1 &
    nginx -c $run/nginx.conf
    wait_for curl -sf -o /dev/null "http://127.0.0.1:$PORT/Default.aspx" || { cat $run/*.log; exit 1; }
    echo "site: http://127.0.0.1:$PORT/Default.aspx"
}

up() {
    dotnet build -nologo -v q tests
    database
    start_site
}

case "${1:-}" in
    site) up ;;
    client) exec mono stubs/Silverlight/bin/Silverlight.exe "${2:-http://127.0.0.1:$PORT/ClientBin/Silverlight_RIA_Entity.xap}" ;;
    test)
        # Client and site in a zone away from UTC, so that a time written back in the wrong zone shows.
        export TZ=${TZ:-Europe/Berlin}
        up
        dotnet test --no-build tests ;;
    *) sed -n '2,4p' "$0"; exit 2 ;;
esac
