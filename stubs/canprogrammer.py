#!/usr/bin/env python3
"""Stand-in for the USB CAN programmer and the CAN board behind it (shared/devices.md), which
cannot be had here. It reads the updater's text commands on stdin and answers on stdout; every
reply is computed from what it receives.
Usage: canprogrammer.py PCBCODE BOMCODE TXP [BRP PHSEG1 PHSEG2]
PCBCODE and BOMCODE are the board's codes in hex, TXP is 1 where the programmer supports TXP, and
the board's bit timing is 60 4 4 when not given."""
import os
import sys

pcb, bom = int(sys.argv[1], 16), int(sys.argv[2], 16)
txp = sys.argv[3] == "1"
board_timing = [int(v) for v in sys.argv[4:7]] or [60, 4, 4]
prog = {}
board = {"taking": False, "total": 0}


def reset():
    prog.update(mode="N", on_bus=False, timing={})


def write(text):
    os.write(1, text.encode())


def own(text):
    """The programmer's own reply, which it holds back in mode PON."""
    if prog["mode"] != "PON":
        write(text + "\r\n")


def board_reply(frame):
    """What the board answers to one frame, as the hex after 'FFE0-', or None."""
    ident, _, hexdata = frame.partition("-")
    timing = [prog["timing"].get(k) for k in ("BRP", "PHSEG1", "PHSEG2")]
    if ident != "FF80" or not prog["on_bus"] or timing != board_timing:
        return None
    data = bytes.fromhex(hexdata)
    if len(data) >= 6 and data[:5] == bytes(5):
        if data[5] == 0x08:
            return "00%02X%02X0017080000" % (pcb, bom)
        if data[5] == 0x04:
            board["taking"] = data[6:8] == bytes([pcb, bom])
            return "000102000004%02X%02X" % (pcb, bom) if board["taking"] else "15"
        if data[5] == 0x06:
            board["taking"] = False
        return None
    if not board["taking"]:
        return None
    if pcb != 0x0C:
        return "%02X" % (sum(data) & 0xFF)
    if len(data) == 5 and data[0] == 0xFB:
        return "FB%08X" % board["total"]
    board["total"] += sum(data)
    return None


def command(line):
    words = line.split()
    if line == "ATI":
        own("JallaLio HW")
    elif line == "SUPTXP":
        own("TXP supportato" if txp else "ERROR")
    elif line == "RESET":
        reset()
    elif len(words) >= 3 and words[0] == "SET" and words[1] in ("MASK", "FILTER", "BRP", "PHSEG1", "PHSEG2", "MODE"):
        if words[1] == "MODE":
            prog["mode"] = words[2]
        elif words[1] in ("BRP", "PHSEG1", "PHSEG2"):
            prog["timing"][words[1]] = int(words[2])
        own("OK")
    elif line == "ATO":
        prog["on_bus"] = True
        own("OK")
    elif len(words) == 2 and words[0] == "TX":
        own("OK")
        reply = board_reply(words[1])
        if reply is not None:
            write("FFE0-" + reply + ("" if prog["mode"] == "PON" else "\r\n"))
    elif len(words) >= 2 and words[0] == "TXP":
        items = words[2].split("|") if len(words) > 2 else []
        pairs = list(zip(items[0::2], items[1::2]))
        answers = ["FFE0-%s" % board_reply(frame) for frame, expected in pairs]
        matched = len(items) == 2 * int(words[1]) and answers == [expected for frame, expected in pairs]
        own("OK" if matched else "ERROR")
    else:
        own("ERROR")


reset()
pending = b""
while True:
    chunk = os.read(0, 4096)
    if not chunk:
        break
    pending += chunk.replace(b"\r\n", b"\n").replace(b"\r", b"\n")
    *lines, pending = pending.split(b"\n")
    for raw in lines:
        if raw.strip():
            command(raw.decode("ascii", "replace").strip())
