#!/usr/bin/env python3
"""Writes sample.pcap, the trace the tests read: a TCP SYN and an HTTP request and response,
a UDP datagram, an ICMP echo and an IPv6 packet with no next header, between the local host
192.168.1.10 and remote hosts behind the gateway whose MAC address begins with 0x4C."""
import struct

LOCAL_MAC = bytes.fromhex("001122334455")
GATEWAY_MAC = bytes.fromhex("4c0102030405")


def checksum(data):
    total = sum(struct.unpack("!%dH" % (len(data) // 2), data))
    while total >> 16:
        total = (total & 0xFFFF) + (total >> 16)
    return ~total & 0xFFFF


def ipv4(proto, src, dst, payload, ident):
    header = struct.pack("!BBHHHBBH4s4s", 0x45, 0, 20 + len(payload), ident, 0x4000, 64, proto, 0,
                         bytes(map(int, src.split("."))), bytes(map(int, dst.split("."))))
    return header[:10] + struct.pack("!H", checksum(header)) + header[12:] + payload


def tcp(sport, dport, seq, ack, flags, payload=b""):
    return struct.pack("!HHIIBBHHH", sport, dport, seq, ack, 5 << 4, flags, 8192, 0x1234, 0) + payload


def udp(sport, dport, payload):
    return struct.pack("!HHHH", sport, dport, 8 + len(payload), 0x4321) + payload


def frame(outgoing, ip, seconds):
    dst, src = (GATEWAY_MAC, LOCAL_MAC) if outgoing else (LOCAL_MAC, GATEWAY_MAC)
    data = dst + src + b"\x08\x00" + ip
    return struct.pack("<IIII", seconds, 0, len(data), len(data)) + data


LOCAL, WEB, DNS = "192.168.1.10", "93.184.216.34", "8.8.8.8"
request = b"GET /index.html HTTP/1.1\r\nHost: www.example.com\r\nUser-Agent: test/1.0\r\nCookie: id=42\r\n\r\n"
response = (b"HTTP/1.1 200 OK\r\nDate: Mon, 14 Dec 2026 10:00:00 GMT\r\n"
            b"Expires: Tue, 15 Dec 2026 10:00:00 GMT\r\nSet-Cookie: id=42\r\n\r\nhello")
ipv6 = (bytes.fromhex("60000000") + struct.pack("!HBB", 0, 59, 64)
        + bytes.fromhex("20010db8000000000000000000000001") + bytes.fromhex("20010db8000000000000000000000002"))

frames = [
    frame(True, ipv4(6, LOCAL, WEB, tcp(50000, 80, 1000, 0, 0x02), 1), 1),
    frame(True, ipv4(6, LOCAL, WEB, tcp(50000, 80, 1001, 5000, 0x18, request), 2), 2),
    frame(False, ipv4(6, WEB, LOCAL, tcp(80, 50000, 5000, 1001 + len(request), 0x18, response), 3), 3),
    frame(True, ipv4(17, LOCAL, DNS, udp(53000, 53, b"\x12\x34\x01\x00\x00\x01\x00\x00\x00\x00\x00\x00"), 4), 4),
    frame(True, ipv4(1, LOCAL, DNS, bytes.fromhex("0800f7fe00010000"), 5), 5),
    frame(True, ipv6, 6),
]
with open("sample.pcap", "wb") as out:
    out.write(struct.pack("<IHHiIII", 0xA1B2C3D4, 2, 4, 0, 0, 65535, 1))
    out.write(b"".join(frames))
