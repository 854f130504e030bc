#!/usr/bin/env python3
# Stand-in for SQL Server, for tests and tries: speaks just enough TDS for System.Data.SqlClient
# (Encrypt off) to log in and run SQL batches, each on one SQLite database in memory.
# Usage: python3 stubs/sqlserver.py PORT [SQL]; prints the port it listens on (PORT 0 picks one).
import socketserver, sqlite3, sys, threading
from struct import pack as P, unpack
db, lock = sqlite3.connect(':memory:', check_same_thread=False), threading.Lock()
db.executescript(sys.argv[2] if sys.argv[2:] else '')
def bv(s, f='B', n=2):
    e = s.encode('utf-16le')
    return P('<' + f, len(e) // n) + e
def done(status, rows=0): return P('<BHHQ', 0xFD, status, 0, rows)
def run(sql):
    try:
        with lock:
            c = db.execute(sql)
            rows = c.fetchall()
    except sqlite3.Error as e:
        b = P('<iBB', 50000, 1, 16) + bv(str(e), 'H') + bv('stub') + bv('') + P('<i', 1)
        return b'\xaa' + P('<H', len(b)) + b + done(2)
    if not c.description: return done(16, max(c.rowcount, 0))
    r = b'\x81' + P('<H', len(c.description)) + b''.join(
        P('<IHBH', 0, 1, 0xE7, 8000) + b'\x09\x04\xd0\x00\x34' + bv(d[0]) for d in c.description)
    for row in rows:
        r += b'\xd1' + b''.join(b'\xff\xff' if v is None else bv(str(v), 'H', 1) for v in row)
    return r + done(16, len(rows))
class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        while True:
            data, h = b'', b'\0\0'
            while not h[1] & 1:
                h = self.rfile.read(8)
                if len(h) < 8: return
                data += self.rfile.read(unpack('>H', h[2:4])[0] - 8)
            if h[0] == 0x12: r = P('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes(6) + b'\x02'
            elif h[0] == 0x10:
                b = b'\x01\x74\0\0\x04' + bv('stub') + bytes([16, 0, 0, 0])
                r = b'\xad' + P('<H', len(b)) + b + done(0)
            elif h[0] == 1: r = run(data[unpack('<I', data[:4])[0]:].decode('utf-16le'))
            else: continue
            for i in range(0, len(r), 4088):
                chunk = r[i:i + 4088]
                self.wfile.write(P('>BBHHBB', 4, i + 4088 >= len(r), len(chunk) + 8, 0, 1, 0) + chunk)
class Server(socketserver.ThreadingTCPServer): daemon_threads = allow_reuse_address = True
server = Server(('127.0.0.1', int(sys.argv[1])), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
