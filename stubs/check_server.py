#!/usr/bin/env python3
"""Stand-in for the subscription check server at /check/, on 127.0.0.1:8014.
It holds no accounts, so it refuses every check with status 500; it never answers 200 or 201."""
from http.server import BaseHTTPRequestHandler, HTTPServer


class CheckHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path.rstrip("/") != "/check":
            self.send_error(404)
            return
        body = b"Invalid token"
        self.send_response(500)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", 8014), CheckHandler).serve_forever()
