#!/usr/bin/env python3
"""Write Assets/Resources/Param/<table>.bytes from tools/params/<table>.csv.

Each CSV starts with a header naming the fields in the order the game's loader
reads them, each with its type: `name:int`, `name:uint`, `name:float` or
`name:str`. A .bytes file is the int32 row count, then every row's fields in
header order, little-endian: int/uint 4 bytes, float IEEE single, str UTF-16LE
ending in 0x0000.
"""
import csv
import pathlib
import struct
import sys

ROOT = pathlib.Path(__file__).resolve().parent.parent
SRC = ROOT / "tools" / "params"
DST = ROOT / "Assets" / "Resources" / "Param"


def pack_str(text):
    if "\0" in text:
        raise ValueError("NUL in text")
    return text.encode("utf-16-le") + b"\0\0"


PACK = {
    "int": lambda v: struct.pack("<i", int(v)),
    "uint": lambda v: struct.pack("<I", int(v)),
    "float": lambda v: struct.pack("<f", float(v)),
    "str": pack_str,
}


def convert(path):
    with open(path, newline="", encoding="utf-8") as f:
        rows = list(csv.reader(f))
    header, rows = rows[0], rows[1:]
    types = []
    for col in header:
        name, _, typ = col.partition(":")
        if typ not in PACK:
            raise ValueError("%s: column %r needs a type (int, uint, float, str)" % (path.name, col))
        types.append(typ)
    out = bytearray(struct.pack("<i", len(rows)))
    for n, row in enumerate(rows, start=2):
        if len(row) != len(types):
            raise ValueError("%s line %d: %d fields, header has %d" % (path.name, n, len(row), len(types)))
        for typ, value in zip(types, row):
            out += PACK[typ](value)
    return bytes(out), len(rows)


def main():
    DST.mkdir(parents=True, exist_ok=True)
    for path in sorted(SRC.glob("*.csv")):
        data, count = convert(path)
        (DST / (path.stem + ".bytes")).write_bytes(data)
        print("%s: %d rows" % (path.stem, count))
    return 0


if __name__ == "__main__":
    sys.exit(main())
