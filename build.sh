#!/usr/bin/env bash
# Builds PriroNia (src), its stand-ins (stubs) and the tests with the .NET SDK; then, as asked:
#   ./build.sh        build only
#   ./build.sh test   build, then run the xunit tests under Mono inside Xvfb
#   ./build.sh run    build, then start the program under Mono inside Xvfb
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
dotnet build tests/PriroNia.Tests.csproj -nologo -v quiet
out=$root/src/bin/Debug/net48
testout=$root/tests/bin/Debug/net48
for dir in "$out" "$testout"; do
    gcc -shared -fPIC -o "$dir/libkernel32.so" stubs/native/kernel32.c
done
export PATH=$root/stubs/shell:$PATH
case "${1:-}" in
    test)
        packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
        status=0
        # The tests get a home and a machine registry of their own (Mono keeps HKCU under $HOME
        # and HKLM under $MONO_REGISTRY_PATH).
        export HOME=$(mktemp -d) && export MONO_REGISTRY_PATH=$HOME/machine-registry
        (cd "$testout" && xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
            PriroNia.Tests.dll -noshadow -parallel none -xml "$testout/results.xml") || status=$?
        python3 - "$testout/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print("xunit: %s passed, %s failed, %s skipped" % (a.get('passed'), a.get('failed'), a.get('skipped')))
PY
        exit $status
        ;;
    run)
        # A window manager is what lets the maximized window fill the screen.
        cd "$out" && exec xvfb-run -a sh -c 'matchbox-window-manager -use_titlebar no >/dev/null 2>&1 & exec mono PriroNia.exe'
        ;;
esac
