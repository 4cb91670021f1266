"""Rules the ZENTAZO unit stand-in (stubs/device/zentazo.py) and the cloud stand-in
(stubs/cloud/cloud.py) share, as a real unit and its maker's cloud would share their keys.

- the firmware service authentication key a unit gives for "customer;apiKey" (command 0x14),
  and the unlock key the cloud derives from it (command 0x15 accepts only that one);
- the config/script service key a unit gives for "customer;key;vin;serial;..." (command 0x45);
- the firmware image layout: a 14-byte header (file version, version, revision, key x3, CRC hi/lo,
  total blocks LE2, record size LE2, transmitted blocks LE2) and the blocks, whose first two body
  bytes are the version the unit reports once it runs that image.
"""
import hashlib
import hmac

SECRET = b"zentazo-stand-in-shared-secret"
RECORD_SIZE = 128


def crc16(data):
    """The unit's CRC (reflected, polynomial 0x8408, start 0xFFFF, complemented), returned as the
    two bytes in the order they travel: the complement's low byte first."""
    result = 0xFFFF
    for byte in data:
        for _ in range(8):
            if (result ^ byte) & 1:
                result = (result >> 1) ^ 0x8408
            else:
                result >>= 1
            byte >>= 1
    result = ~result & 0xFFFF
    return bytes([result & 0xFF, result >> 8])


def _tag(*parts, size=8):
    return hmac.new(SECRET, b"|".join(parts), hashlib.sha256).digest()[:size]


def auth_key(serial, customer, api_key):
    """Firmware service authentication key: b"serial;customer;" + a tag that binds the API key."""
    head = f"{serial};{customer};".encode()
    return head + _tag(b"auth", head, api_key.encode())


def parse_auth_key(key):
    """-> (serial, customer, tag) or None."""
    parts = key.split(b";", 2)
    if len(parts) != 3:
        return None
    return parts[0].decode(errors="replace"), parts[1].decode(errors="replace"), parts[2]


def auth_key_valid(key, api_key):
    parsed = parse_auth_key(key)
    if parsed is None:
        return False
    serial, customer, tag = parsed
    return hmac.compare_digest(auth_key(serial, customer, api_key), key)


def unlock_key(auth):
    """The unlock key for open programming (0x15), derived from the unit's authentication key."""
    return _tag(b"unlock", auth, size=16)


def config_key(customer, api_key, vin, serial):
    """Config/script service key: b"customer;vin;serial;" + a tag that binds the API key."""
    head = f"{customer};{vin};{serial};".encode()
    return head + _tag(b"config", head, api_key.encode())


def parse_config_key(key):
    """-> (customer, vin, serial, tag) or None."""
    parts = key.split(b";", 3)
    if len(parts) != 4:
        return None
    return parts[0].decode(errors="replace"), parts[1].decode(errors="replace"), parts[2].decode(errors="replace"), parts[3]


def config_key_valid(key, api_key):
    parsed = parse_config_key(key)
    if parsed is None:
        return False
    customer, vin, serial, _ = parsed
    return hmac.compare_digest(config_key(customer, api_key, vin, serial), key)


def firmware_key(major, minor):
    return _tag(b"firmware", bytes([major, minor]), size=3)


def firmware_blocks(major, minor, count):
    """The image body: count blocks of RECORD_SIZE bytes, the version in the first two bytes."""
    body = bytearray([major, minor])
    seed = bytes([major, minor])
    while len(body) < count * RECORD_SIZE:
        seed = hashlib.sha256(seed).digest()
        body += seed
    body = bytes(body[:count * RECORD_SIZE])
    return [body[i:i + RECORD_SIZE] for i in range(0, len(body), RECORD_SIZE)]


def firmware_header(major, minor, total, transmitted, crc):
    return (bytes([1, major, minor]) + firmware_key(major, minor) + crc
            + total.to_bytes(2, "little") + RECORD_SIZE.to_bytes(2, "little") + transmitted.to_bytes(2, "little"))


def firmware_image(major, minor, count, first=0, number=None):
    """Header + blocks[first:first+number]; key and CRC always describe the whole image."""
    blocks = firmware_blocks(major, minor, count)
    crc = crc16(b"".join(blocks))
    chunk = blocks[first:first + number] if number is not None else blocks
    return firmware_header(major, minor, count, len(chunk), crc) + b"".join(chunk)
