"""Stand-in for the ZENTAZO maker's web services, which cannot be reached here: the NC-1701
firmware service (used by the CLI NC1701Cli and the app's firmware tab) and the telematics cloud
of the ElvoVel app (config files, verification, parameter descriptions, app version, scripts).

    python3 stubs/cloud/cloud.py [port]      # serves on 127.0.0.1, port 8765 by default

Answers are computed per request from the request and the data files in data/ (accounts, firmware
releases, parameters, service settings); keys are checked with the rules in stubs/zentazo_rules.py.
Wrong credentials or a key that does not verify answer 401 {"Message": ...}. Requests are logged
on stderr when it is a terminal, or to the file named by the environment variable CLOUD_LOG.

FIRMWARE (POST v1/NC1701Firmware/...): ListVersions lists the releases of firmware.json a customer
  sees (private ones, AvailableVersion 0, only for the customers named), oldest first; FirmwareKey
  is the version as the app's hex "MMmm" (the app compares the last key with the unit's version),
  with "-n" for an earlier release of the same version. The unit's auth key (0x14, Base64) must
  verify with the customer's API key. GenerateUnlockCode -> {status 1, message, data: URL-encoded
  Base64 of zentazo_rules.unlock_key}. Images are zentazo_rules.firmware_image with the release's
  block count; DownloadFirmware (and a block download without firmwareKey) takes the newest public
  non-beta release; DownloadFirmwareBlock counts blocks from 1 (firstChunk 1 = first block).

CONFIG FILE (POST /v2/VehicleConfigFile/GetFile -> {message, data, status 1}; data = 11-byte
header + body):
  header  [0] format version 1
          [1] demo flag: 1 demo, 0 licensed
          [2] time limit in hours (demo: DemoHours of service.json, 24; licensed: 255 = none)
          [3] parameter count N
          [4..7] serial tag: first 4 bytes of SHA-256 of the unit serial (ASCII)
          [8..10] reserved, 0
  body    N x 8 bytes: parameter id LE2, max timeout in ms LE2, raw-value seed LE4 (unsigned; the
          raw value the unit reports for it, which the unit may vary a little)
  A demo file carries the parameters marked "demo" in parameters.json. A licensed file costs one
  credit; the accounts have none (billing: unpaid), so it is refused with HTTP 200
  {data: null, status: 0, message}.

VERIFICATION (POST /v1/VehicleConfigFile/Verify, Data = Base64):
  the unit's 40 09 reply is C0 09 + CRC16(header + body) (2 bytes, zentazo_rules.crc16 order) + the
  11-byte header of the stored file; Data may carry the C0 09 prefix (the app uploads the whole
  reply) or not. 200 when it matches the last file sent to that unit (serial from the key), 400 on
  a mismatch, 404 when no file was sent to that unit.

SCRIPTS (GetScript -> the app runs 4B 01 + script on the unit -> ProcessScript with the reply):
  script  [script type (1 ident, 2 DTC), step, request count n, n x (item, ECU id BE4)]
          items: 01 VIN, 02 ECU list, 03 ECU part number of ECU id, 04 DTCs of ECU id
          (ECU id FFFFFFFF = every ECU: one reply record per ECU); ECU id 0 for 01 and 02
  reply   [CB, script type, step, records...]; record = [item, ECU id BE4, status (0 = read,
          else failed, e.g. an ErrorCodesEnum value), length, data x length]; data: VIN and part
          number ASCII, ECU list 4-byte BE ids, DTCs (hi, lo) per code as in the 46 04 reply
  ident:  step 1 asks 01 + 02; when ECUs are listed, Status 2 + a step-2 script asking 03 for each
          ECU; the step-2 reply (or a step-1 reply listing none) ends it with Status 1.
  DTC:    one step asking 01 + 04/FFFFFFFF; Status 1 and the decoded codes are stored per VIN.
  Status: 0 Rejected (no execution in progress, malformed reply, wrong type/step, VIN read from the
          vehicle differs from the request's VIN), 1 Accepted, 2 a script to run next: the
          follow-up, or FailedIntrusive (a record's status is not 0) with the same script again.
  GetLatestDTCResults answers the JSON object {"VIN", "IMEI", "Processed" (UTC ISO 8601),
  "DTCCount", "ECUs": [{"ECU": "0x7E8", "DTCCount", "DTCs": [{"Code": "P0301", "Raw": "0301"}]}]}.
"""
import base64
import hashlib
import json
import os
import sys
import threading
from datetime import datetime, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import quote, unquote_plus

sys.dont_write_bytecode = True
sys.path.insert(0, os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
import zentazo_rules as rules  # noqa: E402

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")
DENIED = {"Message": "Authorization has been denied for this request."}
ALL_ECUS = 0xFFFFFFFF
DTC_LETTERS = "PCBU"


def load(name):
    with open(os.path.join(DATA, name), encoding="utf-8") as f:
        return json.load(f)


ACCOUNTS = {a["CustomerId"]: a for a in load("accounts.json")}
FIRMWARE = load("firmware.json")
PARAMETERS = load("parameters.json")
SERVICE = load("service.json")

lock = threading.Lock()
sent_files = {}     # (customer, serial) -> config file bytes last sent to that unit
executions = {}     # IMEI -> script execution in progress
dtc_results = {}    # (customer, VIN) -> last DTC results (dict)


class Reply(Exception):
    def __init__(self, status, payload):
        super().__init__(status)
        self.status, self.payload = status, payload


def field(body, name, default=None):
    """Case-insensitive JSON field, as the maker's service binds them."""
    for key, value in (body or {}).items():
        if key.lower() == name.lower():
            return value
    return default


def account(customer, api_key):
    acc = ACCOUNTS.get(str(customer or ""))
    if acc is None or acc["APIKey"] != api_key:
        raise Reply(401, DENIED)
    return acc


def credentials(body):
    return account(field(body, "CustomerId"), field(body, "APIKey"))


def b64decode(text):
    try:
        return base64.b64decode(text or "", validate=True)
    except ValueError:
        raise Reply(400, {"Message": "The key or data is not valid Base64."})


def unit_auth_key(b64):
    """Firmware service key from a unit (0x14) -> (account, serial, key bytes)."""
    key = b64decode(b64)
    parsed = rules.parse_auth_key(key)
    acc = ACCOUNTS.get(parsed[1]) if parsed else None
    if acc is None or not rules.auth_key_valid(key, acc["APIKey"]):
        raise Reply(401, DENIED)
    return acc, parsed[0], key


def unit_config_key(b64):
    """Config/script service key from a unit (0x45) -> (account, vin, serial)."""
    key = b64decode(b64)
    parsed = rules.parse_config_key(key)
    acc = ACCOUNTS.get(parsed[0]) if parsed else None
    if acc is None or not rules.config_key_valid(key, acc["APIKey"]):
        raise Reply(401, DENIED)
    return acc, parsed[1], parsed[2]


def form_value(raw):
    """A form body "=<url-encoded value>" (empty field name) -> the value."""
    text = raw.decode("utf-8")
    if not text.startswith("="):
        raise Reply(400, {"Message": "Expected a form body '=<value>'."})
    return unquote_plus(text[1:])


# ---- firmware service ------------------------------------------------------------------------

def version_of(item):
    return tuple(int(x) for x in item["Version"].split("."))


def releases(acc):
    """The releases this customer sees (private ones only for the customers named), oldest first,
    so the last one is the newest (the app takes the last as the newest)."""
    seen = [r for r in FIRMWARE if "Customers" not in r or acc["CustomerId"] in r["Customers"]]
    return sorted(seen, key=lambda r: (version_of(r), r["DateReleased"]))


def release(acc, firmware_key):
    """The release with that key, or with none given the newest public non-beta one."""
    candidates = releases(acc)
    if firmware_key:
        found = [r for r in candidates if r["FirmwareKey"] == firmware_key]
    else:
        found = [r for r in candidates if r["AvailableVersion"] and not r["BetaVersion"]][-1:]
    if not found:
        raise Reply(404, {"Message": f"Firmware '{firmware_key}' is not available to this customer."})
    return found[0]


def image(item, first=0, number=None):
    major, minor = version_of(item)
    data = rules.firmware_image(major, minor, item["Blocks"], first, number)
    return base64.b64encode(data).decode()


def list_versions(body, raw):
    keys = ("FirmwareKey", "Version", "DateReleased", "BetaVersion", "AvailableVersion")
    return 200, [{k: r[k] for k in keys} for r in releases(credentials(body))]


def generate_unlock_code(body, raw):
    acc, serial, key = unit_auth_key(form_value(raw))
    unlock = base64.b64encode(rules.unlock_key(key)).decode()
    return 200, {"status": 1, "message": f"Unlock code generated for unit {serial}.", "data": quote(unlock, safe="")}


def download_firmware(body, raw):
    acc, _, _ = unit_auth_key(form_value(raw))
    return 200, image(release(acc, None))


def download_firmware_specific(body, raw):
    acc, _, _ = unit_auth_key(field(body, "key"))
    return 200, image(release(acc, field(body, "firmwareKey")))


def download_firmware_block(body, raw):
    acc, _, _ = unit_auth_key(field(body, "key"))
    item = release(acc, field(body, "firmwareKey"))
    first, number = int(field(body, "firstChunk", 0)), int(field(body, "numChunks", 0))
    if first < 1 or number < 1 or first > item["Blocks"]:
        raise Reply(400, {"Message": f"Blocks are numbered 1..{item['Blocks']}; numChunks must be at least 1."})
    return 200, image(item, first - 1, number)


# ---- config files ----------------------------------------------------------------------------

def config_file(vin, serial):
    """The demo file of the unit (licensed files are refused)."""
    params = [p for p in PARAMETERS if p["demo"]]
    hours = SERVICE["DemoHours"]
    header = bytes([1, 1, hours, len(params)]) + hashlib.sha256(serial.encode()).digest()[:4] + bytes(3)
    body = b""
    for p in params:
        spread = p["rawMax"] - p["rawMin"] + 1
        digest = hashlib.sha256(f"{vin}|{serial}|{p['id']}".encode()).digest()
        seed = p["rawMin"] + int.from_bytes(digest[:4], "little") % spread
        body += p["id"].to_bytes(2, "little") + p["maxTimeout"].to_bytes(2, "little") + seed.to_bytes(4, "little")
    return header + body, len(params), hours


def get_file(body, raw):
    acc, vin, serial = unit_config_key(field(body, "Key"))
    demo = bool(field(body, "IsDemo", True))
    customer = acc["CustomerId"]
    if not demo:
        return 200, {"message": f"Licensed config file refused: billing reports account {customer} unpaid "
                                "(no licence credit left).", "data": None, "status": 0}
    with lock:
        data, count, hours = config_file(vin, serial)
        sent_files[(customer, serial)] = data
    return 200, {"message": f"Demo config file ({hours} h) for VIN {vin}, unit {serial}: {count} parameters.",
                 "data": base64.b64encode(data).decode(), "status": 1}


def verify(body, raw):
    acc, _, serial = unit_config_key(field(body, "Key"))
    data = b64decode(field(body, "Data"))
    if len(data) == 15 and data[:2] == b"\xC0\x09":
        data = data[2:]
    with lock:
        sent = sent_files.get((acc["CustomerId"], serial))
    if sent is None:
        raise Reply(404, {"Message": f"No config file was sent to unit {serial}."})
    if data != rules.crc16(sent) + sent[:11]:
        raise Reply(400, {"Message": f"Verification data does not match the config file sent to unit {serial}."})
    return 200, {"Message": f"Config file of unit {serial} verified."}


def get_descriptions(body, raw):
    credentials(body)
    keys = ("id", "description", "unitId", "unitReference", "scalingFactor", "scalingInfo")
    return 200, [{k: p[k] for k in keys} for p in PARAMETERS]


def get_version(body, raw):
    credentials(body)
    return 200, SERVICE["ElvoVelVersion"]


# ---- scripts ---------------------------------------------------------------------------------

def script(kind, step, requests):
    out = bytes([kind, step, len(requests)])
    for item, ecu in requests:
        out += bytes([item]) + ecu.to_bytes(4, "big")
    return base64.b64encode(out).decode()


def parse_reply(data):
    """[CB, type, step, records...] -> (type, step, [(item, ecu, status, bytes)]) or None."""
    if len(data) < 3 or data[0] != 0xCB:
        return None
    records, i = [], 3
    while i < len(data):
        if i + 7 > len(data) or i + 7 + data[i + 6] > len(data):
            return None
        length = data[i + 6]
        records.append((data[i], int.from_bytes(data[i + 1:i + 5], "big"), data[i + 5], data[i + 7:i + 7 + length]))
        i += 7 + length
    return data[1], data[2], records


def dtc_code(hi, lo):
    value = hi << 8 | lo
    return {"Code": DTC_LETTERS[value >> 14] + f"{value & 0x3FFF:04X}", "Raw": f"{value:04X}"}


def get_script(body, raw):
    acc, vin, serial = unit_config_key(field(body, "Key"))
    kind = int(field(body, "ScriptType", 0))
    if kind not in (1, 2):
        return 200, {"Status": 0, "Message": f"Unknown script type {kind}.", "Script": None}
    imei = field(body, "IMEI") or serial
    requests = [(1, 0), (2, 0)] if kind == 1 else [(1, 0), (4, ALL_ECUS)]
    name = "Ident" if kind == 1 else "DTC"
    with lock:
        executions[imei] = {"customer": acc["CustomerId"], "type": kind, "step": 1, "script": script(kind, 1, requests)}
        return 200, {"Status": 1, "Message": f"{name} script, step 1, for VIN {vin}.", "Script": executions[imei]["script"]}


def reset_execution(body, raw):
    acc, _, serial = unit_config_key(field(body, "Key"))
    with lock:
        found = executions.pop(field(body, "IMEI") or serial, None)
    return 200, {"Status": 1, "Message": "Script execution reset." if found else "No script execution was in progress."}


def process_script(body, raw):
    acc = credentials(body)
    vin, imei = field(body, "VIN") or "", field(body, "IMEI") or ""
    reply = parse_reply(b64decode(field(body, "ReplyData")))
    with lock:
        run = executions.get(imei)
        if run is None or run["customer"] != acc["CustomerId"]:
            return 200, {"Status": 0, "Message": "Rejected: no script execution in progress for this unit.", "Script": None}

        def end(status, message):
            executions.pop(imei, None)
            return 200, {"Status": status, "Message": message, "Script": None}

        if reply is None:
            return end(0, "Rejected: the reply data is not a script reply.")
        kind, step, records = reply
        if (kind, step) != (run["type"], run["step"]):
            return end(0, f"Rejected: reply is for script {kind} step {step}, expected {run['type']} step {run['step']}.")
        failed = [r for r in records if r[2] != 0]
        if failed:
            return 200, {"Status": 2, "Message": f"Failed intrusive: item {failed[0][0]:02X} of ECU {failed[0][1]:X} "
                                                  f"failed with status {failed[0][2]}; execute the script again.",
                         "Script": run["script"]}
        read_vin = next((r[3].decode("ascii", "replace") for r in records if r[0] == 1), None)
        if read_vin is not None and read_vin.strip().upper() != vin.strip().upper():
            return end(0, f"Rejected: the vehicle reports VIN {read_vin}, not {vin}.")
        if kind == 1 and step == 1:
            ecus = [int.from_bytes(r[3][i:i + 4], "big") for r in records if r[0] == 2 for i in range(0, len(r[3]) - 3, 4)]
            if ecus:
                run["step"], run["script"] = 2, script(1, 2, [(3, e) for e in ecus])
                return 200, {"Status": 2, "Message": f"{len(ecus)} ECUs found: follow-up script reads their part numbers.",
                             "Script": run["script"]}
        if kind == 1:
            parts = [f"0x{r[1]:X}={r[3].decode('ascii', 'replace')}" for r in records if r[0] == 3]
            return end(1, f"Vehicle {vin} identified; ECUs: {', '.join(parts) or 'none'}.")
        ecus = [{"ECU": f"0x{r[1]:X}", "DTCCount": len(r[3]) // 2,
                 "DTCs": [dtc_code(r[3][i], r[3][i + 1]) for i in range(0, len(r[3]) - 1, 2)]} for r in records if r[0] == 4]
        total = sum(e["DTCCount"] for e in ecus)
        dtc_results[(acc["CustomerId"], vin.strip().upper())] = {
            "VIN": vin, "IMEI": imei, "Processed": datetime.now(timezone.utc).strftime("%Y-%m-%dT%H:%M:%SZ"),
            "DTCCount": total, "ECUs": ecus}
        return end(1, f"DTC scan of {vin}: {total} DTCs on {len(ecus)} ECUs.")


def latest_dtc_results(body, raw):
    acc = credentials(body)
    vin = (field(body, "VIN") or "").strip().upper()
    with lock:
        result = dtc_results.get((acc["CustomerId"], vin))
    if result is None:
        raise Reply(404, {"Message": f"No DTC results for VIN {vin}."})
    return 200, result


ROUTES = {
    "/v1/nc1701firmware/listversions": list_versions,
    "/v1/nc1701firmware/generateunlockcode": generate_unlock_code,
    "/v1/nc1701firmware/downloadfirmware": download_firmware,
    "/v1/nc1701firmware/downloadfirmwarespecific": download_firmware_specific,
    "/v1/nc1701firmware/downloadfirmwareblock": download_firmware_block,
    "/v2/vehicleconfigfile/getfile": get_file,
    "/v1/vehicleconfigfile/verify": verify,
    "/v1/vehicleconfigfile/getdescriptions": get_descriptions,
    "/v1/vehicleconfigfile/getelvovelversion": get_version,
    "/v1/telematicsscripts/getscript": get_script,
    "/v1/telematicsscripts/resetexecution": reset_execution,
    "/v1/telematicsscripts/processscript": process_script,
    "/v1/telematicsscripts/getlatestdtcresults": latest_dtc_results,
}


def log(line):
    """To the file named by CLOUD_LOG, else to stderr only when it is a terminal: a pipe that nobody
    reads (as when a test host starts the server) would fill up and stall the server, or break once
    its reader is gone."""
    try:
        if os.environ.get("CLOUD_LOG"):
            with open(os.environ["CLOUD_LOG"], "a", encoding="utf-8") as f:
                f.write(f"cloud: {line}\n")
        elif sys.stderr.isatty():
            sys.stderr.write(f"cloud: {line}\n")
    except (OSError, ValueError):
        pass


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def read_body(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    while self.rfile.readline() not in (b"\r\n", b"\n", b""):
                        pass
                    return data
                data += self.rfile.read(size)
                self.rfile.readline()
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def do_POST(self):
        raw = self.read_body()
        route = ROUTES.get(self.path.split("?")[0].rstrip("/").lower())
        try:
            if route is None:
                raise Reply(404, {"Message": f"No HTTP resource was found that matches the request URI '{self.path}'."})
            body = None
            if "json" in self.headers.get("Content-Type", ""):
                try:
                    body = json.loads(raw.decode("utf-8-sig") or "null")
                except ValueError:
                    raise Reply(400, {"Message": "The request body is not valid JSON."})
                if not isinstance(body, dict):
                    raise Reply(400, {"Message": "A JSON object was expected."})
            status, payload = route(body, raw)
        except Reply as reply:
            status, payload = reply.status, reply.payload
        except Exception as error:  # a fault here must not kill the server
            log(f"fault in {self.path}: {error!r}")
            status, payload = 500, {"Message": f"An error has occurred: {error!r}"}
        self.send(status, payload)

    def do_GET(self):
        self.send(405, {"Message": "The requested resource does not support http method 'GET'."})

    def send(self, status, payload):
        data = json.dumps(payload).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        log(fmt % args)


class Server(ThreadingHTTPServer):
    daemon_threads = True

    def handle_error(self, request, client_address):
        log(f"connection {client_address} failed: {sys.exc_info()[1]!r}")


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = Server(("127.0.0.1", port), Handler)
    log(f"cloud stand-in on http://127.0.0.1:{port}/")
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
