#!/usr/bin/env bash
# 启动在线升级程序：构建，放入 stubs/ 中的 Security 替身及其设置文件，
# 再在私有网络命名空间中（所用地址都是回环地址）启动升级服务器替身，并在 Xvfb 下运行程序
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
dotnet build stubs/UpdateServer
out=src/bin/Debug/net48
cp stubs/Security/bin/Debug/net48/Security.exe "$out/"
[ -f "$out/Security.ini" ] || printf 'Version=1.0.0.0\nSiteId=SITE0001\n' > "$out/Security.ini"
mkdir -p "$out/log"
cd "$out"
exec unshare -n sh -c 'ip link set lo up; mono ../../../../stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe & MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono SiteUpdater.exe; kill $!'
