#!/usr/bin/env bash
# Runs a command beside the patrol reader stand-in (PatrolDevice), e.g.
#   bash stubs/PatrolDevice/run.sh dotnet test tests/PatrolTests.csproj
# socat makes a pseudo-terminal pair: one end is linked as /dev/ttyUSB0 for DravaRo, the stand-in answers
# on the other. All of it runs as root in a private mount namespace whose /dev holds only a few nodes, so
# DravaRo, which probes every serial port it lists, never touches /dev/ttyS0 (the machine's console).
# The command gets PATROL_DEVICE_DIR (the stand-in's state.txt, and the file "card" for the card held to
# the reader) and LD_PRELOAD of ioctlshim.c (Mono needs it to open a pty). socat and the stand-in are ended
# by their process ids; the script exits with the command's status.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
if [ "${PATROL_DEVICE_NS:-}" != 1 ]; then
  PATROL_DEVICE_NS=1 exec unshare -m --propagation private bash "$0" "$@"
fi

work=$(mktemp -d)
old=$(mktemp -d)
mount --rbind /dev "$old"
mount -t tmpfs none /dev
for n in null zero random urandom tty full; do touch /dev/$n; mount --bind "$old/$n" /dev/$n; done
mkdir /dev/pts /dev/shm
mount --bind "$old/pts" /dev/pts
mount --bind "$old/shm" /dev/shm
ln -s pts/ptmx /dev/ptmx
ln -s /proc/self/fd /dev/fd
ln -s /proc/self/fd/0 /dev/stdin; ln -s /proc/self/fd/1 /dev/stdout; ln -s /proc/self/fd/2 /dev/stderr
umount -l "$old" && rmdir "$old"

gcc -shared -fPIC -O2 -o "$work/ioctlshim.so" "$here/ioctlshim.c" -ldl
dotnet build -nologo -v q "$here/PatrolDevice.csproj" -o "$work/bin" >"$work/build.log" || { cat "$work/build.log"; exit 1; }

pids=()
trap 'for ((i=${#pids[@]}-1; i>=0; i--)); do kill "${pids[i]}" 2>/dev/null || true; done; wait 2>/dev/null || true; rm -rf "$work"' EXIT
socat pty,raw,echo=0,link=/dev/ttyUSB0 "pty,raw,echo=0,link=$work/reader" & pids+=($!)
for i in $(seq 50); do [ -e "$work/reader" ] && [ -e /dev/ttyUSB0 ] && break; sleep 0.1; done
mono "$work/bin/PatrolDevice.exe" "$work/reader" "$here/device.txt" "$work" & pids+=($!)
for i in $(seq 100); do [ -e "$work/state.txt" ] && break; sleep 0.1; done
[ -e "$work/state.txt" ] || { echo "patrol reader stand-in did not start" >&2; exit 1; }

status=0
PATROL_DEVICE_DIR=$work LD_PRELOAD=$work/ioctlshim.so "$@" || status=$?
exit $status
