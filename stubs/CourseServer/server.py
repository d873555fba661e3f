#!/usr/bin/env python3
# Stand-in for the vendor's course and sign-in server (www.vendor.example/bfq.ashx, netTest.aspx) and its f4v video hosts.
# Every answer is computed from one data file (default: data.json beside this file; --data FILE), re-read when it changes.
# Usage: python3 server.py --port 8233 [--data FILE]   (listens on 127.0.0.1 only)
import argparse, base64, json, os, re, sys, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
CLIP = os.path.join(os.path.dirname(os.path.dirname(HERE)), "tests", "data", "clip.mp4")
VIDEO = re.compile(r"^/f4v/(.+)/(liuchang|gaoqing|chaoqing)\.mp4$", re.I)


def xor(b, key):
    return bytes(c ^ key[i % len(key)] for i, c in enumerate(b))


def de_md5(s):  # inverse of Encrypt.EnMD5: XOR with "dalsatec", lowercase hex
    return xor(bytes.fromhex(s), b"dalsatec").decode("utf-8")


def en_md5(s):
    return xor((s or "").encode("utf-8"), b"dalsatec").hex()


def de_fast(s):  # inverse of Encrypt.EnFast: XOR with "selleria", a check byte, Base64
    b = base64.b64decode(s, validate=True)
    if not b or b[-1] != (0x5A + sum(b[:-1])) & 255:
        raise ValueError("not an EnFast text")
    return xor(b[:-1], b"selleria").decode("utf-8")


def num(s, default=0):
    try:
        return int(s)
    except (TypeError, ValueError):
        return default


class Store:
    """The data file (re-read when its time or size changes) and what the server keeps: feedback messages."""

    def __init__(self, path, side, port):
        self.path, self.side, self.port = path, side, port
        self.lock = threading.Lock()
        self.stamp, self.data = None, None
        self.messages = []
        if side and os.path.exists(side):
            with open(side, encoding="utf-8") as f:
                self.messages = json.load(f)

    def get(self):
        with self.lock:
            st = os.stat(self.path)
            if (st.st_mtime_ns, st.st_size) != self.stamp:
                with open(self.path, encoding="utf-8-sig") as f:
                    self.data = json.load(f)
                self.stamp = (st.st_mtime_ns, st.st_size)
            return self.data

    def add_message(self, m):
        with self.lock:
            self.messages.append(m)
            if self.side:
                with open(self.side, "w", encoding="utf-8") as f:
                    json.dump(self.messages, f, ensure_ascii=False, indent=1)


class NotFound(Exception):
    """What the data doesn't hold (an unknown free-trial exam): answered 404 with its message."""


# ---- views computed from the data ----
def user_by_name(d, name):
    name = (name or "").strip().lower()
    return next((u for u in d.get("users", []) if u["name"].lower() == name), None) if name else None


def user_by_token(d, token):
    try:
        return user_by_name(d, de_md5(token or ""))
    except (ValueError, UnicodeDecodeError):
        return None


def klass(d, cid):
    return next((c for c in d.get("classes", []) if c["MyClassID"] == cid), None)


def children(d, c):
    ids = [num(x, -1) for x in str(c.get("ChildClassID") or "").split(",") if x.strip()]
    return [k for k in (klass(d, i) for i in ids) if k]


def teacher(d, tid):
    return next((t["Teacher"] for t in d.get("teachers", []) if t["tID"] == tid), "")


def videos(d, cid, tid=None):
    vs = [v for v in d.get("videos", []) if v["MyClassID"] == cid and (tid is None or v["tID"] == tid)]
    return sorted(vs, key=lambda v: (v.get("Orders", 1), v["ID"]))


def row(d, c):
    """A class as the server's class tables give it (bj items, bjz children, bjv rows)."""
    kids = children(d, c)
    vs = videos(d, c["MyClassID"], c.get("tID", 0))
    r = {k: c.get(k, 0) for k in ("MyClassID", "SameMyClassID", "oldClassid", "tID", "Yearth", "MultiVersion",
                                  "zhuheTF", "DownTF", "bgxyID", "bgInfoID", "CourseNum")}
    r.update(MyClassName=c.get("MyClassName", ""), AllTeacherID=str(c.get("AllTeacherID", "")),
             ChildClassID=str(c.get("ChildClassID", "")), ChildCount=len(kids), Teacher=teacher(d, c.get("tID", 0)),
             uploadNum=sum(row(d, k)["uploadNum"] for k in kids) if kids else len(vs),
             Up_dateTime=max([v.get("upTime", "") for v in vs] + [row(d, k)["Up_dateTime"] for k in kids], default=""))
    return r


def bj_list(d, classes):
    """classes: [(class id, dtBegin, yxq)] -> the bj answer, big classes with their children in bjz."""
    out = []
    for cid, begin, yxq in classes:
        c = klass(d, cid)
        if not c:
            continue
        r = dict(row(d, c), yxq=yxq, dtBegin=begin)
        if c.get("zhuheTF") == 1:
            r["bjz"] = [dict(row(d, k), yxq=yxq, dtBegin=begin) for k in children(d, c)]
        out.append(r)
    return {"Count": len(out), "bj": out}


def video(v, port):
    r = {k: v.get(k, 0) for k in ("ID", "DCourseID", "MyClassID", "Orders", "tID", "zjID", "isFree", "lianxi")}
    r.update(Subject=v.get("Subject", ""), upTime=v.get("upTime", ""),
             Url=v.get("Url", "").replace("//127.0.0.1:8233/", "//127.0.0.1:%d/" % port))
    return r


def video_list(d, cid, tid, oid, port):
    vs, typ = videos(d, cid, tid), 0
    if not vs and oid > 0:  # class still being recorded: the old class's videos stand in (type -1: "暂为2013版")
        vs, typ = videos(d, oid), -1
    zjs = [z for z in d.get("chapters", []) if any(v.get("zjID") == z["zjID"] for v in vs)]
    r = {"Count": len(vs), "type": typ}
    if zjs:
        r["zj"] = [{"zjID": z["zjID"], "zjName": z["zjName"],
                    "sp": [video(v, port) for v in vs if v.get("zjID") == z["zjID"]]} for z in zjs]
    else:
        r["sp"] = [video(v, port) for v in vs]
    return r


def answer(store, act, q):
    """act + query/form values -> JSON-able answer (or None for an unknown act)."""
    d = store.get()
    g = lambda k: (q.get(k) or [""])[0]
    if act == "bj":
        if g("u"):
            u = user_by_token(d, g("u"))
            return bj_list(d, [(p["MyClassID"], p.get("dtBegin", ""), p.get("yxq", "")) for p in (u or {}).get("classes", [])])
        ex = next((e for e in d.get("exams", []) if e["ClassID"] == num(g("ClassID"), -1)), None)
        if not ex:
            raise NotFound("没有 ClassID 为 %s 的免费体验考试" % g("ClassID"))
        return bj_list(d, [(i, ex.get("dtBegin", ""), ex.get("yxq", "")) for i in ex["classes"]])
    if act == "ls":
        return [{"tID": t["tID"], "Teacher": t["Teacher"]} for t in d.get("teachers", [])]
    if act == "bjv":
        c = klass(d, num(g("MyClassID"), -1))
        if not c:
            return []
        same = [o for o in d["classes"] if o is not c and o.get("SameMyClassID") == c.get("SameMyClassID")]
        return [row(d, o) for o in [c] + sorted(same, key=lambda o: -o.get("Yearth", 0))]
    if act == "vl":
        return video_list(d, num(g("MyClassID"), -1), num(g("tID")), num(g("oID")), store.port)
    if act == "lo":
        u = user_by_name(d, g("u"))
        if u and en_md5(u.get("password", "")) == g("m").lower():
            return {"S": 1, "msg": "登录成功", "u": u["name"]}
        return {"S": 0, "msg": "用户名或密码错误"}
    if act == "msg":
        return {"hdcodeLogin": (user_by_token(d, g("u")) or {}).get("hdcodeLogin") or ""}
    if act == "f":
        u = user_by_token(d, g("u"))
        return d.get("replies", {}).get(u["name"], {}) if u else {}
    if act in ("wa1", "wa2"):
        return d.get("commands", {}).get(act) or {}
    if act == "regChk":  # registration stand-in: never registers; the machine in val is the user's last login
        u = user_by_token(d, g("u"))
        if u and g("val"):  # kept in memory until the data file changes
            u["hdcodeLogin"] = json.loads(de_fast(g("val"))).get("hdcode")
        return {"S": 0}
    if act == "toSelleria":
        def dec(s):
            try:
                return de_fast(s)
            except (ValueError, UnicodeDecodeError):
                return s
        u = user_by_token(d, g("u"))
        store.add_message({"dt": time.strftime("%Y-%m-%d %H:%M:%S"), "u": u["name"] if u else g("u"),
                           "msg": dec(g("msg")), "link": dec(g("link"))})
        return {"S": 1}
    return None


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    store = None

    def send(self, code, body, ctype="application/json; charset=utf-8"):
        if not isinstance(body, bytes):
            body = json.dumps(body, ensure_ascii=False, separators=(",", ":")).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def handle_any(self, form):
        url = urlsplit(self.path)
        path, q = url.path, parse_qs(url.query, keep_blank_values=True)
        q.update(form)
        try:
            d = self.store.get()
            if path.lower() == "/bfq.ashx":
                act = (q.get("act") or [""])[0]
                if not act:
                    return self.send(200, {"S": 1, "msg": "233网校课程服务器（本地替身）运行中", "users": len(d.get("users", [])),
                                           "classes": len(d.get("classes", [])), "videos": len(d.get("videos", [])),
                                           "time": time.strftime("%Y-%m-%d %H:%M:%S")})
                r = answer(self.store, act, q)
                return self.send(200, r) if r is not None else self.send(400, {"S": 0, "msg": "unknown act " + act})
            if path.lower() == "/nettest.aspx":
                return self.send(200, {"is233": bool(d.get("is233", False))})
            m = VIDEO.match(path)
            if m and any(urlsplit(v.get("Url", "")).path.rsplit("/", 1)[0] == "/f4v/" + m.group(1) for v in d.get("videos", [])):
                return self.send_clip()
            self.send(404, {"S": 0, "msg": "not found"})
        except NotFound as e:
            self.send(404, {"S": 0, "msg": str(e)})
        except Exception as e:  # data file unreadable and the like
            self.send(500, {"S": 0, "msg": "%s: %s" % (type(e).__name__, e)})

    def send_clip(self):
        if not os.path.exists(CLIP):
            return self.send(404, {"S": 0, "msg": "missing " + CLIP})
        size = os.path.getsize(CLIP)
        start, end, code = 0, size - 1, 200
        m = re.match(r"bytes=(\d*)-(\d*)$", self.headers.get("Range", "").strip())
        if m and (m.group(1) or m.group(2)):
            if m.group(1):
                start = int(m.group(1))
                end = min(int(m.group(2)), size - 1) if m.group(2) else size - 1
            else:
                start = max(0, size - int(m.group(2)))
            if start > end:
                self.send_response(416)
                self.send_header("Content-Range", "bytes */%d" % size)
                self.send_header("Content-Length", "0")
                return self.end_headers()
            code = 206
        self.send_response(code)
        self.send_header("Content-Type", "video/mp4")
        self.send_header("Accept-Ranges", "bytes")
        self.send_header("Content-Length", str(end - start + 1))
        if code == 206:
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, end, size))
        self.end_headers()
        if self.command == "HEAD":
            return
        with open(CLIP, "rb") as f:
            f.seek(start)
            left = end - start + 1
            try:
                while left > 0:
                    chunk = f.read(min(65536, left))
                    if not chunk:
                        break
                    self.wfile.write(chunk)
                    left -= len(chunk)
            except (BrokenPipeError, ConnectionResetError):
                self.close_connection = True

    def do_GET(self):
        self.handle_any({})

    do_HEAD = do_GET

    def do_POST(self):
        body = self.rfile.read(num(self.headers.get("Content-Length")))
        self.handle_any(parse_qs(body.decode("utf-8", "replace"), keep_blank_values=True))


def main():
    ap = argparse.ArgumentParser(description="Stand-in for the vendor's course and sign-in server")
    ap.add_argument("--port", type=int, default=8233)
    ap.add_argument("--data", help="data file (default: data.json beside server.py); feedback is kept in <data>.messages.json")
    a = ap.parse_args()
    path = os.path.abspath(a.data or os.path.join(HERE, "data.json"))
    Handler.store = Store(path, os.path.splitext(path)[0] + ".messages.json" if a.data else None, a.port)
    Handler.store.get()
    srv = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    srv.daemon_threads = True
    print("course server stand-in on http://127.0.0.1:%d/bfq.ashx, data %s" % (a.port, path), file=sys.stderr, flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
