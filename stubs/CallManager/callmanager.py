#!/usr/bin/env python3
"""Stand-in for a call manager (a server that commands other machines: not rebuilt here).

Answers on one address what 001_AVVID sends, from the small database in data.sql (SQLite):
  AXL SOAP   POST /CCMApi/AXL/V1/soapisapi.dll (http :80) and /axl/ (https :8443):
             executeSQLQuery (the query runs against the database), executeSQLUpdate,
             doDeviceReset (counts a reset on the device)
  CME        POST /ISApi/AXL/V1/soapisapi.is (form field XML): ISgetDevice, ISexecCLI "no ephone-dn N"
  RIS        POST /Soap/astsvc.dll (http) and /realtimeservice/services/RisPort (https):
             SelectCmDevice, with each node's StateInfo so that an unchanged node answers NoChange
  CCMUser    GET /CCMUser/getallips.asp?deviceNameSuffix=X (https :443)   -> name,ip~name,ip~
  reports    GET /CCMAdmin/reports/devicelistx.asp[?GetChanged=1]
Every request needs Basic authentication with the given user and password. The https
certificate is made at start (openssl); the client trusts any.
Usage: callmanager.py <address> <user> <password>
"""
import base64, hashlib, os, re, sqlite3, ssl, subprocess, sys, tempfile, threading, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape, unescape

ENVELOPE = ('<?xml version="1.0" encoding="UTF-8"?><SOAP-ENV:Envelope xmlns:SOAP-ENV='
            '"http://schemas.xmlsoap.org/soap/envelope/"><SOAP-ENV:Body>%s</SOAP-ENV:Body></SOAP-ENV:Envelope>')


class Fault(Exception):
    pass


class CallManager:
    def __init__(self, data_file):
        self.db = sqlite3.connect(":memory:", check_same_thread=False)
        self.db.executescript(open(data_file).read())
        self.lock = threading.Lock()
        self.listed = {}

    def query(self, sql, args=()):
        with self.lock:
            try:
                cursor = self.db.execute(sql, args)
                self.db.commit()
            except sqlite3.Error as e:
                raise Fault(str(e))
            return [d[0].lower() for d in cursor.description or []], cursor.fetchall(), cursor.rowcount

    def axl(self, body):
        method = re.search(r"<\w+:(\w+)", body).group(1)
        if method in ("executeSQLQuery", "executeSQLUpdate"):
            sql = unescape(re.search(r"<sql>(.*?)</sql>", body, re.S).group(1))
            if (method == "executeSQLQuery") != sql.lstrip().lower().startswith("select"):
                raise Fault("%s cannot run: %s" % (method, sql))
            names, rows, count = self.query(sql)
            if method == "executeSQLUpdate":
                result = "<rowsUpdated>%d</rowsUpdated>" % count
            else:
                result = "".join("<row>%s</row>" % "".join(
                    "<%s>%s</%s>" % (n, "" if v is None else escape(str(v)), n) for n, v in zip(names, row)) for row in rows)
        elif method == "doDeviceReset":
            name = re.search(r"<deviceName>(.*?)</deviceName>", body).group(1)
            hard = re.search(r"<isHardReset>(.*?)</isHardReset>", body).group(1) == "true"
            if self.query("update device set resets = resets + 1, lastreset = ? where name = ?",
                          ("hard" if hard else "soft", name))[2] == 0:
                raise Fault("Device not found: " + name)
            result = self.query("select pkid from device where name = ?", (name,))[1][0][0]
        else:
            raise Fault("Unknown request " + method)
        return ENVELOPE % ('<axl:%sResponse xmlns:axl="http://www.cisco.com/AXL/API" sequence="1234"><return>%s</return>'
                           '</axl:%sResponse>' % (method, result, method))

    def cme(self, body):
        if "ISgetDevice" in body:
            devices = []
            for pkid, tag, name, desc, model, ip in self.query(
                    "select pkid, ctiid, d.name, description, t.name, ipaddress from device d "
                    "join ephonetype t on t.tkmodel = d.tkmodel order by ctiid")[1]:
                lines = "".join("<ISKeyDN><ISKeyID>%s</ISKeyID><ISDNID>%s</ISDNID><ISDN>%s</ISDN></ISKeyDN>" % line
                                for line in self.query("select m.numplanindex, n.extid, n.dnorpattern from devicenumplanmap m "
                                                       "join numplan n on n.pkid = m.fknumplan where m.fkdevice = ? "
                                                       "order by m.numplanindex", (pkid,))[1])
                devices.append("<ISDevice><ISDevID>%s</ISDevID><ISDevName>%s</ISDevName><ISDevDesc>%s</ISDevDesc>"
                               "<ISDevType>%s</ISDevType><ISDevIP>%s</ISDevIP>%s</ISDevice>"
                               % (tag, name, escape(desc or ""), model, ip or "UNKNOWN", lines))
            return ENVELOPE % ("<response>%s</response>" % "".join(devices))
        cli = re.search(r"<CLI>no ephone-dn (\d+)</CLI>", body)
        if cli:
            ext = int(cli.group(1))
            self.query("delete from devicenumplanmap where fknumplan in (select pkid from numplan where extid = ?)", (ext,))
            if self.query("delete from numplan where extid = ?", (ext,))[2] == 0:
                raise Fault("ephone-dn %d does not exist" % ext)
            return ENVELOPE % "<response><ISexecCLI>ok</ISexecCLI></response>"
        raise Fault("Unknown CME request")

    def ris(self, body, ver5):
        names = [n.upper() for n in re.findall(r"<Item xsi:type='xsd:string'>(.*?)</Item>", body)]
        asked = unescape(re.search(r"<StateInfo[^>]*?(?:/>|>(.*?)</StateInfo>)", body, re.S).group(1) or "").replace("&quot;", '"')
        node_tag, device_tag = ("item", "item") if ver5 else ("CmNode", "CmDevice")
        nodes, state = [], []
        for (node,) in self.query("select name from callmanager order by name")[1]:
            devices = self.query("select name, ipaddress, status from device where node = ? and status = 'Registered' "
                                 "order by name", (node,))[1]
            state_id = int(hashlib.md5(repr(devices).encode()).hexdigest()[:8], 16)
            node_state = '<Node Name="%s" StateId="%d"/>' % (node, state_id)
            state.append(node_state)
            unchanged = node_state in asked
            found = "" if unchanged else "".join(
                "<%s><Name>%s</Name><IpAddress>%s</IpAddress><Status>%s</Status><TimeStamp>%d</TimeStamp></%s>"
                % (device_tag, name, ip, status, state_id % 100000, device_tag) for name, ip, status in devices if name in names)
            nodes.append("<%s><ReturnCode>Ok</ReturnCode><Name>%s</Name><NoChange>%s</NoChange><CmDevices>%s</CmDevices></%s>"
                         % (node_tag, node, "true" if unchanged else "false", found, node_tag))
        return ENVELOPE % ('<ns1:SelectCmDeviceResponse xmlns:ns1="http://schemas.cisco.com/ast/soap/"><SelectCmDeviceResult>'
                           '<CmNodes>%s</CmNodes></SelectCmDeviceResult><StateInfo>%s</StateInfo></ns1:SelectCmDeviceResponse>'
                           % ("".join(nodes), escape("<StateInfo>%s</StateInfo>" % "".join(state))))

    def getallips(self, suffix):
        rows = self.query("select name, ipaddress from device where ipaddress is not null and upper(name) like ?",
                          ("%" + suffix.upper(),))[1]
        return "".join("%s,%s~" % row for row in rows)

    def devicelistx(self, changed_only):
        rows = self.query("select name, ifnull(ipaddress, '') from device order by name")[1]
        listed = [(n, ip) for n, ip in rows if not changed_only or self.listed.get(n) != ip]
        self.listed = dict(rows)
        return "<DeviceList>%s</DeviceList>" % "".join("<Device Name='%s' IpAddress='%s'/>" % row for row in listed)


def handler(cm, credentials):
    class Handler(BaseHTTPRequestHandler):
        def answer(self, code, text, content_type="text/xml"):
            data = text.encode()
            self.send_response(code)
            self.send_header("Content-Type", content_type + "; charset=utf-8")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def authorized(self):
            if self.headers.get("Authorization") == "Basic " + credentials:
                return True
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="callmanager"')
            self.send_header("Content-Length", "0")
            self.end_headers()
            return False

        def do_GET(self):
            if not self.authorized():
                return
            url = urllib.parse.urlparse(self.path)
            query = urllib.parse.parse_qs(url.query)
            if url.path == "/CCMUser/getallips.asp":
                self.answer(200, cm.getallips(query.get("deviceNameSuffix", [""])[0]), "text/plain")
            elif url.path == "/CCMAdmin/reports/devicelistx.asp":
                self.answer(200, cm.devicelistx("GetChanged" in query))
            else:
                self.answer(404, "HTTP 404 - File not found", "text/plain")

        def do_POST(self):
            if not self.authorized():
                return
            body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode()
            try:
                if self.path in ("/CCMApi/AXL/V1/soapisapi.dll", "/axl/"):
                    self.answer(200, cm.axl(body))
                elif self.path == "/ISApi/AXL/V1/soapisapi.is":
                    self.answer(200, cm.cme(urllib.parse.parse_qs(body)["XML"][0]))
                elif self.path in ("/Soap/astsvc.dll", "/realtimeservice/services/RisPort"):
                    self.answer(200, cm.ris(body, self.path.startswith("/realtime")))
                else:
                    self.answer(404, "HTTP 404 - File not found", "text/plain")
            except (Fault, AttributeError, KeyError) as e:
                self.answer(500, ENVELOPE % ("<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>%s"
                                             "</faultstring></SOAP-ENV:Fault>" % escape(str(e))))

        def log_message(self, *args):
            pass
    return Handler


def main():
    address, user, password = sys.argv[1:4]
    cm = CallManager(os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.sql"))
    h = handler(cm, base64.b64encode(("%s:%s" % (user, password)).encode()).decode())
    folder = tempfile.mkdtemp()
    cert, key = os.path.join(folder, "cert.pem"), os.path.join(folder, "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", key, "-out", cert,
                    "-days", "2", "-subj", "/CN=callmanager"], check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    for port in (443, 8443):
        secure = ThreadingHTTPServer((address, port), h)
        secure.socket = context.wrap_socket(secure.socket, server_side=True)
        threading.Thread(target=secure.serve_forever, daemon=True).start()
    print("call manager at %s (http 80, https 443 and 8443)" % address, flush=True)
    ThreadingHTTPServer((address, 80), h).serve_forever()


if __name__ == "__main__":
    main()
