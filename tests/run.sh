#!/usr/bin/env bash
# Runs each job of GetBranchFromPath against stubs/TfsServer.
cd "$(dirname "$0")/.."
program=src/GetBranchFromPath/GetBranchFromPath
dotnet build -v q $program && dotnet build -v q stubs/TfsServer || exit 1
server="dotnet stubs/TfsServer/bin/Debug/net10.0/TfsServer.dll"
$server http://localhost:18080/tfs/ stubs/TfsServer/Collection.txt &
$server http://localhost:18081/tfs/ stubs/TfsServer/Collection.txt user,secret &
trap 'kill $(jobs -p)' EXIT
for attempt in {1..100}; do (: >/dev/tcp/localhost/18080 && : >/dev/tcp/localhost/18081) 2>/dev/null && break; sleep 0.2; done
passed=0 failed=0
check() {
    expected=$1; shift
    actual=$(dotnet $program/bin/Debug/net10.0/GetBranchFromPath.dll "$@" | head -n 1)
    [ "$actual" = "$expected" ] && passed=$((passed + 1)) || { failed=$((failed + 1)); echo "FAIL: $*: $actual"; }
}
open=/collection:http://localhost:18080/tfs
login=/collection:http://localhost:18081/tfs
item='$/Fabrikam/Main/src/App.cs'
check $'INFO: GetBranchFromPath usage\r'
check 'Error: /collection:TeamProjectCollectionUrl parameter must be specified. e.g. http://mytfs/tfs/DefaultCollection' $item
check '$/Fabrikam/Main' '$/fabrikam/main/src/app.cs' $open
check '$/Fabrikam/Dev;C4' '$/Fabrikam/Dev/src/App.cs' $open /detail
check '$/Fabrikam/Main' $item $login /login:user,secret
check "Error: Couldn't connect to the Team Project collection, check URL and Login/password" $item $login /login:user,wrong
check "Error: Couldn't find the branch" '$/Fabrikam/Docs/Readme.txt' $open
echo "$passed passed, $failed failed"
[ $failed = 0 ]
