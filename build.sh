#!/usr/bin/env bash
# Builds every part (TORRARIO.sln) and the native stand-ins in stubs/native.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p out/native
gcc -shared -fPIC -O2 -o out/native/libserialshim.so stubs/native/serialshim.c -ldl
dotnet build TORRARIO.sln -nologo -v:q
