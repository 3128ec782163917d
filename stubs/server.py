#!/usr/bin/env python3
"""Stand-in for the game's server: answers the game's POSTs by their form line
(id, pass, apl, cmd, prm). 403 when id or pass is empty; login: 200; entry: the data after
the form line is stored as entries/<id>.dat, a line "id score" is added to entries/scores.txt, 200.
Usage: python3 stubs/server.py [port]   (8765 when none is given)"""
import os
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        line, _, data = body.partition(b"\n")
        form = dict(urllib.parse.parse_qsl(line.decode(), keep_blank_values=True))
        if not form.get("id") or not form.get("pass"):
            return self.answer(403)
        if form.get("cmd") == "entry":
            os.makedirs("entries", exist_ok=True)
            with open(os.path.join("entries", os.path.basename(form["id"]) + ".dat"), "wb") as f:
                f.write(data)
            with open(os.path.join("entries", "scores.txt"), "a") as f:
                f.write("%s %s\n" % (form["id"], form.get("prm", "")))
        self.answer(200)

    def answer(self, code):
        self.send_response(code)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
