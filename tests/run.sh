#!/bin/bash
# Runs the built Uninstaller.exe as a user would: copied into a scratch install folder, started
# with mono under Xvfb, its dialogs answered by clicking their buttons with xdotool.
here=$(cd "$(dirname "$0")/.." && pwd)
export DISPLAY=:57 PATH="$here/stubs:$PATH"
Xvfb $DISPLAY -screen 0 1024x768x24 >/dev/null 2>&1 & xvfb=$!
sleep 2
key=/etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/uninstall/lanmetra_bibliotecadigitala
lnk='Evidența Cărților din Bibliotecă.lnk'
passed=0 failed=0

# Lays out what an installed application leaves (under Mono the all-users Desktop and Start-menu
# folders are the working directory), then starts the uninstaller from its folder.
install() {
    root=$(mktemp -d)
    inst="$root/LANMETRA/Biblioteca Digitala"
    mkdir -p "$root/home/Desktop" "$inst/LANMETRA/Accesorii" "$key"
    cp "$here/bin/Debug/net48/Uninstaller.exe" "$inst/"
    touch "$root/home/Desktop/$lnk" "$inst/$lnk"
    cp /bin/sleep "$root/Biblioteca_Digitala"
    "$root/Biblioteca_Digitala" 300 & app=$! && disown
    (cd "$inst" && HOME="$root/home" exec mono Uninstaller.exe) & uninstaller=$!
}
present() {
    kill -0 $app 2>/dev/null && echo -n ' app'
    [ -e "$root/home/Desktop/$lnk" ] && echo -n ' shortcut'
    [ -e "$inst/$lnk" ] && echo -n ' all-users-shortcut'
    [ -d "$inst/LANMETRA" ] && echo -n ' menu'
    [ -d "$key" ] && echo -n ' key'
    [ -d "$inst" ] && echo -n ' folder'
    [ -d "$root/LANMETRA" ] && echo -n ' parent'
}
expect() { [ "$(present)" = "$1" ] || { echo "left:$(present); expected:$1"; false; }; }
button() { timeout 20 xdotool search --sync --name "^$1\$" | head -1; }
click() { local id; id=$(button "$1") && [ -n "$id" ] && xdotool mousemove --window "$id" 5 5 click 1; }

test_no_changes_nothing() {
    click No && wait $uninstaller && expect ' app shortcut all-users-shortcut menu key folder parent'
}
test_yes_removes_the_application() {
    click Yes && [ -n "$(button OK)" ] && expect ' folder parent' &&
        click OK && wait $uninstaller && sleep 4 && expect ''
}
for t in test_no_changes_nothing test_yes_removes_the_application; do
    install
    if $t; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $t"; fi
    kill $app $uninstaller 2>/dev/null
    rm -rf "$root" "$key"
done
kill $xvfb
echo "$passed passed, $failed failed"
[ $failed = 0 ]
