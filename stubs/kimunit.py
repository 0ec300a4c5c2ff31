#!/usr/bin/env python3
"""Stand-in for the KIM unit (shared/devices.md), which cannot be had here. It reads the
updater's binary frames on stdin and answers on stdout, checking every frame it receives.
Usage: kimunit.py [IMAGE_FILE]
IMAGE_FILE receives the image written when the updater quits writing."""
import os
import select
import sys
import time

image_file = sys.argv[1] if len(sys.argv) > 1 else None
unit = {"boot": False, "bootme": False, "id": 0, "image": bytearray()}


def send(kind, payload=b""):
    frame = bytes([0xA4, 0xF8, 0x04, kind, len(payload) >> 8, len(payload) & 0xFF]) + payload
    frame += bytes([-sum(frame) & 0xFF])
    out = bytearray(frame[:1])
    for b in frame[1:]:
        out += b"\x1bS" if b == 0xA4 else b"\x1b\x1b" if b == 0x1B else bytes([b])
    os.write(1, bytes(out))


def send_data(payload):
    send(unit["id"], payload)
    unit["id"] = (unit["id"] + 1) & 0x0F


def handle(frame):
    kind, good = frame[3] & 0xF0, sum(frame) & 0xFF == 0
    if kind == 0x80 and good:
        unit["bootme"] = False
    if kind != 0x00:
        return
    send((0x80 if good else 0x90) + (frame[3] & 0x0F))
    payload = frame[6:-1]
    if not good or len(payload) < 2 or payload[0] != 0x0F:
        return
    cmd = payload[1]
    if cmd == 0x00:
        unit.update(boot=True, bootme=True)
    elif not unit["boot"]:
        return
    elif cmd == 0x02:
        unit["image"] = bytearray()
        send_data(b"\x0f\x03\x00\x00")
    elif cmd == 0x04:
        unit["image"] += payload[4:]
    elif cmd == 0x05 and unit["image"]:
        if image_file:
            with open(image_file, "wb") as f:
                f.write(unit["image"])
        unit.update(boot=False, bootme=False)
    elif cmd == 0x05:
        unit["bootme"] = True


frame, escaped, next_bootme = None, False, 0.0
while True:
    if unit["bootme"] and time.monotonic() >= next_bootme:
        send_data(b"\x0f\x01\x00\x00")
        next_bootme = time.monotonic() + 1
    if not select.select([0], [], [], 0.1)[0]:
        continue
    chunk = os.read(0, 4096)
    if not chunk:
        break
    for b in chunk:
        if b == 0xA4:
            frame, escaped = bytearray([b]), False
        elif frame is None:
            continue
        elif escaped:
            frame.append(0xA4 if b == 0x53 else b)
            escaped = False
        elif b == 0x1B:
            escaped = True
        else:
            frame.append(b)
        if frame is not None and len(frame) >= 6 and len(frame) == 7 + (frame[4] << 8) + frame[5]:
            handle(frame)
            frame = None
