#!/usr/bin/env python3
"""Stand-in for the maker's statistics/error web server (the real one is not reachable here).

python3 stubs/report_server.py PORT
Listens on 127.0.0.1:PORT, prints the URL and the form fields of each POST and answers OK.
The programs reach it as their HTTP proxy: http_proxy=http://127.0.0.1:PORT.
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qsl


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8", "replace")
        print("POST " + self.path, flush=True)
        for key, value in parse_qsl(body, keep_blank_values=True):
            print("  %s=%s" % (key, value), flush=True)
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")

    def log_message(self, *args):
        pass


server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("listening on 127.0.0.1:%s" % sys.argv[1], flush=True)
server.serve_forever()
