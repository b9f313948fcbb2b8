#!/usr/bin/env bash
# The local database server: MariaDB on 127.0.0.1:3318 (the code's default), with a data folder of
# its own (.db/ at the repo root) and lower_case_table_names=1 (the code writes table names in mixed
# case). root has an empty password: it is what Security.DecryptDES gives for the code's placeholder.
#   scripts/db.sh start   start it (the first start creates the database `zenmetra` from the schema)
#   scripts/db.sh stop    stop it
#   scripts/db.sh status  exit 0 when it answers
#   scripts/db.sh reset   drop and re-create `zenmetra` from the schema
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
data=${ZENMETRA_DB_DIR:-$root/.db}
sock=$data/mysqld.sock
schema=$root/011_ZenmetraDAL/sql/zenmetra.sql
client() { mariadb --protocol=socket -S "$sock" -uroot "$@"; }
load_schema() {
  client -e "DROP DATABASE IF EXISTS zenmetra; CREATE DATABASE zenmetra DEFAULT CHARACTER SET utf8;"
  client zenmetra < "$schema"
}
case "${1:-}" in
  start)
    if client -e 'select 1' >/dev/null 2>&1; then exit 0; fi
    fresh=0
    if [ ! -d "$data/mysql" ]; then
      mkdir -p "$data"
      mariadb-install-db --no-defaults --datadir="$data/files" --user=root --auth-root-authentication-method=normal \
        --lower-case-table-names=1 >"$data/install.log" 2>&1
      mv "$data/files"/* "$data/" && rmdir "$data/files"
      fresh=1
    fi
    mariadbd --no-defaults --datadir="$data" --port=3318 --bind-address=127.0.0.1 --socket="$sock" \
      --pid-file="$data/mysqld.pid" --lower-case-table-names=1 --user=root --character-set-server=utf8 \
      --max-connections=500 --log-error="$data/error.log" >/dev/null 2>&1 &
    for _ in $(seq 1 60); do client -e 'select 1' >/dev/null 2>&1 && break; sleep 0.5; done
    if [ $fresh = 1 ]; then
      client -e "CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY ''; GRANT ALL ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
                 ALTER USER 'root'@'localhost' IDENTIFIED BY ''; FLUSH PRIVILEGES;"
      [ -f "$schema" ] && load_schema
    fi
    client -e 'select 1' >/dev/null ;;
  stop)
    if [ -f "$data/mysqld.pid" ]; then kill "$(cat "$data/mysqld.pid")" 2>/dev/null || true
      for _ in $(seq 1 60); do [ -f "$data/mysqld.pid" ] || break; sleep 0.5; done; fi ;;
  status) client -e 'select 1' >/dev/null 2>&1 ;;
  reset) load_schema ;;
  *) echo "usage: $0 start|stop|status|reset" >&2; exit 2 ;;
esac
