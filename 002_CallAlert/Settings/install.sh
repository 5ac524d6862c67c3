#!/usr/bin/env bash
# Installs the settings for a run on this machine: Settings/values.xml becomes the registry key
# HKLM\SOFTWARE\MeldaLor\CallAlert of Mono's machine registry, then Configuration's own setters
# write the install path and the passwords (stored encrypted). The empty key
# HKLM\Software\MeldaLor\SA-Announce tells the site SA-Announce is here (stand-in: stubs/SAAnnounce).
#   install.sh <install path> <call manager admin password> <site admin password>
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
key=/etc/mono/registry/LocalMachine/software/meldalor/callalert
bin="$here/../bin/Debug/net48"
mkdir -p "$key"
cp "$here/values.xml" "$key/values.xml"
mkdir -p "$key/../sa-announce"
csharp -r:"$bin/Shared.dll" -r:"$bin/CallAlert.dll" -e "CallAlert.Configuration.path = \"$1\"; CallAlert.Configuration.cmAdminPassword = \"$2\"; CallAlert.Configuration.cmAdminNTPassword = \"$3\";" > /dev/null
