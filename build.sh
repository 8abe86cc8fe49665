#!/usr/bin/env bash
# Builds every part (TORRARIO.sln) and the native stand-ins in stubs/native into out/native.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p out/native
gcc -shared -fPIC -O2 -Wall -o out/native/libserialshim.so stubs/native/serialshim.c -ldl
gcc -shared -fPIC -O2 -Wall -o out/native/libEGalaxHidApi.so stubs/native/egalaxhidapi.c
dotnet build TORRARIO.sln -nologo -v:q
