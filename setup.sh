#!/usr/bin/env bash
# Installs what EPDB needs on Debian, starts MariaDB and creates the database EPDB from the
# shipped schema with a first user, admin (password admin), who has every right.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v mysqld >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v socat >/dev/null || ! command -v gcc >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel mariadb-server xvfb socat xdotool gcc libc6-dev >/dev/null
fi
# The stand-ins preloaded into Mono: the SM902's serial port is a pseudo-terminal
# (stubs/SM902/serialpty.c), the Windows drives are folders (stubs/iomap/iomap.c).
gcc -shared -fPIC -o stubs/SM902/serialpty.so stubs/SM902/serialpty.c -ldl
gcc -shared -fPIC -o stubs/iomap/iomap.so stubs/iomap/iomap.c -ldl
if ! mariadb -e "SELECT 1" >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 1 30); do mariadb -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
fi
if ! mariadb -e "USE EPDB" >/dev/null 2>&1; then
    mariadb -e "CREATE DATABASE EPDB CHARACTER SET utf8mb4"
    mariadb EPDB < EPDB_GalbelorPartDataBase/src/Schema.sql
    mariadb -e "CREATE USER IF NOT EXISTS 'admin'@'%' IDENTIFIED BY 'admin';
                GRANT ALL PRIVILEGES ON *.* TO 'admin'@'%' WITH GRANT OPTION;
                INSERT INTO EPDB.UserRights VALUES ('admin','admin',1,1,1,1,1,1);"
fi
