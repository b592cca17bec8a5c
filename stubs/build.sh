#!/bin/sh
# Builds the stand-ins of stubs/ into the program's output folder $1: the soccer server as
# server/rcssserver.exe, and the teams' programs that data/*.ini name as team/player,
# team/goalie and team/coach.
set -e
mkdir -p "$1/server" "$1/team"
for exe in server/rcssserver.exe team/player team/goalie team/coach; do
    cc -o "$1/$exe" "$(dirname "$0")/standin.c"
done
