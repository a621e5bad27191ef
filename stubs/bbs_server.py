#!/usr/bin/env python3
"""Stand-in for the 2ch servers: a small working BBS on this machine.

Y2 asks fixed hosts (menu.2ch.net, boards on *.2ch.net / *.bbspink.com / *.machi.to,
find.2ch.net, the paid login host). It reaches this server through http_proxy, so requests come
proxy-style (absolute URI in the request line) and are answered by host and path.

Usage: bbs_server.py DATA_DIR [PORT]   (PORT 0 or none: a free port, printed on the first line)

DATA_DIR holds
  menu.txt                      category<TAB>http://host/board/<TAB>board name, one board a line
  moved.txt                     oldhost/board<TAB>newhost: boards that moved server
  HOST/BOARD/SETTING.TXT        BBS_NONAME_NAME=...
  HOST/BOARD/dat/KEY.dat        the threads, Shift_JIS: name<>mail<>date ID:x<>body<>title
  HOST/BOARD/kako/KEY.dat       threads that fell (dat落ち): their dat answers an HTML page
  HOST/BOARD/slow/KEY           threads whose whole dat comes as a slow line sends it: half its
                                first line, then the rest two seconds later
Posts are appended to the dat files.
"""
import email.utils
import gzip
import hashlib
import html
import os
import re
import sys
import time
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SJIS = "cp932"
DATA = ""
WEEK = "月火水木金土日"


def read_lines(name):
    path = os.path.join(DATA, name)
    if not os.path.exists(path):
        return []
    with open(path, encoding="utf-8") as f:
        return [l.rstrip("\n").split("\t") for l in f if l.strip()]


def moved_to(host, board):
    for old, new in read_lines("moved.txt"):
        if old == host + "/" + board:
            return new
    return None


def board_dir(host, board):
    return os.path.join(DATA, host, board)


def threads(host, board):
    """(key, title, posts, mtime) of every live thread of a board."""
    d = os.path.join(board_dir(host, board), "dat")
    if not os.path.isdir(d):
        return []
    result = []
    for name in os.listdir(d):
        if not name.endswith(".dat"):
            continue
        path = os.path.join(d, name)
        with open(path, "rb") as f:
            lines = f.read().decode(SJIS, "replace").splitlines()
        title = lines[0].split("<>")[4] if lines and len(lines[0].split("<>")) > 4 else ""
        result.append((name[:-4], title, len(lines), os.path.getmtime(path)))
    return result


def hidden_field(board):
    return "yuki", hashlib.md5(("hidden:" + board).encode()).hexdigest()[:8]


def cookie_value(board):
    return hashlib.md5(("cookie:" + board).encode()).hexdigest()[:8]


def page(title, body, extra=""):
    return ("<html><head><title>%s</title></head>\n<body>%s%s</body></html>\n" % (title, body, extra)).encode(SJIS)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"

    def log_message(self, fmt, *args):
        sys.stderr.write("%s\n" % (fmt % args))

    def target(self):
        u = urllib.parse.urlsplit(self.path)
        host = u.hostname or (self.headers.get("Host") or "").split(":")[0]
        return host, u.path, u.query

    def answer(self, status, body=b"", headers=(), compress=True):
        if compress and body and "gzip" in (self.headers.get("Accept-Encoding") or "") \
                and not self.headers.get("Range"):
            body = gzip.compress(body)
            headers = list(headers) + [("Content-Encoding", "gzip")]
        self.send_response(status)
        for k, v in headers:
            self.send_header(k, v)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    # ---- GET ----

    def do_GET(self):
        host, path, query = self.target()
        parts = [p for p in path.split("/") if p]
        if host == "menu.2ch.net" and path == "/bbsmenu.html":
            return self.bbsmenu()
        if host == "find.2ch.net":
            return self.find(urllib.parse.parse_qs(query, encoding="euc_jp"))
        if len(parts) >= 3 and parts[0] == "bbs" and parts[1] == "offlaw.cgi":
            return self.offlaw(host, parts[2], parts[3] if len(parts) > 3 else "",
                               parts[4] if len(parts) > 4 else "")
        if len(parts) == 1 and path.endswith("/"):
            return self.board_top(host, parts[0])
        if len(parts) == 2 and parts[1] == "subject.txt":
            return self.subject(host, parts[0])
        if len(parts) == 2 and parts[1] == "SETTING.TXT":
            return self.file(os.path.join(board_dir(host, parts[0]), "SETTING.TXT"))
        if len(parts) == 3 and parts[1] == "dat" and parts[2].endswith(".dat"):
            return self.dat(host, parts[0], parts[2][:-4])
        self.answer(404, page("404", "Not Found"))

    def bbsmenu(self):
        out = ["<HTML><HEAD><TITLE>BBS MENU</TITLE></HEAD><BODY>"]
        last = None
        for category, url, name in read_lines("menu.txt"):
            if category != last:
                out.append("<BR><BR><B>%s</B><BR>" % category)
                last = category
            out.append("<A HREF=%s>%s</A><br>" % (url, name))
        out.append("</BODY></HTML>")
        mtime = os.path.getmtime(os.path.join(DATA, "menu.txt"))
        self.answer(200, ("\n".join(out) + "\n").encode(SJIS),
                    [("Content-Type", "text/html"), ("Last-Modified", email.utils.formatdate(mtime, usegmt=True))])

    def board_top(self, host, board):
        new = moved_to(host, board)
        if new:
            body = ('<html><head><script language="javascript">window.location.href="http://%s/%s/"'
                    '</script></head><body>2chbbs..</body></html>\n' % (new, board))
            return self.answer(200, body.encode(SJIS))
        self.answer(200, page(board, board))

    def subject(self, host, board):
        if moved_to(host, board):
            return self.answer(200, b"")
        machi = host.endswith("machi.to")
        lines = []
        for key, title, n, _ in sorted(threads(host, board), key=lambda t: -t[3]):
            lines.append("%s.cgi,%s(%d)" % (key, title, n) if machi else "%s.dat<>%s (%d)" % (key, title, n))
        self.answer(200, "".join(l + "\n" for l in lines).encode(SJIS), [("Content-Type", "text/plain")])

    def file(self, path):
        if not os.path.exists(path):
            return self.answer(404, page("404", "Not Found"))
        with open(path, "rb") as f:
            self.answer(200, f.read())

    def dat(self, host, board, key):
        d = board_dir(host, board)
        if os.path.exists(os.path.join(d, "kako", key + ".dat")):
            return self.answer(200, page("２ちゃんねる error 3001", "そんな板orスレッドないです。"))
        path = os.path.join(d, "dat", key + ".dat")
        if not os.path.exists(path):
            return self.answer(404, page("404", "Not Found"))
        mtime = int(os.path.getmtime(path))
        headers = [("Last-Modified", email.utils.formatdate(mtime, usegmt=True)), ("Content-Type", "text/plain")]
        with open(path, "rb") as f:
            data = f.read()
        m = re.match(r"bytes=(\d+)-", self.headers.get("Range") or "")
        since = self.headers.get("If-Modified-Since")
        # Last-Modified has whole seconds: bytes past the range asked for are new all the same
        if since and not (m and int(m.group(1)) < len(data)):
            try:
                if mtime <= email.utils.parsedate_to_datetime(since).timestamp():
                    return self.answer(304, b"", headers)
            except (TypeError, ValueError):
                pass
        if m:
            start = int(m.group(1))
            if start >= len(data):
                return self.answer(416, b"", headers)
            headers.append(("Content-Range", "bytes %d-%d/%d" % (start, len(data) - 1, len(data))))
            return self.answer(206, data[start:], headers)
        if os.path.exists(os.path.join(d, "slow", key)):
            self.send_response(200)
            for k, v in headers + [("Content-Length", str(len(data)))]:
                self.send_header(k, v)
            self.end_headers()
            half = data.index(b"\n") // 2
            self.wfile.write(data[:half])
            self.wfile.flush()
            time.sleep(2)
            return self.wfile.write(data[half:])
        self.answer(200, data, headers)

    def offlaw(self, host, board, key, first):
        """Machi BBS: posts from 'n-' on, each line beginning with its number."""
        path = os.path.join(board_dir(host, board), "dat", key + ".dat")
        if not os.path.exists(path):
            return self.answer(200, page("ERROR", "スレッドがありません"))
        with open(path, "rb") as f:
            lines = f.read().decode(SJIS).splitlines()
        start = int(first[:-1]) if re.match(r"^\d+-$", first) else 1
        out = "".join("%d<>%s\n" % (i + 1, lines[i]) for i in range(max(start - 1, 0), len(lines)))
        self.answer(200, out.encode(SJIS), [("Content-Type", "text/plain")])

    def find(self, q):
        word = q.get("STR", [""])[0]
        found = []
        for category, url, name in read_lines("menu.txt"):
            u = urllib.parse.urlsplit(url)
            board = u.path.strip("/")
            host = moved_to(u.hostname, board) or u.hostname
            if host.endswith("machi.to"):
                continue  # the 2ch search holds 2ch boards only
            for key, title, n, mtime in threads(host, board):
                if word and word in title:
                    found.append((host, board, key, title, n, mtime))
        sort = q.get("SORT", ["MODIFIED"])[0]
        index = {"MODIFIED": 5, "NPOSTS": 4, "CREATED": 2}.get(sort, 5)
        found.sort(key=lambda t: int(t[index]) if index == 2 else t[index],
                   reverse=q.get("SCEND", ["A"])[0] != "A")
        out = ["<html><head><title>2ch検索</title></head><body><dl>"]
        for host, board, key, title, n, _ in found:
            link = "http://%s/test/read.cgi/%s/%s/" % (host, board, key)
            out.append('<dt><a href="%s">%s</a> (%d)' % (link, title, n))
        out.append("</dl></body></html>")
        self.answer(200, ("\n".join(out) + "\n").encode("euc_jp", "replace"), [("Content-Type", "text/html")])

    # ---- POST ----

    def do_POST(self):
        host, path, query = self.target()
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("ascii", "replace")
        form = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True, encoding=SJIS).items()}
        if path == "/futen.cgi":
            # the paid login always refuses
            return self.answer(200, b"SESSION-ID=ERROR:ID or password incorrect\n", compress=False)
        if path == "/test/bbs.cgi":
            return self.post(host, form.get("bbs", ""), form.get("key", ""), form.get("FROM", ""),
                             form.get("mail", ""), form.get("MESSAGE", ""), form, True)
        if path == "/bbs/write.cgi":
            return self.post(host, form.get("BBS", ""), form.get("KEY", ""), form.get("NAME", ""),
                             form.get("MAIL", ""), form.get("MESSAGE", ""), form, False)
        self.answer(404, page("404", "Not Found"), compress=False)

    def post(self, host, board, key, name, mail, message, form, confirm):
        path = os.path.join(board_dir(host, board), "dat", key + ".dat")
        if not os.path.exists(path):
            return self.answer(200, page("ＥＲＲＯＲ！", "ＥＲＲＯＲ：このスレッドには書き込めません。"), compress=False)
        hname, hvalue = hidden_field(board)
        cookie = "PON=" + cookie_value(board)
        if confirm and form.get(hname) != hvalue and cookie not in (self.headers.get("Cookie") or ""):
            body = ("書き込み確認します。<br>投稿者は、投稿に関して発生する責任が全て投稿者に帰すことを承諾します。<br>"
                    '<form method=POST action="../test/bbs.cgi">'
                    '<input type=hidden name="%s" value="%s">'
                    '<input type=submit value="上記全てを承諾して書き込む"></form>' % (hname, hvalue))
            return self.answer(200, page("■ 書き込み確認 ■", body),
                               [("Set-Cookie", cookie + "; path=/"), ("Content-Type", "text/html")], compress=False)
        if not message.strip():
            return self.answer(200, page("ＥＲＲＯＲ！", "ＥＲＲＯＲ：本文がありません！"), compress=False)
        if not name:
            settings = os.path.join(board_dir(host, board), "SETTING.TXT")
            name = "名無しさん"
            if os.path.exists(settings):
                with open(settings, encoding=SJIS) as f:
                    for line in f:
                        if line.startswith("BBS_NONAME_NAME="):
                            name = line.strip().split("=", 1)[1]
        now = time.localtime()
        date = time.strftime("%Y/%m/%d", now) + "(%s) " % WEEK[now.tm_wday] + time.strftime("%H:%M:%S", now)
        ident = hashlib.md5((self.client_address[0] + board + date[:10]).encode()).hexdigest()[:8]
        text = "<br>".join(html.escape(l, quote=False) for l in message.replace("\r\n", "\n").split("\n"))
        line = "%s<>%s<>%s ID:%s<>%s<>\n" % (html.escape(name, quote=False), html.escape(mail, quote=False), date, ident, text)
        with open(path, "ab") as f:
            f.write(line.encode(SJIS, "replace"))
        self.answer(200, page("書きこみました。", "書きこみが終わりました。"), [("Content-Type", "text/html")], compress=False)


def main():
    global DATA
    DATA = os.path.abspath(sys.argv[1])
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 0
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print(server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
