#!/usr/bin/env bash
# Starts the site on this machine, after the build, as root: http://127.0.0.1/CallAlert/ through
# nginx and mono-fastcgi-server4, with the stand-ins it talks to (SQL Server 127.0.0.5:1433, call
# manager 127.0.0.3, IP phone 127.0.0.2; Debian's SMTP and FTP servers on 127.0.0.7 and 127.0.0.8,
# mail and uploads kept in the state folder; SA-Announce's web service at /SA-Announce/, its groups
# and alerts in www/SA-Announce/) and the settings of Settings/values.xml. Log in as admin,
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
# The site's folder is also the install path (Path): the markup linked in, bin copied, and
# Template, Images, Utils, the licence and the logs kept there.
site="$state/www/CallAlert"
mkdir -p "$site/Images" "$site/Utils"
find "$site" -maxdepth 1 -type l -delete
ln -sfn "$root"/002_CallAlert/src/CallAlert/* "$site/"
ln -sfn "$root/002_CallAlert/src/Shared" "$site/Shared"
ln -sfn "$root/005_WebSharedControls/src" "$site/WebShared"
rm -rf "$site/bin" && cp -r "$root/002_CallAlert/bin/Debug/net48" "$site/bin"
saa="$state/www/SA-Announce"
mkdir -p "$saa"
ln -sfn "$root"/stubs/SAAnnounce/{api,App_Code} "$saa/"
[ -f "$saa/groups.xml" ] || cp "$root/stubs/SAAnnounce/groups.xml" "$saa/"
[ -d "$site/Template" ] || cp -r "$root/002_CallAlert/Install/." "$site/"
cp "$root"/stubs/Tapi/enumtapi/bin/Debug/net48/{enumtapi.exe,linedevices.txt} "$site/Utils/"
"$root/002_CallAlert/Settings/install.sh" "$site" axlpass adminpass
script=""
[ -f "$state/sql/CallAlert 1.3.db" ] || script="$root/002_CallAlert/Database/CallAlert.sql"
run() { name=$1; shift; nohup "$@" > "$state/$name.log" 2>&1 & echo $! > "$state/$name.pid"; }
run sql mono "$root/stubs/SqlServer/bin/Debug/net48/SqlServer.exe" 127.0.0.5:1433 "$state/sql" $script
run callmanager python3 "$root/stubs/CallManager/callmanager.py" 127.0.0.3 axladmin axlpass
run phone mono "$root/stubs/IPPhone/bin/Debug/net48/IPPhone.exe" 127.0.0.2:80 phone phonepass
mkdir -p "$state"/mail/{tmp,new,cur} "$state/ftp"
run smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.7:25 -c aiosmtpd.handlers.Mailbox "$state/mail"
run ftp /usr/bin/python3 -m pyftpdlib -i 127.0.0.8 -p 21 -w -d "$state/ftp" -u supportdrop -P ftppass
run fastcgi fastcgi-mono-server4 /applications=/CallAlert:"$site",/SA-Announce:"$saa" /socket=tcp:127.0.0.1:9000
sed "s|STATE|$state|g; s|SITE|$state/www|g" "$root/002_CallAlert/Host/nginx.conf" > "$state/nginx.conf"
nginx -c "$state/nginx.conf"
for i in $(seq 1 120); do
  curl -sf -o /dev/null "http://127.0.0.1/CallAlert/Login.aspx" && grep -q "databases in" "$state/sql.log" && break
  sleep 1
done
echo "http://127.0.0.1/CallAlert/ is up; stop it with $0 stop"
