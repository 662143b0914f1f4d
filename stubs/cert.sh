#!/usr/bin/env bash
# Makes, once, the self-signed certificate that the hub stand-in (stubs/HubStandIn) serves for
# localhost and 127.0.0.1, and stubs/.cert/bundle.pem: the system CA bundle plus that certificate.
# Clients trust the stand-in with SSL_CERT_FILE=stubs/.cert/bundle.pem.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/.cert"
mkdir -p "$dir"
if [ ! -s "$dir/localhost.pem" ] || [ ! -s "$dir/localhost.key" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
    -addext "basicConstraints=critical,CA:TRUE" \
    -keyout "$dir/localhost.key" -out "$dir/localhost.pem" 2>/dev/null
fi
system=/etc/ssl/certs/ca-certificates.crt
{ [ -f "$system" ] && cat "$system"; cat "$dir/localhost.pem"; } > "$dir/bundle.pem"
