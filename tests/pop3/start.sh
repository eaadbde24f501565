#!/bin/bash
# Installs Debian's dovecot-pop3d when it is missing and (re)starts a dovecot of its own on
# 127.0.0.1 on a free port: one user (passwd-file), a maildir that anyone may write into,
# plaintext login without SSL. Writes PORT, USER, PASSWORD and MAILDIR to $DIR/env, which
# Pop3MailTests reads. Run as root; running it again restarts it on a new port.
set -e
DIR=/tmp/gms-pop3
HERE=$(cd "$(dirname "$0")" && pwd)
if ! command -v dovecot >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq dovecot-pop3d >/dev/null
fi
[ -f "$DIR/dovecot.conf" ] && dovecot -c "$DIR/dovecot.conf" stop 2>/dev/null && sleep 1 || true
rm -rf "$DIR"
mkdir -p "$DIR/run" "$DIR/state" "$DIR/Maildir/new" "$DIR/Maildir/cur" "$DIR/Maildir/tmp"
MUID=$(id -u nobody)
MGID=$(id -g nobody)
PORT=$((20000 + RANDOM % 40000))
while (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do PORT=$((20000 + RANDOM % 40000)); done
echo "gms:{PLAIN}gms-secret:$MUID:$MGID::$DIR::" > "$DIR/users"
chmod 644 "$DIR/users"
chown -R "$MUID:$MGID" "$DIR/Maildir"
chmod -R 777 "$DIR/Maildir"
sed -e "s|@PORT@|$PORT|g" -e "s|@DIR@|$DIR|g" "$HERE/dovecot.conf" > "$DIR/dovecot.conf"
dovecot -c "$DIR/dovecot.conf"
for i in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
printf 'PORT=%s\nUSER=gms\nPASSWORD=gms-secret\nMAILDIR=%s/Maildir\n' "$PORT" "$DIR" > "$DIR/env"
cat "$DIR/env"
