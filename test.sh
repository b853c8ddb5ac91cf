#!/usr/bin/env bash
# Builds ObtaRio.sln and runs the tests against the stand-in server (MariaDB installed and
# started by stubs/TradeServer/setup-db.sh when missing).
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/TradeServer/setup-db.sh
dotnet build ObtaRio.sln
dotnet test tests/Torvavan.Tests/Torvavan.Tests.csproj --no-build
