#!/usr/bin/env bash
# Builds everything into bin/ and runs the xunit tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ZALLETIA.AnalystSuite.slnx -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
set +e
xvfb-run -a mono --debug "$runner" bin/ZALLETIA.Tests.dll -noshadow -nocolor -parallel none > bin/test-output.txt 2>&1
rc=$?
cat bin/test-output.txt
summary=$(grep -E "Total: [0-9]+" bin/test-output.txt | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped)) passed, ${failed:-?} failed"
exit $rc
