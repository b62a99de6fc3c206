#!/usr/bin/env bash
# Instala y arranca MariaDB (paquete mariadb-server de Debian), crea la base cloud_services,
# el usuario crud/crud y carga el esquema. Se ejecuta como root; puede correrse varias veces.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent 2>/dev/null; then
    service mariadb start
fi

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS cloud_services;
CREATE USER IF NOT EXISTS 'crud'@'localhost' IDENTIFIED BY 'crud';
GRANT ALL PRIVILEGES ON cloud_services.* TO 'crud'@'localhost';
FLUSH PRIVILEGES;
SQL
mariadb cloud_services < src/servicesDAO/ServicesDAO/Data/schema.sql
echo "MariaDB listo: base cloud_services, usuario crud"
