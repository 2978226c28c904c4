#!/usr/bin/env bash
# Installs Debian's mariadb-server when missing, starts it on 127.0.0.1:3306 (no systemd needed) and
# creates the test user 'dalletra' (password 'dalletra') with all rights on databases named dalletra*.
# The DataAccess tests read DALLETRA_TEST_MARIADB, defaulting to that user on 127.0.0.1.
set -euo pipefail

if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  if [ ! -d /var/lib/mysql/mysql ]; then
    mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  fi
  setsid nohup mysqld_safe --bind-address=127.0.0.1 --port=3306 >/tmp/mariadb.log 2>&1 < /dev/null &
  for _ in $(seq 1 60); do
    mariadb-admin ping --silent >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb-admin ping --silent
fi

mariadb -uroot <<'SQL'
CREATE USER IF NOT EXISTS 'dalletra'@'127.0.0.1' IDENTIFIED BY 'dalletra';
CREATE USER IF NOT EXISTS 'dalletra'@'localhost' IDENTIFIED BY 'dalletra';
GRANT ALL PRIVILEGES ON `dalletra%`.* TO 'dalletra'@'127.0.0.1';
GRANT ALL PRIVILEGES ON `dalletra%`.* TO 'dalletra'@'localhost';
FLUSH PRIVILEGES;
SQL
