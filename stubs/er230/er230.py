#!/usr/bin/env python3
"""Stand-in for the ER230 HV box (and the slave box behind it) on a serial port.

Opens a pseudo-terminal, links it at PORT (/dev/ttyUSB0 unless given another) and answers
the box's line protocol as the Sequencer reads it, from the state it holds. It prints each
command line it gets as "< LINE". Its console takes what a person does at the box:
  arm | disarm          the front-panel switch (both boxes)
  trigger high | low    the trigger input (both boxes)
  fault TEXT            the next INFO answers "** TEXT"
A command the box refuses is answered with its echo and prompt only; like a fault, its
error comes first in the next INFO answer, one pending error at a time.
Run: python3 er230.py [PORT] [--slave]
"""
import os
import select
import signal
import sys
import tty

LOAD_MOHM = 1.0     # fixed load on each output: 1 V drives 1 uA
PROMPT = "ER230> "
MODES = {"OFF": "Off", "MEASUREV": "MeasureV", "MEASUREI": "MeasureI", "APPLYV": "ApplyV"}


class Box:
    def __init__(self, slave=None):
        self.slave = slave
        self.armed = False
        self.trigger = False
        self.pullup = False
        self.lights = True
        self.out_mode = ["Off", "Off"]
        self.vreq = [0.0, 0.0]
        self.meter_mode = ["Off", "Off"]
        self.dout = [False] * 4
        self.pending = []    # SET commands waiting for DO

    def all_off(self):
        self.out_mode = ["Off", "Off"]
        self.meter_mode = ["Off", "Off"]

    def apply(self):
        for what, n, value in self.pending:
            if what == "V":
                self.vreq[n] = value
            elif what == "O":
                self.out_mode[n] = value
            elif what == "M":
                self.meter_mode[n] = value
            else:
                self.dout[n] = value
        self.pending = []

    def applied_volts(self, n):
        return self.vreq[n] if self.out_mode[n] == "ApplyV" else 0.0

    def command(self, line):
        """Answers one command line: a list of lines, "** " ones for errors."""
        words = line.upper().split()
        if not words:
            return []
        if words[0] == "SET" and len(words) == 3:
            name, value = words[1], words[2]
            try:
                if name in ("V1", "V2"):
                    self.pending.append(("V", int(name[1]) - 1, float(value)))
                    return []
                if name in ("O1", "O2") and value in MODES:
                    self.pending.append(("O", int(name[1]) - 1, MODES[value]))
                    return []
                if name in ("M1", "M2") and value in MODES and value != "APPLYV":
                    self.pending.append(("M", int(name[1]) - 1, MODES[value]))
                    return []
                if name in ("D1", "D2", "D3", "D4") and value in ("LOW", "HIGH"):
                    self.pending.append(("D", int(name[1]) - 1, value == "HIGH"))
                    return []
                if name == "PULLUP" and value in ("ON", "OFF"):
                    self.pullup = value == "ON"
                    return []
            except ValueError:
                pass
        elif words[0] == "LIGHTS" and len(words) == 2 and words[1] in ("ON", "OFF"):
            self.lights = words[1] == "ON"
            return []
        elif words == ["DO"]:
            if not self.armed:
                return ["** DO refused: box is disarmed"]
            self.apply()
            if self.slave and self.slave.armed:
                self.slave.apply()
            return []
        elif words == ["ALLOFF"]:
            self.all_off()
            return []
        elif words == ["DISARM"]:
            self.armed = False
            self.out_mode = ["Off", "Off"]
            return []
        elif words == ["INFO"]:
            return self.info("=")
        elif words[0] in ("SLAVE", "INFOSLAVE"):
            if not self.slave:
                return ["** No slave attached"]
            if words[0] == "INFOSLAVE":
                return self.slave.info("+")
            return self.slave.command(line.split(None, 1)[1] if len(words) > 1 else "")
        return ["** Unknown command: " + line]

    def info(self, mark):
        lines = ["HAVESLAVE %d" % (self.slave is not None), "ISSLAVE %d" % (mark == "+")]
        for n in range(2):
            volts = self.applied_volts(n)
            lines += ["O%d MODE %s" % (n + 1, self.out_mode[n]), "O%d VREQ %g" % (n + 1, self.vreq[n]),
                      "O%d READV %g" % (n + 1, volts), "O%d READI %g" % (n + 1, volts / LOAD_MOHM)]
        for n in range(2):
            # meter n is wired across output n's load
            volts = self.applied_volts(n) if self.meter_mode[n] == "MeasureV" else 0.0
            amps = self.applied_volts(n) / LOAD_MOHM if self.meter_mode[n] == "MeasureI" else 0.0
            lines += ["M%d MODE %s" % (n + 1, self.meter_mode[n]), "M%d READV %g" % (n + 1, volts),
                      "M%d READI %g" % (n + 1, amps)]
        for n in range(4):
            lines.append("D%d OUT %s" % (n + 1, "High/Closed" if self.dout[n] else "Low/Open"))
        lines += ["MASTERINH %d" % (not self.armed), "TRIGGER " + ("High/Closed" if self.trigger else "Low/Open"),
                  "PULLUP " + ("On" if self.pullup else "Off"), "LIGHTS " + ("On" if self.lights else "Off"), "DONE"]
        return [mark + " " + s for s in lines]


def main():
    args = [a for a in sys.argv[1:] if a != "--slave"]
    port = args[0] if args else "/dev/ttyUSB0"
    box = Box(Box() if "--slave" in sys.argv[1:] else None)
    fault = None

    master, slave_fd = os.openpty()
    tty.setraw(slave_fd)
    if os.path.islink(port):
        os.unlink(port)
    os.symlink(os.ttyname(slave_fd), port)
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    print("ER230 stand-in on %s%s" % (port, " with a slave" if box.slave else ""), flush=True)

    inputs = [master, sys.stdin.fileno()]
    received = b""
    try:
        while True:
            for fd in select.select(inputs, [], [])[0]:
                data = os.read(fd, 4096)
                if fd != master:
                    if not data:
                        inputs.remove(fd)    # no console: keep serving the port
                        continue
                    for said in data.decode().splitlines():
                        words = said.split(None, 1)
                        if said in ("arm", "disarm"):
                            for b in filter(None, (box, box.slave)):
                                b.armed = said == "arm"
                                if not b.armed:
                                    b.out_mode = ["Off", "Off"]
                        elif said in ("trigger high", "trigger low"):
                            for b in filter(None, (box, box.slave)):
                                b.trigger = said == "trigger high"
                        elif words and words[0] == "fault" and len(words) == 2:
                            fault = words[1]
                        else:
                            print("? arm | disarm | trigger high | trigger low | fault TEXT", flush=True)
                    continue
                received += data
                while b"\n" in received:
                    line, received = received.split(b"\n", 1)
                    line = line.decode(errors="replace").strip("\r")
                    print("< " + line, flush=True)
                    answer = box.command(line)
                    if answer[:1] and answer[0].startswith("** "):
                        fault, answer = answer[0][3:], []
                    if line.strip().upper() == "INFO" and fault:
                        answer.insert(0, "** " + fault)
                        fault = None
                    os.write(master, "".join(s + "\r\n" for s in [line] + answer).encode() + PROMPT.encode())
    finally:
        if os.path.islink(port):
            os.unlink(port)


if __name__ == "__main__":
    main()
