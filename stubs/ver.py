# Stand-in for the vendor's version server: python3 ver.py PORT ID=VERSION...
# On 127.0.0.1 (PORT 0: any free one, printed), answers GET /validate/ver.asp?softid=ID
# with that version as text/plain, else 404.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit, parse_qs

V = dict(a.split('=', 1) for a in sys.argv[2:])

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        u = urlsplit(self.path)
        v = V.get(parse_qs(u.query).get('softid', [''])[0])
        if u.path != '/validate/ver.asp' or v is None:
            return self.send_error(404)
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain')
        self.end_headers()
        self.wfile.write(v.encode())

srv = HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
print(srv.server_port, flush=True)
srv.serve_forever()
