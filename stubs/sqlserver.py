#!/usr/bin/env python3
"""Stand-in for SQL Server: a small TDS (SQL Server wire protocol) server on 127.0.0.1:1433 that
hands each statement, as it comes, to SQLite through Python's sqlite3.

It serves what the site sends through Mono's System.Data.SqlClient: PRELOGIN (no encryption),
LOGIN7, SQL batches and sp_executesql calls with NVARCHAR parameters. Rows come back as
NVARCHAR or INT columns; a failing statement answers an error, and the connection stays open.
The database file is made from db/DRAVARIA_KEYWORDS.sql when it is absent.

    python3 stubs/sqlserver.py [--port 1433] [--db stubs/keywords.db]
"""
import argparse
import os
import re
import socketserver
import sqlite3
import struct

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
SCHEMA = os.path.join(ROOT, "db", "DRAVARIA_KEYWORDS.sql")
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS
PACKET = 4096


def create_database(path):
    os.makedirs(os.path.dirname(os.path.abspath(path)), exist_ok=True)
    with open(SCHEMA, encoding="utf-8") as f:
        statements = re.split(r"(?im)^\s*GO\s*$", f.read())
    db = sqlite3.connect(path)
    for statement in statements:
        if statement.strip():
            db.execute(statement)
    db.commit()
    db.close()


def us_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<H", len(data) // 2) + data


def b_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<B", len(data) // 2) + data


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


def done(status, count=0, command=0):
    """DONE; the client counts affected rows only when the command is not a SELECT (0xC1)."""
    return struct.pack("<BHHQ", 0xFD, status, command, count)


def error(message):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("dravaria") \
        + b_varchar("") + struct.pack("<i", 1)
    return token(0xAA, body) + done(0x02)


def results(cursor):
    """COLMETADATA and ROW tokens for what the statement returned, then DONE with its count."""
    if cursor.description is None:
        return done(0x10, max(cursor.rowcount, 0))
    rows = cursor.fetchall()
    names = [d[0] for d in cursor.description]
    ints = [bool(rows) and all(isinstance(r[i], int) or r[i] is None for r in rows)
            and any(r[i] is not None for r in rows) for i in range(len(names))]
    out = struct.pack("<BH", 0x81, len(names))
    for name, is_int in zip(names, ints):
        out += struct.pack("<IH", 0, 0x0001)
        out += bytes([0x26, 4]) if is_int else struct.pack("<BH", 0xE7, 8000) + COLLATION
        out += b_varchar(name)
    for row in rows:
        out += bytes([0xD1])
        for value, is_int in zip(row, ints):
            if value is None:
                out += b"\x00" if is_int else b"\xff\xff"
            elif is_int:
                out += struct.pack("<Bi", 4, value)
            else:
                data = str(value).encode("utf-16-le")
                out += struct.pack("<H", len(data)) + data
    return out + done(0x10, len(rows), 0xC1)


def read_rpc(data):
    """The statement and the named values of an sp_executesql call."""
    pos = struct.unpack_from("<I", data)[0]
    name_length, = struct.unpack_from("<H", data, pos)
    pos += 2
    if name_length == 0xFFFF:
        proc, = struct.unpack_from("<H", data, pos)
        pos += 2
        if proc != 10:
            raise ValueError("only sp_executesql is served, not procedure %d" % proc)
    else:
        raise ValueError("only sp_executesql is served")
    pos += 2  # option flags
    values = []
    while pos < len(data):
        length = data[pos]
        name = data[pos + 1:pos + 1 + 2 * length].decode("utf-16-le")
        pos += 1 + 2 * length + 1  # name, status
        kind = data[pos]
        if kind != 0xE7:
            raise ValueError("parameter type 0x%02X is not served" % kind)
        max_length, = struct.unpack_from("<H", data, pos + 1)
        pos += 3 + 5
        if max_length == 0xFFFF:
            total, = struct.unpack_from("<Q", data, pos)
            pos += 8
            value = None if total == 0xFFFFFFFFFFFFFFFF else b""
            while value is not None:
                chunk, = struct.unpack_from("<I", data, pos)
                pos += 4
                if chunk == 0:
                    break
                value += data[pos:pos + chunk]
                pos += chunk
        else:
            length, = struct.unpack_from("<H", data, pos)
            pos += 2
            value = None if length == 0xFFFF else data[pos:pos + length]
            pos += 0 if length == 0xFFFF else length
        values.append((name, None if value is None else value.decode("utf-16-le")))
    statement = values[0][1]
    params = {name.lstrip("@"): value for name, value in values[2:]}
    return statement, params


class Connection(socketserver.BaseRequestHandler):
    def receive(self):
        """One whole message: its type and its joined packet bodies, or None at the end."""
        kind, payload = None, b""
        while True:
            header = self.read(8)
            if header is None:
                return None
            kind, status, length = struct.unpack(">BBH", header[:4])
            payload += self.read(length - 8) or b""
            if status & 0x01:
                return kind, payload

    def read(self, count):
        data = b""
        while len(data) < count:
            part = self.request.recv(count - len(data))
            if not part:
                return None
            data += part
        return data

    def send(self, payload):
        step = PACKET - 8
        chunks = [payload[i:i + step] for i in range(0, len(payload), step)] or [b""]
        for number, chunk in enumerate(chunks, 1):
            status = 0x01 if number == len(chunks) else 0x00
            self.request.sendall(struct.pack(">BBHHBB", 0x04, status, len(chunk) + 8, 0,
                                             number % 256, 0) + chunk)

    def handle(self):
        db = sqlite3.connect(self.server.database, timeout=10, isolation_level=None,
                             check_same_thread=False)
        try:
            while True:
                message = self.receive()
                if message is None:
                    return
                kind, payload = message
                if kind == 0x12:  # PRELOGIN: version, encryption not supported, instance, MARS
                    options = [(0x00, bytes([15, 0, 0, 0, 0, 0])), (0x01, b"\x02"),
                               (0x02, b"\x00"), (0x04, b"\x00")]
                    offset = 5 * len(options) + 1
                    head, body = b"", b""
                    for option, value in options:
                        head += struct.pack(">BHH", option, offset + len(body), len(value))
                        body += value
                    self.send(head + b"\xff" + body)
                elif kind == 0x10:  # LOGIN7
                    collation = token(0xE3, bytes([7, 5]) + COLLATION + b"\x00")
                    ack = token(0xAD, bytes([1]) + bytes([0x74, 0, 0, 4]) + b_varchar("SQLite")
                                + bytes([15, 0, 0, 0]))
                    self.send(collation + ack + done(0))
                elif kind in (0x01, 0x03):
                    try:
                        if kind == 0x01:
                            skip = struct.unpack_from("<I", payload)[0]
                            statement, params = payload[skip:].decode("utf-16-le"), {}
                        else:
                            statement, params = read_rpc(payload)
                        self.send(results(db.execute(statement, params)))
                    except (sqlite3.Error, ValueError, struct.error) as e:
                        self.send(error(str(e)))
        except ConnectionError:
            pass
        finally:
            db.close()


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--db", default=os.path.join(ROOT, "stubs", "keywords.db"))
    args = parser.parse_args()
    if not os.path.exists(args.db):
        create_database(args.db)
    server = Server(("127.0.0.1", args.port), Connection)
    server.database = args.db
    print("SQL Server stand-in on 127.0.0.1:%d, database %s" % (args.port, args.db), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
