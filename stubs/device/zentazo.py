#!/usr/bin/env python3
"""Stand-in for the ZENTAZO unit (the device the app and the CLI talk to), with the vehicle it is
plugged into. It reads the unit's serial protocol on standard input and answers on standard
output, as the unit does on its serial line: stubs/device/start.sh puts it behind the
pseudo-terminal ./COM6, and the Windows API stand-in (stubs/WindowsApi) starts one per Bluetooth
LE link. It keeps its state (firmware per partition, programming, config file, sleep, crash...)
for as long as it runs, across any number of opens and closes of the port.

Frames (CommManager.DecCommand): [0x80 | 0xA0 + len >> 8, len & 0xFF, payload..., CRC (2 bytes)],
CRC = zentazo_rules.crc16 of header + payload. A positive reply's first byte is the command
+ 0x80, a negative one is [0x7F, command, NAK code] (NAKCodes).

The unit: serial Z17010042 (series 'Z', bytes 17 01 00 42), firmware 1.7 running on partition 1,
1.6 on partition 2. The vehicle: VIN WZE1701ZTAB000042 (full scan only; the basic scan NAKs
NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID), ignition on, stationary, CAN buses HS 6/14 and LS 1/9,
two ECUs (7E8 engine, 7E9 transmission) answering OBD2, stored DTCs P0133 (7E8), P0715 U0100 (7E9),
pending P0300, historic P0420 C0035 B1000 (erased codes are set again DTC_RETURN_SECONDS later,
the faults being still there).

Config file (layout of stubs/cloud/cloud.py): header (11 bytes) = format 1, demo flag, hours
(255 none), parameter count, serial tag (first 4 bytes of SHA-256 of the serial; another unit's
file is refused with NAK_INCORRECT_HARDWARE), 3 reserved; body = per parameter id LE2, max
timeout LE2, raw-value seed LE4. A parameter reads as its seed plus a small drift; the last
parameter of a config with several never gets a vehicle reply (error code REPLY_TIMEOUT).
Scripts (4B 01, same layout): [type, step, n, n x (item, ECU BE4)] -> [CB, type, step, records],
record = [item, ECU BE4, status, length, data]; items 01 VIN, 02 ECU list, 03 part number,
04 DTCs (ECU FFFFFFFF: one record per ECU).
Sleep (43; refused with NAK_INVALID_PRECONDITIONS when a precondition is asked for, the ignition
being on): every command then gets C3 02 ("asleep") until a tool info (18) wakes the unit, whose
first reply is C3 01 00 ("waking"). 08 32 crashes it: every command but 18 NAKs 0x6E until 4C.

Set ZENTAZO_LOG to a file name to log every command and reply there; standard error only gets
state changes.
"""
import hashlib
import os
import select
import sys
import time

sys.dont_write_bytecode = True
sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), ".."))
import zentazo_rules as rules  # noqa: E402

SERIES = ord("Z")
SERIAL_BYTES = bytes([0x17, 0x01, 0x00, 0x42])
SERIAL = "Z" + SERIAL_BYTES.hex().upper()
SERIAL_TAG = hashlib.sha256(SERIAL.encode()).digest()[:4]
TOOL_TYPE = 0x08
VIN = "WZE1701ZTAB000042"
OBD_BUSES = 0x0012                      # CAN HS 6/14 (0x02) and CAN LS 1/9 (0x10)
IGNITION_ON, STATIONARY = 2, 2          # ParamStatusConstants.True: ignition on / not in motion
ECUS = (0x000007E8, 0x000007E9)
ECU_PARTS = {0x000007E8: "ZE-ECM-1701-A", 0x000007E9: "ZE-TCM-0042-B"}
STORED_DTCS = {0x000007E8: [0x0133], 0x000007E9: [0x0715, 0xC100]}  # P0133; P0715 U0100
PENDING_DTCS = {0x000007E8: [0x0300]}                                 # P0300
HISTORIC_DTCS = [0x0420, 0x4035, 0x9000]                             # P0420 C0035 B1000 (+ the stored)
ALL_ECUS = 0xFFFFFFFF
DTC_RETURN_SECONDS = 10
MAX_BLOCKS = 4096
INTERBYTE_TIMEOUT = 0.5                 # CommManager.INTERBYTE_TIMEOUT: a partial frame older is dropped

# NAKCodes
NAK_CRC_ERROR, NAK_WRONG_PACKET_LENGTH, NAK_UNIMPLEMENTED_COMMAND = 1, 2, 4
NAK_INCORRECT_ENABLING_KEY = 6
NAK_GENERAL_TIMEOUT = 29
NAK_CRC_FLASH_ERROR, NAK_PROGRAMMING_NOT_OPEN, NAK_ADDRESS_OUT_OF_RANGE = 48, 49, 50
NAK_FLASH_VERIFICACION_ERROR = 51
NAK_CONFIG_FILE_MISSING = 103
NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID = 105
NAK_INVALID_PRECONDITIONS = 0x6B
NAK_DEVICE_IN_ERROR_MODE = 0x6E
NAK_ERROR_IN_PARAMETER = 112
NAK_INCORRECT_HARDWARE = 113
# ConfigHelper.ErrorCodesEnum
OK, UNKNOWN_ERROR, PARAM_NOT_IN_CONFIG_FILE, REPLY_TIMEOUT = 0, 1, 2, 11

# OBD2 mode 01: PIDs each ECU supports (the 0x00/0x20/... "supported" PIDs are derived) and data.
OBD_DATA = {
    0x000007E8: {0x01: bytes([0x81, 0x07, 0xE5, 0x00]), 0x04: bytes([51]), 0x05: bytes([130]),
                 0x0C: bytes([0x0C, 0x80]), 0x0D: bytes([0]), 0x0F: bytes([65]), 0x11: bytes([38]),
                 0x1C: bytes([6]), 0x21: bytes([0, 0]), 0x2F: bytes([153]), 0x31: bytes([0x04, 0xD2]),
                 0x33: bytes([101]), 0x42: bytes([0x37, 0x78]), 0x46: bytes([60])},
    0x000007E9: {0x01: bytes([0x00, 0x04, 0x00, 0x00]), 0x0D: bytes([0])},
}


def log(message):
    try:
        sys.stderr.write(f"zentazo: {message}\n")
        sys.stderr.flush()
    except (OSError, ValueError):
        pass  # nobody reads standard error any more: the unit goes on without it


def frame(payload):
    n = len(payload)
    head = bytes([0x80, n]) if n < 256 else bytes([0xA0 + (n >> 8), n & 0xFF])
    return head + payload + rules.crc16(head + payload)


def nak(command, code):
    return bytes([0x7F, command, code])


def supported_bitmap(pids, base):
    bitmap = 0
    for pid in pids:
        if base < pid <= base + 32:
            bitmap |= 1 << (32 - (pid - base))
    if any(pid > base + 32 for pid in pids):
        bitmap |= 1  # the next range (base + 0x20) is supported
    return bitmap.to_bytes(4, "big")


class Unit:
    def __init__(self):
        self.firmware = {1: (1, 7), 2: (1, 6)}  # partition -> (version, revision), None = no valid image
        self.active = 1
        self.auth = None
        self.programming = False
        self.written = bytearray()
        self.blocks = 0
        # Factory config: odometer, engine speed, fuel level.
        self.header = bytes([1, 0, 255, 3]) + SERIAL_TAG + bytes(3)
        self.body = b"".join(i.to_bytes(2, "little") + t.to_bytes(2, "little") + s.to_bytes(4, "little")
                             for i, t, s in ((1, 1000, 1234567), (3, 200, 3200), (4, 5000, 150)))
        self.default_config = (self.header, self.body)
        self.config_time = time.time()
        self.pending_header = None
        self.reads = 0
        self.asleep = False
        self.crashed = False
        self.nfx = False
        self.segments = (0, 0)
        self.erased_at = None

    # -- helpers ---------------------------------------------------------------------------------
    @property
    def other(self):
        return 2 if self.active == 1 else 1

    def parameters(self):
        return [(int.from_bytes(self.body[i:i + 2], "little"), int.from_bytes(self.body[i + 2:i + 4], "little"),
                 int.from_bytes(self.body[i + 4:i + 8], "little")) for i in range(0, len(self.body) - 7, 8)]

    def codes(self, table, ecus=ECUS):
        if self.erased_at is not None and time.time() - self.erased_at < DTC_RETURN_SECONDS:
            return []
        return [c for ecu in ecus for c in table.get(ecu, [])]

    @staticmethod
    def dtcs(codes):
        return bytes([len(codes)]) + b"".join(c.to_bytes(2, "big") for c in codes)

    def tool_info(self):
        version = self.firmware[self.active]
        return bytes([0x98, TOOL_TYPE, 1 if self.programming else 0, version[0], version[1], self.active,
                      self.active - 1, SERIES]) + SERIAL_BYTES

    # -- commands --------------------------------------------------------------------------------
    def handle(self, p):
        """One request payload -> reply payload, or None for no reply at all."""
        if not p:
            return nak(0, NAK_WRONG_PACKET_LENGTH)
        cmd = p[0]
        if cmd == 0x18:
            if self.asleep:
                self.asleep = False
                log("waking up")
                return bytes([0xC3, 0x01, 0x00])
            return self.tool_info()
        if self.asleep:
            return bytes([0xC3, 0x02])
        if cmd == 0x4C:
            if self.crashed:
                log("restored")
            self.crashed = False
            self.programming = False
            return bytes([0xCC])
        if self.crashed:
            return nak(cmd, NAK_DEVICE_IN_ERROR_MODE)
        handler = {0x08: self.test_mode, 0x14: self.auth_key, 0x15: self.open_programming,
                   0x16: self.write_block, 0x17: self.close_programming, 0x19: self.swap,
                   0x38: self.analyze_obd_port, 0x40: self.config_file, 0x41: self.read_pid,
                   0x42: self.read_vin, 0x43: self.sleep, 0x45: self.config_key, 0x46: self.obd2,
                   0x4B: self.script, 0x4D: self.segment_spacing}.get(cmd)
        if handler is None:
            return nak(cmd, NAK_UNIMPLEMENTED_COMMAND)
        return handler(p)

    def test_mode(self, p):
        if p[1:] != bytes([0x32]):
            return nak(0x08, NAK_ERROR_IN_PARAMETER)
        self.crashed = True
        log("crashed (changing mode)")
        return bytes([0x88])

    def auth_key(self, p):
        try:
            customer, api_key = p[1:].decode("utf-8").split(";", 1)
        except (UnicodeDecodeError, ValueError):
            return nak(0x14, NAK_ERROR_IN_PARAMETER)
        if not customer or not api_key:
            return nak(0x14, NAK_ERROR_IN_PARAMETER)
        self.auth = rules.auth_key(SERIAL, customer, api_key)
        return bytes([0x94]) + self.auth

    def open_programming(self, p):
        if self.auth is None or p[1:] != rules.unlock_key(self.auth):
            self.programming = False
            return nak(0x15, NAK_INCORRECT_ENABLING_KEY)
        self.programming = True
        self.written = bytearray()
        self.blocks = 0
        log(f"programming open for partition {self.other}")
        return bytes([0x95])

    def write_block(self, p):
        if not self.programming:
            return nak(0x16, NAK_PROGRAMMING_NOT_OPEN)
        if len(p) < 2:
            return nak(0x16, NAK_WRONG_PACKET_LENGTH)
        if self.blocks >= MAX_BLOCKS:
            return nak(0x16, NAK_ADDRESS_OUT_OF_RANGE)
        self.firmware[self.other] = None  # its old image is being overwritten
        self.written += p[1:]
        self.blocks += 1
        return bytes([0x96])

    def close_programming(self, p):
        if not self.programming:
            return nak(0x17, NAK_PROGRAMMING_NOT_OPEN)
        if len(p) != 6:
            return nak(0x17, NAK_WRONG_PACKET_LENGTH)
        self.programming = False
        key, crc = p[1:4], p[4:6]
        if len(self.written) < 2 or rules.crc16(self.written) != crc:
            log(f"close programming: CRC error after {self.blocks} blocks")
            return nak(0x17, NAK_CRC_FLASH_ERROR)
        version = (self.written[0], self.written[1])
        if key != rules.firmware_key(*version):
            log("close programming: firmware key does not match the image")
            return nak(0x17, NAK_FLASH_VERIFICACION_ERROR)
        self.firmware[self.other] = version
        log(f"firmware {version[0]}.{version[1]} written to partition {self.other} ({self.blocks} blocks)")
        return bytes([0x97])

    def swap(self, p):
        # The unit resets into the other partition without answering, if that one holds an image.
        if not self.programming and self.firmware[self.other] is not None:
            self.active = self.other
            self.auth = None
            self.nfx = False
            log("running firmware %d.%d from partition %d" % (*self.firmware[self.active], self.active))
        return None

    def analyze_obd_port(self, p):
        return bytes([0xB8, 0x00, OBD_BUSES >> 8, OBD_BUSES & 0xFF])  # status, then the bus mask

    def config_file(self, p):
        sub = p[1] if len(p) > 1 else None
        if sub == 0x01:
            header = bytes(p[2:])
            if len(header) != 11:
                return nak(0x40, NAK_WRONG_PACKET_LENGTH)
            if header[0] != 1:
                return nak(0x40, NAK_ERROR_IN_PARAMETER)
            if header[4:8] != SERIAL_TAG:
                self.pending_header = None
                return nak(0x40, NAK_INCORRECT_HARDWARE)
            self.pending_header = header
            return bytes([0xC0, 0x01])
        if sub == 0x02:
            if self.pending_header is None:
                return nak(0x40, NAK_CONFIG_FILE_MISSING)
            body = bytes(p[2:])
            if len(body) != self.pending_header[3] * 8:
                return nak(0x40, NAK_WRONG_PACKET_LENGTH)
            self.header, self.body, self.pending_header = self.pending_header, body, None
            self.config_time = time.time()
            log(f"config file stored: {self.header[3]} parameters, demo {self.header[1]}")
            return bytes([0xC0, 0x02])
        if sub == 0x07:
            self.header, self.body = self.default_config
            self.config_time = time.time()
            log("config file reset to default")
            return bytes([0xC0, 0x07])
        if sub == 0x08:
            hours = 255
            if self.header[1] and self.header[2] != 255:
                hours = max(0, self.header[2] - int((time.time() - self.config_time) // 3600))
            return bytes([0xC0, 0x08, hours])
        if sub == 0x09:
            return bytes([0xC0, 0x09]) + rules.crc16(self.header + self.body) + self.header
        if sub == 0x0B:
            self.nfx = True
            return bytes([0xC0, 0x0B])
        return nak(0x40, NAK_UNIMPLEMENTED_COMMAND)

    def read_pid(self, p):
        sub = p[1] if len(p) > 1 else None
        params = self.parameters()
        if sub == 0x01:
            return bytes([0xC1, 0x01]) + b"".join(i.to_bytes(2, "little") + t.to_bytes(2, "little") for i, t, _ in params)
        if sub == 0x02:
            if len(p) < 3 or len(p) != 3 + 2 * p[2]:
                return nak(0x41, NAK_WRONG_PACKET_LENGTH)
            self.reads += 1
            seeds = {i: s for i, _, s in params}
            silent = params[-1][0] if len(params) > 1 else None
            reply = bytearray([0xC1, 0x02, p[2]])
            for k in range(p[2]):
                pid = int.from_bytes(p[3 + 2 * k:5 + 2 * k], "little")
                if pid not in seeds:
                    value, error = 0, PARAM_NOT_IN_CONFIG_FILE
                elif pid == silent:
                    value, error = 0, REPLY_TIMEOUT
                else:
                    value, error = (seeds[pid] + self.reads % 10) & 0xFFFFFFFF, OK
                reply += pid.to_bytes(2, "little") + value.to_bytes(4, "little") + bytes([error])
            return bytes(reply)
        if sub == 0x03:
            return bytes([0xC1, IGNITION_ON])
        if sub == 0x04:
            return bytes([0xC1, STATIONARY])
        return nak(0x41, NAK_UNIMPLEMENTED_COMMAND)

    def read_vin(self, p):
        sub = p[1] if len(p) > 1 else None
        if sub == 0x01:
            return bytes([0xC2]) + VIN.encode("ascii")
        if sub == 0x00:
            return nak(0x42, NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID)
        return nak(0x42, NAK_ERROR_IN_PARAMETER)

    def sleep(self, p):
        if len(p) != 3:
            return nak(0x43, NAK_WRONG_PACKET_LENGTH)
        preconditions = p[2]
        # Bit 0: no CAN activity, bit 1: ignition off; with the ignition on neither holds.
        if preconditions & 0x03:
            return nak(0x43, NAK_INVALID_PRECONDITIONS)
        self.asleep = True
        log(f"asleep (wake events {p[1]:#04x})")
        return bytes([0xC3, 0x00])

    def config_key(self, p):
        fields = p[1:].decode("ascii", "replace").split(";")
        if len(fields) < 4 or not fields[0] or not fields[1]:
            return nak(0x45, NAK_ERROR_IN_PARAMETER)
        customer, api_key, vin, serial = fields[:4]
        if serial != SERIAL:
            return nak(0x45, NAK_ERROR_IN_PARAMETER)
        return bytes([0xC5]) + rules.config_key(customer, api_key, vin, serial)

    def obd2(self, p):
        sub = p[1] if len(p) > 1 else None
        if sub == 0x04:
            return bytes([0xC6]) + self.dtcs(self.codes(STORED_DTCS))
        if sub == 0x05:
            return bytes([0xC6]) + self.dtcs(self.codes(PENDING_DTCS))
        if sub == 0x07:
            return bytes([0xC6]) + self.dtcs(HISTORIC_DTCS + self.codes(STORED_DTCS))
        if sub == 0x06:
            self.erased_at = time.time()
            log("DTCs erased")
            return bytes([0xC6])
        if sub == 0x03:
            if len(p) != 4 or p[2] != 0x01:
                return nak(0x46, NAK_ERROR_IN_PARAMETER)
            pid = p[3]
            reply = bytearray([0xC6])
            for ecu, data in OBD_DATA.items():
                if pid % 0x20 == 0:
                    if pid and not any(x > pid for x in data):
                        continue
                    value = supported_bitmap(data, pid)
                elif pid in data:
                    value = data[pid]
                else:
                    continue
                block = ecu.to_bytes(4, "big") + bytes([0x41, pid]) + value
                reply += bytes([len(block)]) + block
            if len(reply) == 1:
                return nak(0x46, NAK_GENERAL_TIMEOUT)
            return bytes(reply)
        return nak(0x46, NAK_UNIMPLEMENTED_COMMAND)

    def script(self, p):
        s = p[2:]
        if p[1:2] != b"\x01" or len(s) < 3 or len(s) != 3 + 5 * s[2]:
            return nak(0x4B, NAK_ERROR_IN_PARAMETER)
        reply = bytearray([0xCB, s[0], s[1]])
        for k in range(s[2]):
            item, ecu = s[3 + 5 * k], int.from_bytes(s[4 + 5 * k:8 + 5 * k], "big")
            for one in (ECUS if ecu == ALL_ECUS and item in (3, 4) else (ecu,)):
                status, data = self.script_item(item, one)
                reply += bytes([item]) + one.to_bytes(4, "big") + bytes([status, len(data)]) + data
        return bytes(reply)

    def script_item(self, item, ecu):
        if item == 1:
            return OK, VIN.encode("ascii")
        if item == 2:
            return OK, b"".join(e.to_bytes(4, "big") for e in ECUS)
        if item in (3, 4) and ecu not in ECUS:
            return REPLY_TIMEOUT, b""
        if item == 3:
            return OK, ECU_PARTS[ecu].encode("ascii")
        if item == 4:
            return OK, b"".join(c.to_bytes(2, "big") for c in self.codes(STORED_DTCS, (ecu,)))
        return UNKNOWN_ERROR, b""

    def segment_spacing(self, p):
        if len(p) != 4 or p[1] != 0x01:
            return nak(0x4D, NAK_ERROR_IN_PARAMETER)
        self.segments = (p[2], p[3])
        return bytes([0xCD])


def write_all(data):
    while data:
        data = data[os.write(1, data):]


def main():
    unit = Unit()
    trace = open(os.environ["ZENTAZO_LOG"], "a", buffering=1) if os.environ.get("ZENTAZO_LOG") else None
    buffer = bytearray()
    last = time.monotonic()
    while True:
        ready, _, _ = select.select([0], [], [], INTERBYTE_TIMEOUT if buffer else None)
        if not ready:
            buffer.clear()  # a partial frame the host gave up on
            continue
        data = os.read(0, 8192)
        if not data:
            return
        now = time.monotonic()
        if now - last > INTERBYTE_TIMEOUT:
            buffer.clear()
        last = now
        buffer += data
        while len(buffer) >= 2:
            if buffer[0] != 0x80 and buffer[0] & 0xE0 != 0xA0:
                del buffer[0]
                continue
            size = ((buffer[0] & 0x1F) << 8 | buffer[1]) + 4
            if len(buffer) < size:
                break
            request = bytes(buffer[:size])
            if rules.crc16(request[:-2]) != request[-2:]:
                del buffer[:size]
                write_all(frame(nak(request[2] if size > 4 else 0, NAK_CRC_ERROR)))
                continue
            del buffer[:size]
            payload = request[2:-2]
            reply = unit.handle(payload)
            if trace:
                trace.write(f"{time.strftime('%H:%M:%S')} RX {payload.hex(' ')} TX {reply.hex(' ') if reply is not None else '-'}\n")
            if reply is not None:
                write_all(frame(reply))


if __name__ == "__main__":
    log(f"unit {SERIAL} running firmware 1.7 from partition 1")
    try:
        main()
    except (KeyboardInterrupt, BrokenPipeError):
        pass
