#!/usr/bin/python3
# Stand-in for the device's camera relay (the media server the agent feeds and the UI reads live
# video from). It serves H.264 test video, stamped with the time of day, over RTSP at
# rtsp://127.0.0.1:PORT/<channel>/<live|main>
# (live 640x360, main 1280x720 with a 440 Hz tone) for channels 1..N, plus any /<camera-id>/<stream> path, and answers
# RelayClient's control socket (GALLENIA_RELAY_SOCKET: /probe/snapshot, /probe/preview,
# /probe/control) with frames grabbed by ffmpeg and forwarded loopback HTTP replies.
# Usage: relay.py [--channels N] [--port 8554] [--socket PATH]; stops on SIGTERM/SIGINT.
import argparse, base64, http.client, http.server, json, os, signal, socketserver, subprocess, threading
import urllib.parse
import gi
gi.require_version("Gst", "1.0")
gi.require_version("GstRtspServer", "1.0")
from gi.repository import GLib, Gst, GstRtspServer

SIZES = {"live": (640, 360), "main": (1280, 720)}
PATTERNS = ["smpte", "ball", "snow", "pinwheel", "circular", "checkers-8", "zone-plate", "colors"]


def pipeline(channel, stream):
    w, h = SIZES[stream]
    # The main stream also carries a test tone (G.711 A-law, as cameras send), for the UI's live audio.
    audio = (" audiotestsrc is-live=true freq=440 volume=0.2 ! audioconvert ! audioresample ! audio/x-raw,rate=8000,channels=1 "
             "! alawenc ! rtppcmapay name=pay1 pt=8") if stream == "main" else ""
    pattern = PATTERNS[(hash(channel) if not channel.isdigit() else int(channel) - 1) % len(PATTERNS)]
    return (f"( videotestsrc is-live=true pattern={pattern} ! video/x-raw,width={w},height={h},framerate=15/1 "
            f"! clockoverlay text=\"cam {channel} {stream}\" font-desc=\"Sans 20\" "
            f"! x264enc tune=zerolatency speed-preset=ultrafast key-int-max=30 bitrate={w * h // 800} "
            f"! video/x-h264,profile=baseline ! rtph264pay name=pay0 pt=96 config-interval=1{audio} )")


class Mounts(GstRtspServer.RTSPMountPoints):
    """Mounts /<channel>/<live|main> on first request, for channels 1..N and camera-id paths."""

    def __init__(self, channels):
        super().__init__()
        self.channels, self.mounted = channels, set()

    def do_make_path(self, url):
        path = url.abspath.rstrip("/")  # the query (?consumer=ui) is not part of abspath
        parts = path.strip("/").split("/")
        if len(parts) == 2 and parts[1] in SIZES and path not in self.mounted and (
                (parts[0].isdigit() and 1 <= int(parts[0]) <= self.channels) or len(parts[0]) == 36):
            factory = GstRtspServer.RTSPMediaFactory()
            factory.set_launch(pipeline(parts[0], parts[1]))
            factory.set_shared(True)
            # A clock-and-offset media is not seekable, so a client joining with "Range: npt=0-" does not seek the
            # shared pipeline back to 0 (which froze every other client's picture until its timestamps caught up).
            factory.set_publish_clock_mode(GstRtspServer.RTSPPublishClockMode.CLOCK_AND_OFFSET)
            self.add_factory(path, factory)
            self.mounted.add(path)
        return path


def grab(source, timeout=15):
    """One JPEG frame from an RTSP source on this machine, read by ffmpeg."""
    if urllib.parse.urlsplit(source).hostname not in ("127.0.0.1", "localhost", "::1"):
        raise IOError("only loopback sources are reachable")
    r = subprocess.run(["ffmpeg", "-v", "error", "-rtsp_transport", "tcp", "-i", source, "-frames:v", "1",
                        "-f", "image2", "-c:v", "mjpeg", "-"], capture_output=True, timeout=timeout)
    if r.returncode != 0 or not r.stdout:
        raise IOError(r.stderr.decode(errors="replace").strip() or "no frame")
    return r.stdout


class Control(http.server.BaseHTTPRequestHandler):
    # HTTP/1.1 keeps RelayClient's pooled connection open between exchanges; every reply carries its Content-Length.
    protocol_version = "HTTP/1.1"

    def address_string(self):
        return "relay-socket"

    def reply(self, status, body, ctype="application/json"):
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def fail(self, status, reason):
        self.reply(status, json.dumps({"reason": reason}).encode())

    def body(self):
        if self.headers.get("Transfer-Encoding", "").lower() != "chunked":
            return self.rfile.read(int(self.headers.get("Content-Length") or 0))
        data = b""
        while (size := int(self.rfile.readline().split(b";")[0], 16)) > 0:
            data += self.rfile.read(size)
            self.rfile.readline()
        self.rfile.readline()
        return data

    def do_POST(self):
        try:
            req = json.loads(self.body() or b"{}")
            if self.path == "/probe/snapshot":
                self.reply(200, grab(req["source"]), "image/jpeg")
            elif self.path == "/probe/preview":
                host = req["host"]
                source = f"rtsp://{host}/main" if "/" in host else f"rtsp://{host}:{req.get('rtspPort') or 554}/"
                self.reply(200, grab(source), "image/jpeg")
            elif self.path == "/probe/control":
                self.reply(200, json.dumps(control(req)).encode())
            else:
                self.fail(404, "unknown verb")
        except Exception as e:  # any failure is still a complete reply, never a dropped connection
            self.close_connection = True  # the request body may be only partly read
            self.fail(502, str(e) or type(e).__name__)

    def log_message(self, *args):
        pass


def control(req):
    """Forwards one HTTP request to a loopback camera and returns its reply."""
    target = urllib.parse.urlsplit(req["target"])
    if target.hostname not in ("127.0.0.1", "localhost", "::1"):
        raise ValueError("only loopback targets are reachable")
    conn = http.client.HTTPConnection(target.hostname, target.port or 80, timeout=10)
    body = base64.b64decode(req["body"]) if req.get("body") else None
    headers = {"Content-Type": req["contentType"]} if req.get("contentType") else {}
    try:
        conn.request(req["method"], urllib.parse.urlunsplit(("", "", target.path or "/", target.query, "")), body, headers)
        r = conn.getresponse()
        return {"status": r.status, "contentType": r.getheader("Content-Type"),
                "body": base64.b64encode(r.read()).decode()}
    finally:
        conn.close()


class UnixServer(socketserver.ThreadingMixIn, socketserver.UnixStreamServer):
    daemon_threads = True


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--channels", type=int, default=int(os.environ.get("GALLENIA_RELAY_CHANNELS", "4")))
    ap.add_argument("--port", type=int, default=int(os.environ.get("GALLENIA_RELAY_PORT", "8554")))
    ap.add_argument("--socket", default=os.environ.get("GALLENIA_RELAY_SOCKET"))
    args = ap.parse_args()
    Gst.init(None)
    server = GstRtspServer.RTSPServer()
    server.set_address("127.0.0.1")
    server.set_service(str(args.port))
    server.set_mount_points(Mounts(args.channels))
    # One thread per RTSP client (the pool's default is one thread for all), so a slow client or a media still
    # starting holds up no other; sessions of clients that left without TEARDOWN are dropped when they time out.
    server.get_thread_pool().set_max_threads(-1)
    GLib.timeout_add_seconds(2, lambda: server.get_session_pool().cleanup() >= 0)
    if server.attach(None) == 0:
        raise SystemExit(f"relay: cannot listen on 127.0.0.1:{args.port}")
    control_server = None
    if args.socket:
        if os.path.exists(args.socket):
            os.unlink(args.socket)
        control_server = UnixServer(args.socket, Control)
        os.chmod(args.socket, 0o600)
        threading.Thread(target=control_server.serve_forever, daemon=True).start()
    loop = GLib.MainLoop()
    for sig in (signal.SIGTERM, signal.SIGINT):
        GLib.unix_signal_add(GLib.PRIORITY_DEFAULT, sig, loop.quit)
    print(f"relay: rtsp://127.0.0.1:{args.port}/<1..{args.channels}>/<live|main>", flush=True)
    loop.run()
    if control_server:
        control_server.shutdown()
        os.unlink(args.socket)


if __name__ == "__main__":
    main()
