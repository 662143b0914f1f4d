#!/usr/bin/env bash
# Makes the certificate, starts the hub stand-in on https://localhost:5443, runs the example
# against it and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/cert.sh
export SSL_CERT_FILE=$PWD/stubs/.cert/bundle.pem
dotnet build stubs/HubStandIn -v q --nologo -clp:ErrorsOnly
dotnet build example -v q --nologo -clp:ErrorsOnly
dotnet stubs/HubStandIn/bin/Debug/net10.0/HubStandIn.dll --urls https://localhost:5443 &
standin=$!
trap 'kill $standin' EXIT
for try in $(seq 60); do
  curl -sf --cacert stubs/.cert/localhost.pem https://localhost:5443/core/v1/AgreementText >/dev/null && break
  [ "$try" -lt 60 ] || { echo "the stand-in did not start" >&2; exit 1; }
  sleep 1
done
dotnet example/bin/Debug/net10.0/Example.dll localhost:5443
