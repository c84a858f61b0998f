#!/usr/bin/env bash
# Starts the update server manager on this machine (build first: dotnet build IxbeNoDE.slnx):
#  1. database ixbeno_update on MariaDB (127.0.0.1, ixbeno/ixbeno) with IxbeNo.DE.Update.DAL's schema;
#  2. the registry entry the tool reads the cloud version from (the key FrmPatchInfoManage names, value "Path"),
#     in Mono's file registry, pointing at a folder whose WebSite/bin holds this build's
#     IxbeNo.DE.Core.dll (part 046; CLOUD_CORE=... names another file);
#  3. the patch platform stand-in (stubs/PatchPlatform) on 127.0.0.1:8091, the App.config's "host";
#  4. the tool itself under Xvfb: xvfb-run -a mono IxbeNo.DE.Update.ServerManage.exe
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$root/112_IxbeNoDEUpdateServerManage/bin/Debug
export MONO_IOMAP=all

mysql -h127.0.0.1 -uixbeno -pixbeno -e "CREATE DATABASE IF NOT EXISTS ixbeno_update CHARACTER SET utf8mb4"
mysql -h127.0.0.1 -uixbeno -pixbeno ixbeno_update < "$root/IxbeNo.DE.Update.DAL/UpdateSchema.sql"

core=${CLOUD_CORE:-$root/046_IxbeNoDECore/bin/Debug/IxbeNo.DE.Core.dll}
cloud=$bin/cloud
mkdir -p "$cloud/WebSite/bin"
rm -f "$cloud/WebSite/bin/IxbeNo.DE.Core.dll"
if [ -f "$core" ]; then ln -sf "$core" "$cloud/WebSite/bin/IxbeNo.DE.Core.dll"; else echo "no $core: the patch page will say no cloud was found"; fi
export MONO_REGISTRY_PATH=$bin/registry
mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/software/kingdee/k3cloud"
printf '<values>\n<value name="Path"\ntype="string">%s</value>\n</values>\n' "$cloud" > "$MONO_REGISTRY_PATH/LocalMachine/software/kingdee/k3cloud/values.xml"

mono "$root/stubs/PatchPlatform/bin/Debug/PatchPlatform.exe" http://127.0.0.1:8091/ "$root/stubs/PatchPlatform/platform.json" &
platform=$!
trap 'kill $platform' EXIT
cd "$bin"
if [ -n "${DISPLAY:-}" ]; then mono IxbeNo.DE.Update.ServerManage.exe "$@"; else xvfb-run -a mono IxbeNo.DE.Update.ServerManage.exe "$@"; fi
