#!/bin/sh
# Stand-in for the installer's registry entry: writes the InstallFolder value that
# Common.GetProductInstallPath() reads (HKLM\SOFTWARE\(Wow6432Node\)ZendaVik\HTML5Point) into Mono's
# registry. Usage: register-install-folder.sh <folder holding the converter and its SupportFiles>
folder=$(cd "$1" && pwd | sed 's/&/\&amp;/g; s/</\&lt;/g')
for key in software/zendavik/html5point software/wow6432node/zendavik/html5point; do
    mkdir -p "/etc/mono/registry/LocalMachine/$key"
    printf '<values>\n<value name="InstallFolder"\ntype="string">%s</value>\n</values>\n' "$folder" \
        > "/etc/mono/registry/LocalMachine/$key/values.xml"
done
