#!/bin/sh
# Builds MailCheckIt.exe and LogViewer.exe into bin/, then runs the tests under a Shift_JIS
# locale on the X display in DISPLAY (or on one of xvfb-run's when none is set).
set -e
cd "$(dirname "$0")"
xbuild /nologo /verbosity:minimal tests/MailCheckIt.Tests.csproj
export LANG=ja_JP.SJIS LC_ALL=ja_JP.SJIS MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then run="xvfb-run -a"; else run=""; fi
tests="mono tests/bin/nunit-console.exe -nologo -noresult -labels tests/bin/MailCheckIt.Tests.dll"
# A failed run is repeated once: Mono's X11 driver has crashed now and then under Xvfb (seen
# while the mail list still changed its window from worker threads, which it no longer does).
$run $tests || {
	echo "Test run failed; running the tests once more."
	pkill -f "dovecot -F -c $PWD/tests/bin/dovecot" || true
	$run $tests
}
