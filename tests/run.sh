#!/usr/bin/env bash
# Builds all parts, then runs every test in a network namespace that has only loopback (so the
# client's own address is 127.0.0.1, the one the server sees), under the stand-ins for a display
# (Xvfb with the openbox window manager) and a sound device (OpenAL Soft's null output).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build HuntersAndPrey.slnx
exec unshare -n bash -c '
  ip link set lo up
  display=:$((90 + RANDOM % 9))
  Xvfb $display -screen 0 1280x1024x24 -nolisten tcp & xvfb=$!
  sleep 2
  DISPLAY=$display openbox & wm=$!
  sleep 1
  status=0
  DISPLAY=$display ALSOFT_DRIVERS=null,alsa dotnet test HuntersAndPrey.slnx --no-build "$@" || status=$?
  kill $wm $xvfb
  exit $status' run "$@"
