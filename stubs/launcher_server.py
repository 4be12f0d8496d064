"""Stand-in for the launcher's licence server, which is not part of Spero.

It always refuses: register.php, pinput.php and checker.php answer `errorUser`
whatever the query, any other path 404. Serves on 127.0.0.1 at the port given
as the first argument, or 8080.
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit

PAGES = {"/register.php", "/pinput.php", "/checker.php"}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if urlsplit(self.path).path not in PAGES:
            self.send_error(404)
            return
        body = b"errorUser"
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
