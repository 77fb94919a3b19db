#!/usr/bin/env bash
# 构建并运行测试：先还原、构建（私有网络命名空间中没有包源），
# 再在私有网络命名空间中、Xvfb 下用 xunit 控制台运行器运行测试（Application.StartupPath 即测试输出目录）
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
dotnet build tests/SiteUpdater.Tests
cd tests/SiteUpdater.Tests/bin/Debug/net48
unshare -n sh -c 'ip link set lo up; MONO_IOMAP=all xvfb-run -a mono xunit.console.exe SiteUpdater.Tests.dll -noappdomain'
