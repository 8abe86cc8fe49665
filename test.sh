#!/usr/bin/env bash
# Builds every part and the stand-ins, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
bash build.sh
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net472*' | head -1)
# The serial shim lets Mono's SerialPort use the controller stand-in's pty.
export LD_PRELOAD="$PWD/out/native/libserialshim.so"
export LD_LIBRARY_PATH="$PWD/out/native${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# Mono 6.8's default (hybrid) thread suspend aborts now and then while it marshals the by-value struct
# of the eGalax API's OpenHIDDevice ("Cannot transition thread ... STATE_BLOCKING with STATE_POLL").
export MONO_THREADS_SUSPEND=preemptive
export MONO_EVENTLOG_TYPE="local:${TMPDIR:-/tmp}/torrario-eventlog"
mono "$runner" tests/bin/Debug/Tests.dll -parallel none -noshadow "$@"
