#!/bin/sh
# Builds the stand-in libcavalier_contours_ffi.so into lib/ here (run before `dotnet build`); ELVOVEX.Libs.csproj copies it
# next to ELVOVEX.Libs.dll in every output folder, where the dllmap of ELVOVEX.Libs.dll.config points DLLCall\cavalier_contours_ffi.dll.
set -e
cd "$(dirname "$0")"
mkdir -p lib
cc -O2 -Wall -shared -fPIC -o lib/libcavalier_contours_ffi.so cavc.c -lm
