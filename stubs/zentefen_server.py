#!/usr/bin/env python3
"""Stand-in for the ZENTEFEN product server (the maker's server is not available here).

python3 stubs/zentefen_server.py PORT ARCHIVE/TABLE=REGION...    e.g. 9000 1/0=LOMBARDIA
Listens on 127.0.0.1:PORT. Requests are text lines (CONOPEN name, ARCOPEN n, TABOPEN n, TABGETREGION,
CONCLOSE), each answered by one line, "OK [text]" or "ERR message". Each connection keeps which
archive and table it has open; only the archives and tables given as arguments exist.
Prints each request.
"""
import socketserver
import sys

TABLES = dict(arg.split("=", 1) for arg in sys.argv[2:])
ARCHIVES = {key.split("/")[0] for key in TABLES}


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        archive = table = None
        for line in self.rfile:
            request = line.decode("utf-8", "replace").strip()
            print(request, flush=True)
            command, _, arg = request.partition(" ")
            if command in ("CONOPEN", "CONCLOSE"):
                reply = "OK"
            elif command == "ARCOPEN":
                if arg in ARCHIVES:
                    archive, table, reply = arg, None, "OK"
                else:
                    reply = "ERR archivio %s non disponibile" % arg
            elif command == "TABOPEN":
                if archive is None:
                    reply = "ERR nessun archivio aperto"
                elif archive + "/" + arg in TABLES:
                    table, reply = arg, "OK"
                else:
                    reply = "ERR tabella %s non disponibile" % arg
            elif command == "TABGETREGION":
                if table is None:
                    reply = "ERR nessuna tabella aperta"
                else:
                    reply = "OK " + TABLES[archive + "/" + table]
            else:
                reply = "ERR comando sconosciuto: " + command
            self.wfile.write((reply + "\n").encode())
            if command == "CONCLOSE":
                return


socketserver.ThreadingTCPServer.allow_reuse_address = True
server = socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("listening on 127.0.0.1:%s" % sys.argv[1], flush=True)
server.serve_forever()
