#!/bin/sh
# Builds om and starts it. Without a display it runs under Xvfb, with Debian's trayer as the
# system tray at the bottom right of the screen, so its tray icon can be clicked (the display
# takes any local client, xdotool among them).
set -e
cd "$(dirname "$0")"
dotnet build src/om.csproj -v q -nologo
cd src/bin/Debug/net48
if [ -n "$DISPLAY" ]; then
    exec mono om.exe
fi
exec xvfb-run -a -s "-screen 0 1024x768x24 -ac" sh -c 'echo "om runs on display $DISPLAY"; trayer --edge bottom --align right --widthtype pixel --width 100 --heighttype pixel --height 24 & exec mono om.exe'
