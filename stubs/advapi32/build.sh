#!/usr/bin/env bash
# Builds the advapi32 stand-in (advapi32.c) into DIR/libtorrira_advapi32.so, beside the
# braneZa.Sdk.dll.config that maps advapi32.dll and kernel32.dll's LocalFree onto it.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/libtorrira_advapi32.so" "$here/advapi32.c"
cp "$here/braneZa.Sdk.dll.config" "$out/"
