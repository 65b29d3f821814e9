#!/usr/bin/env bash
# Runs the example: builds it, sets up a board for the FBIOS.dll stand-in in a work folder, serves
# the FTP site that fblib's config.ini names (127.0.0.1:2121) from Debian's python3-pyftpdlib,
# runs the example there and stops the server.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/example/example.csproj" -v quiet -nologo -clp:ErrorsOnly

work=$(mktemp -d)
trap 'kill $server 2>/dev/null; rm -rf "$work"' EXIT
cd "$work"

cat > fbios.ini <<'INI'
[FBIOS]
Model=Demo Board
PartNumber=DEMO0001
VendorType=3
FlashType=W25Q16
Image=chip.bin
DualBios=1
UtilityActive=1
UpdateMethod=0
INI
/usr/bin/python3 -c "
import struct
def bmp(size, fill): return b'BM' + struct.pack('<I', size) + bytes([fill]) * (size - 6)
open('chip.bin', 'wb').write(bytes(0x100) + bmp(0x200, 0x11) + bytes(0x40000 - 0x300))
open('new.bmp', 'wb').write(bmp(0x100, 0x22))"

mkdir -p ftp/bios
cat > ftp/bios/bios.ini <<'INI'
[DEMO0001]
NAME=Demo Board
0=F1
1=F2
INFO00=Back up the BIOS first.
INFO0TITLE=Note
ME=me.zip
BIOSVer0=F2
INI
head -c 4096 /dev/zero > ftp/bios/demo0001.0
echo ME > ftp/bios/me.zip

/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u fblib -P fblib -d ftp 2> ftp.log &
server=$!
until (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null; do sleep 0.1; done

dotnet "$top/example/bin/Debug/net10.0/example.dll"
