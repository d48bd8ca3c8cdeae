"""Stand-in for the command station ("Commander"), a device that is not here.

Opens a pseudo-terminal, links the port name given on the command line (for example COM3) to it
in the working folder, and answers the program's messages: the search, the 192 data packets and
the header. On the header it writes the received picture as lokbild_<position>.ppm (128x48,
binary PPM, RGB from the 5-6-5 pixels). Messages with a wrong CRC get no answer.

    python3 commander.py COM3 [--ausserhalb] [--stumm] [--abweisen]

--ausserhalb: the station is not in its image menu.
--stumm: the station answers the search and nothing after it.
--abweisen: the station answers every data packet with status 1 (not taken).
"""
import os
import sys
import tty


def crc8(daten):
    crc = 0xFF
    for byte in daten:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0x8C if crc & 1 else crc >> 1
        crc ^= 0xFF
    return crc


def nachricht(daten):
    return bytes(daten) + bytes([crc8(daten)])


def speichereLokbild(position, lokbildDaten):
    dateiName = "lokbild_%d.ppm" % position
    pixel = bytearray()
    for i in range(0, len(lokbildDaten), 2):
        farbe = lokbildDaten[i] << 8 | lokbildDaten[i + 1]
        pixel += bytes([(farbe >> 11) << 3, ((farbe >> 5) & 0x3F) << 2, (farbe & 0x1F) << 3])
    with open(dateiName, "wb") as datei:
        datei.write(b"P6\n128 48\n255\n" + pixel)
    print("Lokbild an Position %d empfangen: %s" % (position, dateiName), flush=True)


def main():
    portName = sys.argv[1]
    imLokbilderMenue = "--ausserhalb" not in sys.argv
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(portName):
        os.remove(portName)
    os.symlink(os.ttyname(slave), portName)
    print("Commander-Stand-in an %s (%s)" % (portName, os.ttyname(slave)), flush=True)
    lokbildDaten = bytearray(12288)
    puffer = b""
    while True:
        puffer += os.read(master, 4096)
        while True:
            #--- bis zum nächsten Startbyte 0x59 überspringen ---
            anfang = puffer.find(0x59)
            puffer = puffer[anfang:] if anfang >= 0 else b""
            if len(puffer) < 3 or len(puffer) < puffer[2]:
                break
            laenge = puffer[2]
            if laenge < 4 or crc8(puffer[:laenge - 1]) != puffer[laenge - 1]:
                puffer = puffer[1:]
                continue
            kommando, parameter, daten = puffer[1], puffer[3], puffer[4:laenge - 1]
            puffer = puffer[laenge:]
            if kommando == 0x00:
                status = 0x59 if imLokbilderMenue else 0x00
                os.write(master, nachricht([0x59, 0x00, 0x1B, status] + [0] * 22))
            elif "--stumm" in sys.argv:
                continue
            elif kommando == 0x14:
                lokbildDaten[parameter * 64:parameter * 64 + 64] = daten
                status = 0x01 if "--abweisen" in sys.argv else 0x00
                os.write(master, nachricht([0x59, 0x14, 0x05, status]))
            elif kommando == 0x15:
                speichereLokbild(parameter, lokbildDaten)
                os.write(master, nachricht([0x59, 0x15, 0x05, 0x00]))


main()
