#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it, and creates the stand-in
# server's databases (obtario, and obtario_test for the tests) and their user.
set -euo pipefail
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  service mariadb start >/dev/null
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS obtario CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS obtario_test CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'obtario'@'localhost' IDENTIFIED BY 'obtario';
GRANT ALL PRIVILEGES ON obtario.* TO 'obtario'@'localhost';
GRANT ALL PRIVILEGES ON obtario_test.* TO 'obtario'@'localhost';
SQL
