#!/usr/bin/env bash
# Starts the site on this machine, after the build, as root: http://127.0.0.1/CallAlert/ through
# nginx and mono-fastcgi-server4, with the stand-ins it talks to (SQL Server 127.0.0.5:1433, call
# manager 127.0.0.3, IP phone 127.0.0.2; Debian's SMTP and FTP servers on 127.0.0.7 and 127.0.0.8,
# mail and uploads kept in the state folder) and the settings of Settings/values.xml. Log in as admin,
# password adminpass. State (database, install path, logs) is kept in $CALLALERT_STATE
# (default /var/tmp/callalert); the database is made from Database/CallAlert.sql when missing.
#   start.sh        start          start.sh stop        stop
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
state=${CALLALERT_STATE:-/var/tmp/callalert}
if [ "${1:-}" = stop ]; then
  [ -f "$state/nginx.pid" ] && nginx -c "$state/nginx.conf" -s stop || true
  for pid in "$state"/*.pid; do [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null; rm -f "$pid"; done
  exit 0
fi
export MONO_IOMAP=all NTLM_USER_FILE="$root/stubs/SqlServer/ntlm_user_file"
site="$state/www/CallAlert"
mkdir -p "$site" "$state/install/Utils"
ln -sfn "$root"/002_CallAlert/src/CallAlert/* "$site/"
ln -sfn "$root/002_CallAlert/src/Shared" "$site/Shared"
ln -sfn "$root/005_WebSharedControls/src" "$site/WebShared"
ln -sfn "$root/002_CallAlert/bin/Debug/net48" "$site/bin"
[ -d "$state/install/Template" ] || cp -r "$root/002_CallAlert/Install/." "$state/install/"
cp "$root"/stubs/Tapi/enumtapi/bin/Debug/net48/{enumtapi.exe,linedevices.txt} "$state/install/Utils/"
"$root/002_CallAlert/Settings/install.sh" "$state/install" axlpass adminpass
script=""
[ -f "$state/sql/CallAlert 1.3.db" ] || script="$root/002_CallAlert/Database/CallAlert.sql"
run() { name=$1; shift; nohup "$@" > "$state/$name.log" 2>&1 & echo $! > "$state/$name.pid"; }
run sql mono "$root/stubs/SqlServer/bin/Debug/net48/SqlServer.exe" 127.0.0.5:1433 "$state/sql" $script
run callmanager python3 "$root/stubs/CallManager/callmanager.py" 127.0.0.3 axladmin axlpass
run phone mono "$root/stubs/IPPhone/bin/Debug/net48/IPPhone.exe" 127.0.0.2:80 phone phonepass
mkdir -p "$state"/mail/{tmp,new,cur} "$state/ftp"
run smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.7:25 -c aiosmtpd.handlers.Mailbox "$state/mail"
run ftp /usr/bin/python3 -m pyftpdlib -i 127.0.0.8 -p 21 -w -d "$state/ftp" -u supportdrop -P ftppass
run fastcgi fastcgi-mono-server4 /applications=/CallAlert:"$site" /socket=tcp:127.0.0.1:9000
sed "s|STATE|$state|g; s|SITE|$state/www|g" "$root/002_CallAlert/Host/nginx.conf" > "$state/nginx.conf"
nginx -c "$state/nginx.conf"
for i in $(seq 1 120); do
  curl -sf -o /dev/null "http://127.0.0.1/CallAlert/Login.aspx" && grep -q "databases in" "$state/sql.log" && break
  sleep 1
done
echo "http://127.0.0.1/CallAlert/ is up; stop it with $0 stop"
