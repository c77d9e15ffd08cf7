#!/usr/bin/env python3
"""Stand-in for the game's online score server, reached as an HTTP proxy.

Run: python3 stubs/score_server.py PORT, then start the game with
http_proxy=http://127.0.0.1:PORT. Scores are kept in memory.
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

scores = []  # (ModeID, Name, Info, Score)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        form = {k: v[0] for k, v in parse_qs(body.decode("utf-8"), keep_blank_values=True).items()}
        path = urlsplit(self.path).path
        if path.endswith("submitscore.php"):
            scores.append((form["ModeID"], form["Name"], form["Info"], int(form["Score"])))
            reply = "OK"
        elif path.endswith("requestscores.php"):
            rows = sorted((s for s in scores if s[0] == form["ModeID"]), key=lambda s: -s[3])
            reply = "SERVER_" + "_ROW_".join("%s_COL_%d_COL_%d_COL_%s" % (s[2], s[3], s[3], s[1]) for s in rows)
        else:
            self.send_error(404)
            return
        data = reply.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
