/*
 * Lets the user load a photo, zoom and pan it behind a 640×240 frame, sample a 128×48 preview from
 * the part in view, pack the preview into 5-6-5 colour words and send it over a serial port as
 * checksummed packets. ZOOM, OffsetX and OffsetY are shared state: the zoom, fit, arrow and mouse
 * handlers write them, and ShowICON reads them to sample the preview. The transfer sends whatever
 * ShowICON last drew into picLokbildKlein. It runs as a step machine that first calls
 * commanderSuchenSynchronisation to probe the COM ports and leave the answering one open, then
 * calls sendeNachrichtAnCommander once per packet. Both poll the port in loops that call
 * Application.DoEvents, and they rely on tmrAntwortTimeout_Tick to set flagAntwortTimeout when a
 * wait runs out. crc8BerechnenByte computes the checksum for both outgoing and incoming messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lokbilder
{
    public partial class LokbildKonverter : Form
    {
        //--- Schrittnummern der Übertragung ---
        private const uint SCHRITT_COMMANDER_SUCHEN = 8;
        /// <summary>
        /// Together with step 0, these values and 18 and 19 below are every value that schritt
        /// takes in cmdUebertrageLokbild, so a new step needs a number not already used here.
        /// </summary>
        private const uint SCHRITT_COMMANDER_ERKANNT = 9;
        private const uint SCHRITT_NICHT_IM_LOKBILDER_MENUE = 10;
        private const uint SCHRITT_KEIN_COMMANDER_GEFUNDEN = 11;
        private const uint SCHRITT_PAKET_KOPIEREN = 18;
        private const uint SCHRITT_PAKET_SENDEN = 19;
        /// <summary>
        /// Result code that sendeNachrichtAnCommander returns when writing, polling or reading the
        /// port throws an IOException; any other exception there gives 0xc8 instead.
        /// </summary>
        private const uint SENDE_FEHLER_PROGRAMM_IO_EXCEPTION = 0x83;
        //--- Nutzdaten je Lokbilddaten-Nachricht, zugleich Zeilenbreite in testBild (128 Pixel / 2 = 64 uints) ---
        private const int BYTES_PRO_LOKBILD_DATEN_NACHRICHT = 64;

        /// <summary>
        /// Source-image pixels per frame pixel. The load and fit handlers set it, and the zoom
        /// buttons multiply it by 1.1 or 0.9; for example, a 1200-pixel-high image fitted to the
        /// 240-pixel frame gives ZOOM = 5. ShowICON multiplies frame coordinates by it to reach
        /// source pixels.
        /// </summary>
        private float ZOOM;
        /// <summary>
        /// OffsetX and OffsetY are kept equal to the negated Left and Top of picLokbild, so they
        /// count how far the frame has moved into the photo, in frame pixels. X and Y are fields
        /// only because the sampling and packing loops use them as counters.
        /// </summary>
        private int OffsetX, OffsetY, X, Y;
        /// <summary>
        /// MAUS is 1 between a mouse-down and a mouse-up on picLokbild; the two _ALT fields hold
        /// the last screen position of the cursor, so each move can shift the photo by the change
        /// since the previous event.
        /// </summary>
        private int MAUS, MAUS_X_ALT, MAUS_Y_ALT;
        /// <summary>
        /// The timer tick handler increments the counter and ends the wait once the counter passes
        /// the limit. The senders reset the counter to 0 and set the limit before they enable the
        /// timer.
        /// </summary>
        private int zaehlerTimeoutAntwort, zeitTimeoutAntwort;
        private bool flagAntwortTimeout;
        /// <summary>
        /// Set to the number in the port name, for example 3 for COM3, when the synchronisation
        /// reply is accepted.
        /// </summary>
        private uint comPortCommander;
        /// <summary>
        /// Goes into byte 3 of the header packet, which is row 0 of the packet table.
        /// </summary>
        private byte lokbildPosition;
        /// <summary>
        /// Packed preview: 48 rows of 64 entries, each entry holding two 16-bit pixels (first pixel
        /// in the upper half), so 3072 entries cover 128×48 = 6144 pixels.
        /// </summary>
        private uint[] testBild = new uint[48 * 64];
        /// <summary>
        /// Each of the 3072 testBild entries is split into 4 bytes here, giving 12288 bytes, which
        /// is exactly 192 data packets of 64 bytes each.
        /// </summary>
        private byte[] lokbildDaten = new byte[12288];

        //--- CRC-8-Tabelle, Polynom x^8+x^5+x^4+1 (0x8C gespiegelt) ---
        private byte[] tabCRC8 = {
            0x00, 0x5E, 0xBC, 0xE2, 0x61, 0x3F, 0xDD, 0x83, 0xC2, 0x9C, 0x7E, 0x20, 0xA3, 0xFD, 0x1F, 0x41,
            0x9D, 0xC3, 0x21, 0x7F, 0xFC, 0xA2, 0x40, 0x1E, 0x5F, 0x01, 0xE3, 0xBD, 0x3E, 0x60, 0x82, 0xDC,
            0x23, 0x7D, 0x9F, 0xC1, 0x42, 0x1C, 0xFE, 0xA0, 0xE1, 0xBF, 0x5D, 0x03, 0x80, 0xDE, 0x3C, 0x62,
            0xBE, 0xE0, 0x02, 0x5C, 0xDF, 0x81, 0x63, 0x3D, 0x7C, 0x22, 0xC0, 0x9E, 0x1D, 0x43, 0xA1, 0xFF,
            0x46, 0x18, 0xFA, 0xA4, 0x27, 0x79, 0x9B, 0xC5, 0x84, 0xDA, 0x38, 0x66, 0xE5, 0xBB, 0x59, 0x07,
            0xDB, 0x85, 0x67, 0x39, 0xBA, 0xE4, 0x06, 0x58, 0x19, 0x47, 0xA5, 0xFB, 0x78, 0x26, 0xC4, 0x9A,
            0x65, 0x3B, 0xD9, 0x87, 0x04, 0x5A, 0xB8, 0xE6, 0xA7, 0xF9, 0x1B, 0x45, 0xC6, 0x98, 0x7A, 0x24,
            0xF8, 0xA6, 0x44, 0x1A, 0x99, 0xC7, 0x25, 0x7B, 0x3A, 0x64, 0x86, 0xD8, 0x5B, 0x05, 0xE7, 0xB9,
            0x8C, 0xD2, 0x30, 0x6E, 0xED, 0xB3, 0x51, 0x0F, 0x4E, 0x10, 0xF2, 0xAC, 0x2F, 0x71, 0x93, 0xCD,
            0x11, 0x4F, 0xAD, 0xF3, 0x70, 0x2E, 0xCC, 0x92, 0xD3, 0x8D, 0x6F, 0x31, 0xB2, 0xEC, 0x0E, 0x50,
            0xAF, 0xF1, 0x13, 0x4D, 0xCE, 0x90, 0x72, 0x2C, 0x6D, 0x33, 0xD1, 0x8F, 0x0C, 0x52, 0xB0, 0xEE,
            0x32, 0x6C, 0x8E, 0xD0, 0x53, 0x0D, 0xEF, 0xB1, 0xF0, 0xAE, 0x4C, 0x12, 0x91, 0xCF, 0x2D, 0x73,
            0xCA, 0x94, 0x76, 0x28, 0xAB, 0xF5, 0x17, 0x49, 0x08, 0x56, 0xB4, 0xEA, 0x69, 0x37, 0xD5, 0x8B,
            0x57, 0x09, 0xEB, 0xB5, 0x36, 0x68, 0x8A, 0xD4, 0x95, 0xCB, 0x29, 0x77, 0xF4, 0xAA, 0x48, 0x16,
            0xE9, 0xB7, 0x55, 0x0B, 0x88, 0xD6, 0x34, 0x6A, 0x2B, 0x75, 0x97, 0xC9, 0x4A, 0x14, 0xF6, 0xA8,
            0x74, 0x2A, 0xC8, 0x96, 0x15, 0x4B, 0xA9, 0xF7, 0xB6, 0xE8, 0x0A, 0x54, 0xD7, 0x89, 0x6B, 0x35
        };

        public LokbildKonverter()
        {
            InitializeComponent();
            // Starts the preview with a blank 128×48 bitmap. ShowICON copies this bitmap, and a
            // transfer made before any preview reads it, so its pixels are sent with zero RGB
            // values.
            picLokbildKlein.Image = new Bitmap(128, 48);
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }
        private void label2_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Builds the 128×48 preview by point-sampling the full-size image. Each preview pixel
        /// stands for a 5×5 block of the 640×240 frame (128×5 = 640, 48×5 = 240). Its frame
        /// coordinate is shifted by the pan offset and then scaled by ZOOM into source pixels.
        /// Source pixels that fall outside the image come out black.
        /// </summary>
        private void ShowICON()
        {
            //--- Sichtbaren Teil des Lokbildes in die Voransicht kopieren ---
            // x = Breite picLokbild = 640|128 Pixel
            // y = Höhe    picLokbild = 240|48 Pixel
            int iOffsetX, iOffsetY;
            Color c = new Color();
            Color cBlack = Color.Black;
            // Reads from the full-resolution image that ShowBILD loaded into picLokbild; the
            // control's on-screen size plays no part here, because ZOOM does all the scaling.
            Bitmap tempImgLokbild = (Bitmap)picLokbild.Image;
            // Draws into a copy rather than into the displayed bitmap; the copy replaces the
            // displayed image only after every pixel is set.
            Bitmap tempImgLokbildKlein = new Bitmap(picLokbildKlein.Image);
            lblZoomfaktor.Text = ZOOM.ToString();
            // One progress step per preview row, 0 to 47.
            pgbFortschritt.Maximum = 47;
            pgbFortschritt.Visible = true;

            for (Y = 0; Y < 48; Y++)
            {
                pgbFortschritt.Value = Y;
                for (X = 0; X < 128; X++)
                {
                    // Example: OffsetX = 100, X = 10 and ZOOM = 2 give (100 + 50) × 2 = 300, so
                    // source column 300 is read. The double arithmetic is truncated toward zero by
                    // the int cast.
                    iOffsetX = (int)((OffsetX + (X * 5.0)) * ZOOM);
                    iOffsetY = (int)((OffsetY + (Y * 5.0)) * ZOOM);
                    // Panning past an edge or zooming out can push the sample point outside the
                    // source, and GetPixel would throw there, so those points become black
                    // instead.
                    if (iOffsetX >= 0 && iOffsetX < tempImgLokbild.Width && iOffsetY >= 0 && iOffsetY < tempImgLokbild.Height)
                    {
                        c = tempImgLokbild.GetPixel(iOffsetX, iOffsetY);
                        tempImgLokbildKlein.SetPixel(X, Y, c);
                    }
                    else
                    {
                        tempImgLokbildKlein.SetPixel(X, Y, cBlack);
                    }
                }
            }
            // The new bitmap is put in place before the old one is disposed, so the control never
            // holds a disposed image.
            Image altesIcon = picLokbildKlein.Image;
            picLokbildKlein.Image = tempImgLokbildKlein;
            altesIcon.Dispose();
            picLokbildKlein.Refresh();
            pgbFortschritt.Visible = false;
        }
        /// <summary>
        /// Reloads the last file chosen in ofdDatei into picLokbild and disposes the image it held
        /// before. Every zoom and fit handler calls this, so the file is read from disk again each
        /// time, and the file must still exist at that path.
        /// </summary>
        private void ShowBILD()
        {
            Image altesBild = picLokbild.Image;
            picLokbild.Image = System.Drawing.Image.FromFile(ofdDatei.FileName);
            altesBild?.Dispose();
            picVorlage.Refresh();
        }
        private void cmdBeenden_Click(object sender, EventArgs e)
        {
            // Disposing the form closes it.
            Dispose();
        }
        private void cmdNachOben_Click(object sender, EventArgs e)
        {
            // Panning by 5 in OffsetY matches the 5-pixel move of the control, which keeps OffsetY
            // equal to minus Top.
            OffsetY = OffsetY + 5;
            picLokbild.Top = picLokbild.Top - 5;
        }
        private void cmdNachLinks_Click(object sender, EventArgs e)
        {
            // This button stops once OffsetX has reached 200; dragging with the mouse is not held
            // to this limit.
            if (OffsetX < 200)
            {
                OffsetX = OffsetX + 5;
                picLokbild.Left = picLokbild.Left - 5;
            }
        }
        private void cmdNachRechts_Click(object sender, EventArgs e)
        {
            // Stops at 0, so this button never moves the photo's left edge to the right of the
            // frame's left edge.
            if (OffsetX > 0)
            {
                OffsetX = OffsetX - 5;
                picLokbild.Left = picLokbild.Left + 5;
            }
        }
        private void cmdNachUnten_Click(object sender, EventArgs e)
        {
            // Moves down only while the photo's top edge is above the frame and OffsetY is
            // positive.
            if (picLokbild.Top < 0 && OffsetY > 0)
            {
                OffsetY = OffsetY - 5;
                picLokbild.Top = picLokbild.Top + 5;
            }
        }
        /// <summary>
        /// Increases ZOOM by 10 %, which makes the photo on screen smaller, because its size is the
        /// control size of picVorlage divided by ZOOM. The position is first divided by the old
        /// ZOOM and then multiplied by the new one, so it scales with the zoom.
        /// </summary>
        private void cmdScanFaktorVergroessern_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            // Example: Left = -100 with ZOOM = 2 becomes -50 here; after ZOOM becomes 2.2, the
            // multiplication below gives -110.
            picLokbild.Left = (int)((double)picLokbild.Left / ZOOM);
            picLokbild.Top = (int)((double)picLokbild.Top / ZOOM);
            ZOOM = ZOOM * 1.1F;
            picLokbild.Width = (int)(picVorlage.Width / ZOOM);
            picLokbild.Height = (int)(picVorlage.Height / ZOOM);
            picLokbild.Left = (int)((double)picLokbild.Left * ZOOM);
            picLokbild.Top = (int)((double)picLokbild.Top * ZOOM);
            // The offsets are taken from the new control position, so that ShowICON samples the
            // same view the user sees.
            OffsetX = picLokbild.Left * -1;
            OffsetY = picLokbild.Top * -1;
            // Reloads the image file after the resize.
            ShowBILD();
        }

        /// <summary>
        /// Same steps as the zoom-in handler, but with ZOOM scaled by 0.9, so the photo on screen
        /// grows.
        /// </summary>
        private void cmdScanFaktorVerkleinern_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            picLokbild.Left = (int)((double)picLokbild.Left / ZOOM);
            picLokbild.Top = (int)((double)picLokbild.Top / ZOOM);
            ZOOM = ZOOM * 0.9F;
            picLokbild.Width = (int)(picVorlage.Width / ZOOM);
            picLokbild.Height = (int)(picVorlage.Height / ZOOM);
            picLokbild.Left = (int)((double)picLokbild.Left * ZOOM);
            picLokbild.Top = (int)((double)picLokbild.Top * ZOOM);
            OffsetX = picLokbild.Left * -1;
            OffsetY = picLokbild.Top * -1;
            ShowBILD();
        }
        /// <summary>
        /// Scales the photo so that its height fills the 240-pixel frame exactly and centres it
        /// horizontally on x = 320. Example: a 1600×1200 image gives ZOOM = 5 and width 320, so
        /// Left = 320 - 160 = 160 and OffsetX = -160.
        /// </summary>
        private void cmdAnHoeheAusrichten_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            picLokbild.Height = 240;
            ZOOM = picVorlage.Image.Height / 240F;
            picLokbild.Width = (int)(picVorlage.Image.Width / ZOOM);
            picLokbild.Top = 0;
            picLokbild.Left = 320 - picLokbild.Width / 2;
            OffsetX = picLokbild.Left * -1;
            OffsetY = picLokbild.Top * -1;
            ShowBILD();
        }
        /// <summary>
        /// Scales the photo so that its width fills the 640-pixel frame and centres it vertically
        /// on y = 120. Example: a 1600×1200 image gives ZOOM = 2.5 and height 480, so Top = 120 -
        /// 240 = -120 and OffsetY = 120.
        /// </summary>
        private void cmdAnBreiteAusrichten_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            picLokbild.Width = 640;
            ZOOM = picVorlage.Image.Width / 640F;
            picLokbild.Height = (int)(picVorlage.Image.Height / ZOOM);
            picLokbild.Top = 120 - picLokbild.Height / 2;
            picLokbild.Left = 0;
            OffsetX = picLokbild.Left * -1;
            OffsetY = picLokbild.Top * -1;
            ShowBILD();
        }

        private void cmdBildLaden_Click(object sender, EventArgs e)
        {
            // The last filter entry has a space before *.* inside the pattern.
            ofdDatei.Filter = "Alle Bilddateien|*.bmp;*.jpg;*.pcx;*.tif|Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg|Paintbrush (*.pcx)|*.pcx|Tiff (*.tif)|*.tif|Alle Dateien| *.*";
            if (ofdDatei.ShowDialog() != DialogResult.OK)
                return;
            // Files of 3072 bytes or less are ignored without a message.
            if (ofdDatei.FileName != "" 
                && (new System.IO.FileInfo(ofdDatei.FileName)).Exists 
                && (new System.IO.FileInfo(ofdDatei.FileName)).Length > 3072)
            {
                // The preview source (picVorlage) keeps this image; picLokbild loads its own copy
                // of the file below.
                picVorlage.Image = System.Drawing.Image.FromFile(ofdDatei.FileName);
                picVorlage.Refresh();
                lblFileName.Text = ofdDatei.FileName;
                // Fits the photo first to the 240-pixel height; if the width at that scale would
                // fall short of 640, it fits to the width instead, so the frame is covered in both
                // directions. Example: an 800×600 image gives 600/240 = 2.5, and 800/2.5 = 320 <
                // 640, so ZOOM = 1.25 and the height becomes 480.
                ZOOM = picVorlage.Image.Height / 240.0F;
                if (picVorlage.Image.Width / ZOOM < 640.0F)
                    ZOOM = picVorlage.Image.Width / 640.0F;
                lblZoomfaktor.Text = ZOOM.ToString();
                picLokbild.Width = (int)(picVorlage.Width / ZOOM + 6.0F);
                picLokbild.Height = (int)(picVorlage.Height / ZOOM + 6.0F);
                // ShowBILD below loads the file yet again and disposes this instance.
                picLokbild.Image = System.Drawing.Image.FromFile(ofdDatei.FileName);
                picVorlage.Refresh();
                // The final size uses the control size of picVorlage divided by ZOOM, the same
                // rule that the zoom buttons use.
                picLokbild.Width = (int)(picVorlage.Width / ZOOM);
                picLokbild.Height = (int)(picVorlage.Height / ZOOM);
                ShowBILD();
            }
        }

        /// <summary>
        /// Packs the preview into 5-6-5 words, splits them into 192 data packets plus one header
        /// packet, then runs a step machine. The machine finds the device, sends the data packets
        /// from the last slice down to the first and sends the header last. Each packet is retried
        /// on failure, and the form stays disabled until the run ends with a message box.
        /// </summary>
        private void cmdUebertrageLokbild_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null) /* nur übertragen, wenn Bildvorlage geladen ist */
                return;

            // One packet: 4 header bytes, 64 data bytes and 1 CRC byte, 69 in all.
            byte[] nachricht = new byte[4 + BYTES_PRO_LOKBILD_DATEN_NACHRICHT + 1];
            // 200 rows, of which only rows 0 to 192 become real packets; rows 193 to 199 keep the
            // 0x4B marker that step 0 scans past.
            byte[,] nachrichten = new byte[200, 4 + BYTES_PRO_LOKBILD_DATEN_NACHRICHT + 1];
            uint schritt = 0;
            uint i = 0;
            uint j = 0;
            uint sendeStatus = 0;
            uint ergebnisLokbildUebertragen = 0;
            // Retries left for the current packet; it is reset to 3 after every successful send.
            int versuche = 3;

            Color c = new Color();

            pgbFortschritt.Maximum = 47;
            pgbFortschritt.Visible = true;

            byte r, g, b;
            byte HighByte1, LowByte1, HighByte2, LowByte2;
            uint Farbe;
            double Wert;

            Bitmap IconQuell = (Bitmap)picLokbildKlein.Image;

            // Wert is only shown in the label; it does not feed the conversion.
            Wert = IconQuell.Height / picLokbild.Height;
            lblZoomfaktor.Text = Wert.ToString();

            // Umwandlung in RGB-Format (5,6,5)
            for (Y = 0; Y < 48; Y++)
            {
                // Progress runs over the 48 rows.
                pgbFortschritt.Value = Y;
                for (X = 0; X < 128; X += 2)
                {
                    c = IconQuell.GetPixel(X, Y);
                    r = c.R; g = c.G; b = c.B;
                    // 5-6-5 packing: the high byte takes the top 5 bits of red and then the top 3
                    // bits of green; the low byte takes the next 3 bits of green, shifted up by 3,
                    // and then the top 5 bits of blue. Example: pure red (255,0,0) gives 0xF8 and
                    // 0x00, pure green (0,255,0) gives 0x07 and 0xE0, and white gives 0xFF and
                    // 0xFF.
                    HighByte1 = (byte)((r & 0xF8) + (g & 0xE0) / 0x20);
                    LowByte1 = (byte)((g & 0x1C) * 0x08 + (b & 0xF8) / 0x08);
                    c = IconQuell.GetPixel(X + 1, Y);
                    r = c.R; g = c.G; b = c.B;
                    HighByte2 = (byte)((r & 0xF8) + (g & 0xE0) / 0x20);
                    LowByte2 = (byte)((g & 0x1C) * 0x08 + (b & 0xF8) / 0x08);
                    // The left pixel of the pair goes into the upper 16 bits and the right pixel
                    // into the lower 16 bits.
                    Farbe = (uint)(HighByte1 * 0x01000000 + LowByte1 * 0x010000 + HighByte2 * 0x0100 + LowByte2);
                    // Index Y×64 + X/2: the constant works as the row width because 128 pixels / 2
                    // = 64 entries.
                    testBild[Y * BYTES_PRO_LOKBILD_DATEN_NACHRICHT + X / 2] = Farbe;
                }
            }

            // Disabling the form keeps button clicks from starting a second transfer or moving the
            // picture while the loops below pump messages with DoEvents.
            Enabled = false;

            //--- Aus dem 4-Byte-Format 3K Lokbilddaten erstellen ---
            for (i = 0; i < 3072; i++)
            {
                // Most significant byte first, so each pixel pair becomes H1 L1 H2 L2 and each
                // pixel reaches lokbildDaten in big-endian order.
                lokbildDaten[i * 4] = (byte)((testBild[i] & 0xFF000000) / 0x1000000);
                lokbildDaten[i * 4 + 1] = (byte)((testBild[i] & 0x00FF0000) / 0x010000);
                lokbildDaten[i * 4 + 2] = (byte)((testBild[i] & 0x0000FF00) / 0x0100);
                lokbildDaten[i * 4 + 3] = (byte)(testBild[i] & 0x000000FF);
            }

            //--- Nachrichten vorbereiten ---
            for (i = 0; i < 200; i++)
            {
                // Marks every row first; rows 0 to 192 are overwritten below, so only rows 193 to
                // 199 keep 0x4B.
                nachrichten[i, 0] = 0x4B;
                nachrichten[i, 2] = 0;
            }

            // Header packet: byte 2 = 5 is its length including the CRC, so
            // sendeNachrichtAnCommander puts the checksum at index 4, right after the position
            // byte.
            nachrichten[0, 0] = 0x59;
            nachrichten[0, 1] = 0x15;
            nachrichten[0, 2] = 0x05;
            nachrichten[0, 3] = lokbildPosition;

            // Row i+1 carries slice i, bytes i×64 to i×64+63 of lokbildDaten. Byte 3 holds the
            // slice number 0 to 191, which fits in one byte.
            for (i = 0; i < 192; i += 1)
            {
                nachrichten[i + 1, 0] = 0x59;     //--- Startbyte Nachricht
                nachrichten[i + 1, 1] = 0x14;     //--- Kommando Lokbilddaten senden
                nachrichten[i + 1, 2] = 0x45;     //--- Länge der Nachricht mit CRC-Byte (4+64+1)
                nachrichten[i + 1, 3] = (byte)(i & 0xFF);
                //--- 64 Bytes Lokbilddaten kopieren
                for (j = 0; j < BYTES_PRO_LOKBILD_DATEN_NACHRICHT; j++)
                {
                    // Example: i = 191 copies bytes 12224 to 12287, the end of lokbildDaten.
                    nachrichten[i + 1, 4 + j] = lokbildDaten[i * BYTES_PRO_LOKBILD_DATEN_NACHRICHT + j];    //--- Nutzdaten
                }
            }

            //--- Wartebalken in Betrieb nehmen ---
            pgbFortschritt.Value = 0;
            pgbFortschritt.Maximum = 100;
            pgbFortschritt.Visible = true;
            // Pumps pending window messages so the form can repaint before the transfer loop
            // starts.
            for (i = 0; i < 100; ++i)
                Application.DoEvents();

            // ### schrittweise die Übertragung des Lokbildes zum Commander starten ###
            while (ergebnisLokbildUebertragen != 100)
            {
                //doEvents-Aufruf hinzugefügt, um bei langen Operationen das Fortschrittsbalken
                //usw. zu aktualisieren und sie aufrechtzuerhalten. Dies jedoch ohne die Notwendigkeit von Multithreading.
                Application.DoEvents();

                // One step runs per pass of the loop. The loop ends only when
                // ergebnisLokbildUebertragen is set to 100, which every terminal branch does after
                // its message box.
                switch (schritt)
                {

                    // Scans down from row 199 to the last row starting with 0x59, which is row
                    // 192, and then adds one, so j = 193. SCHRITT_PAKET_KOPIEREN decrements before
                    // sending, which makes the first packet sent row 192.
                    case 0: //--- die letzte vorbereitete Nachricht suchen ---
                        {
                            j = 199;
                            //-- die synchronisierte letzte Position finden
                            while (nachrichten[j, 0] != 0x59)
                            {
                                // Stops at row 192 because rows 193 to 199 still hold 0x4B.
                                j--;
                            }
                            j++;
                            //-------------------------------------------------------
                            schritt = SCHRITT_COMMANDER_SUCHEN;
                        }
                        break;

                    case SCHRITT_COMMANDER_SUCHEN: //--- sucht den Commander am COM-Port ---
                        {
                            // The search returns 1 when a device answered correctly, 2 when the
                            // reply passed the CRC check but byte 3 was not 0x59, and 0 when
                            // nothing usable was found.
                            sendeStatus = commanderSuchenSynchronisation();
                            switch (sendeStatus)
                            {
                                case 2: //--- Der Commander ist nicht im Lokbilder-Menü. ---
                                    {
                                        //-------------------------------------------------------
                                        schritt = SCHRITT_NICHT_IM_LOKBILDER_MENUE;
                                    }
                                    break;
                                case 1: //--- Der Commander wurde erkannt. ---
                                    {
                                        //-------------------------------------------------------
                                        schritt = SCHRITT_COMMANDER_ERKANNT;
                                    }
                                    break;
                                default: //--- Es wurde kein Commander gefunden. ---
                                    {
                                        //-------------------------------------------------------
                                        schritt = SCHRITT_KEIN_COMMANDER_GEFUNDEN;
                                    }
                                    break;
                            }
                        }
                        break;

                    case SCHRITT_COMMANDER_ERKANNT:
                        {
                            // The progress value is 200 - j, so it runs from 8 for the first data
                            // packet (j = 192) to 200 when the header (j = 0) is sent.
                            pgbFortschritt.Maximum = 200;
                            pgbFortschritt.Value = 0;
                            //-------------------------------------------------------
                            schritt = SCHRITT_PAKET_KOPIEREN;
                        }
                        break;

                    case SCHRITT_NICHT_IM_LOKBILDER_MENUE: //--- Commander nicht im Lokbilder-Menü ---
                        {
                            MessageBox.Show(
                                "Der Commander ist nicht im Menü Lokbilder übertragen!\n\r" +
                                "Bitte wechseln Sie in das Menü 'Lokbilder übertragen' und\n\r" +
                                "starten dann die Übertragung erneut.",
                                "Fehler...", MessageBoxButtons.OK);
                            //-------------------------------------------------------
                            ergebnisLokbildUebertragen = 100;
                        }
                        break;

                    case SCHRITT_KEIN_COMMANDER_GEFUNDEN: //--- kein Commander gefunden ---
                        {
                            MessageBox.Show(
                                "Es wurde kein Commander gefunden!\n\r" +
                                "Bitte prüfen Sie die USB-Verbindung zum Commander.",
                                "Fehler...", MessageBoxButtons.OK);
                            //-------------------------------------------------------
                            ergebnisLokbildUebertragen = 100;
                        }
                        break;

                    case SCHRITT_PAKET_KOPIEREN:
                        {
                            // j is unsigned, so decrementing it at 0 would wrap around to
                            // 4294967295 and index outside the table.
                            if (j > 0)
                            {
                                j--;
                            }
                            //--- bearbeitetes Lokbilddatenpaket kopieren ---
                            for (i = 0; i < 69; i++)
                            {
                                // Always copies all 69 bytes; for the 5-byte header,
                                // sendeNachrichtAnCommander writes only the number of bytes given
                                // in byte 2.
                                nachricht[i] = nachrichten[j, i];
                            }
                            pgbFortschritt.Value = 200 - (int)j;
                            //-------------------------------------------------------
                            schritt = SCHRITT_PAKET_SENDEN;
                        }
                        break;

                    case SCHRITT_PAKET_SENDEN:
                        {
                            // The command byte selects the call. Data packets (0x14) and the
                            // header (0x15) both expect a 5-byte reply, with timeout intervals 1
                            // and 0x28. The sender turns these into tick limits of 2 and 80, so
                            // the wait ends on the 3rd and the 81st tick.
                            switch (nachricht[1])
                            {
                                case 0x14:
                                    {
                                        sendeStatus = sendeNachrichtAnCommander(nachricht, 4 + BYTES_PRO_LOKBILD_DATEN_NACHRICHT + 1, 5, 1);
                                    }
                                    break;
                                case 0x15:
                                    {
                                        sendeStatus = sendeNachrichtAnCommander(nachricht, 5, 5, 0x28);
                                    }
                                    break;
                            }
                            // 0 means the reply was good; every other value counts as a failure
                            // and leaves schritt unchanged, so the same packet is sent again.
                            switch (sendeStatus)
                            {
                                case 0:
                                    {
                                        versuche = 3;
                                        // j reaches 0 only after the header row has been sent, so
                                        // success is reported only after the last packet of the
                                        // transfer.
                                        if (j == 0)
                                        {
                                            MessageBox.Show("Das Lokbild wurde erfolgreich zum Commander übertragen!", "Fertig...", MessageBoxButtons.OK);
                                            ergebnisLokbildUebertragen = 100;
                                        }
                                        else
                                        {
                                            // Goes back to the copy step, which decrements j and
                                            // takes the next lower row.
                                            schritt = SCHRITT_PAKET_KOPIEREN;
                                        }
                                    }
                                    break;

                                // Any other result is a failure. The step stays at
                                // SCHRITT_PAKET_SENDEN, so on the next loop the same packet is
                                // sent again. Starting from 3, the transfer is abandoned after the
                                // fourth failure in a row, when versuche drops below 0.
                                case 1:
                                case 5:
                                case SENDE_FEHLER_PROGRAMM_IO_EXCEPTION:
                                case 0x84:
                                default:
                                    {
                                        versuche--;
                                        if (versuche < 0)
                                        {
                                            MessageBox.Show(
                                                "Das Lokbild wurde nicht korrekt übertragen.\n\r" +
                                                "Bitte prüfen Sie die USB-Verbindung zum Commander\n\r" +
                                                "und starten die Übertragung erneut.",
                                                "Fehler...", MessageBoxButtons.OK);
                                            ergebnisLokbildUebertragen = 100;
                                        }
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }
            // Every way out of the loop reaches this point, so the form is always enabled again.
            pgbFortschritt.Visible = false;
            Enabled = true;
        }

        /// <summary>
        /// Probes serial ports: j runs from 1 to 99 and the port number is j/2 + 1, so COM1 is
        /// tried once and COM2 to COM50 twice each. On each port that opens, it sends a 20-byte
        /// synchronisation request and waits for 27 bytes or a timeout. If the reply length and CRC
        /// are good, byte 3 decides: 0x59 gives result 1 and the port is left open for the
        /// following sends; any other value gives result 2 and the search stops. All exceptions are
        /// caught, so a port that fails just ends in 0 and the search moves on.
        /// </summary>
        private uint commanderSuchenSynchronisation()
        {
            uint j = 0;
            uint x = 0;
            // Step 1 rewrites bytes 0 to 7 on every attempt; bytes 8 to 19 keep these starting
            // values and are sent as well.
            byte[] synchronisationAnforderungsNachricht = {
                0x59,0x00,0x08,0x0f,0x0e,0x0d,0x0c,0x0b,
	            0x0a,0x09,0x08,0x07,0x06,0x05,0x04,0x03,
	            0x02,0x01,0x00,0x00};
            // 31-byte receive buffer. Replies are read into the front of it, so bytes from an
            // earlier attempt can remain past the end of a shorter reply.
            byte[] empfangsSammlerPuffer = {
                0x00,0x01,0x02,0x03,0x04,0x05,0x06,0x07,
                0x08,0x09,0x0a,0x0b,0x0c,0x0d,0x0e,0x0f,
                0x10,0x11,0x12,0x13,0x14,0x15,0x16,0x17,
                0x18,0x19,0x1a,0x1b,0x1c,0x1d,0x1e};
            uint testLaenge = 0;
            uint ergebnisSuchenCommander = 0;
            uint schritt = 1;
            byte berechneteCRC = 0;
            byte eingegangeneCRC = 0;

            // With the loop condition j < 100, at most 99 attempts are made.
            uint anzahlSuchversuche = 100;

            bool flagErfolgreich = false;
            pgbFortschritt.Maximum = (int)anzahlSuchversuche;
            pgbFortschritt.Value = 0;
            Application.DoEvents();
            for (j = 1; (j < anzahlSuchversuche); j++)
            {
                pgbFortschritt.Value = ((int)j);
                try
                {
                    // SerialPort does not allow PortName to change while the port is open, so the
                    // port is closed first.
                    if (comPort.IsOpen)
                    {
                        comPort.Close();
                    }
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
                try
                {
                    // Example: j = 1 gives COM1, and j = 2 and j = 3 both give COM2.
                    comPort.PortName = "COM" + (j / 2 + 1);
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
                try
                {
                    // A port that does not exist throws here; the exception is swallowed, IsOpen
                    // stays false, and the attempt is skipped.
                    comPort.Open();
                }
                catch (System.IO.IOException ex)
                {
                    string s = ex.Message;
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
                try
                {
                    flagErfolgreich = comPort.IsOpen;
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
                if (flagErfolgreich)
                {
                    try
                    {
                        // Drops bytes left over from earlier traffic, so that they are not counted
                        // as the reply.
                        comPort.DiscardInBuffer();
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }

                    schritt = 1;
                    while (schritt != 1000)
                    {
                        //doEvents-Aufruf hinzugefügt, um bei langen Operationen das Fortschrittsbalken
                        //usw. zu aktualisieren und sie aufrechtzuerhalten. Dies jedoch ohne die Notwendigkeit von Multithreading.
                        Application.DoEvents();

                        switch (schritt)
                        {
                            case 1: //--- Synchronisationsnachricht erstellen ---
                                {
                                    // Rebuilds the request header; the CRC in byte 7 covers bytes
                                    // 0 to 6.
                                    synchronisationAnforderungsNachricht[0x00] = 0x59;
                                    synchronisationAnforderungsNachricht[0x01] = 0x00;
                                    synchronisationAnforderungsNachricht[0x02] = 0x08;
                                    synchronisationAnforderungsNachricht[0x03] = 0x00;
                                    synchronisationAnforderungsNachricht[0x04] = 0x01;
                                    synchronisationAnforderungsNachricht[0x05] = 0x03;
                                    synchronisationAnforderungsNachricht[0x06] = 0xE8;
                                    synchronisationAnforderungsNachricht[0x07] = crc8BerechnenByte(synchronisationAnforderungsNachricht, 7); //--- Sicherheits-CRC
                                    // The timer stays off until the request has been written, so
                                    // the timeout counts from the moment of sending.
                                    tmrAntwortTimeout.Enabled = false;
                                    //-------------------------------------------------------
                                    schritt = 2;
                                }
                                break;
                            case 2: //--- Antwortsammler vorbereiten und Nachricht senden ---
                                {
                                    try
                                    {
                                        // Writes all 0x14 = 20 bytes one at a time; a failed write
                                        // ends this attempt without waiting.
                                        for (x = 0; x < 0x14; x++)
                                        {
                                            comPort.Write(
                                                synchronisationAnforderungsNachricht,
                                                (int)x, 1);
                                        }
                                        flagAntwortTimeout = false;
                                        zaehlerTimeoutAntwort = 0;
                                        // With a limit of 1, the flag is set on the second tick
                                        // after the timer is enabled.
                                        zeitTimeoutAntwort = 1;
                                        tmrAntwortTimeout.Enabled = true;
                                        //-------------------------------------------------------
                                        schritt = 100;
                                    }
                                    catch (System.IO.IOException exc)
                                    {
                                        schritt = 1000;
                                        string s = exc.Message;
                                    }
                                    catch (Exception exc)
                                    {
                                        schritt = 1000;
                                        string s = exc.Message;
                                    }
                                }
                                break;

                            case 100: //--- auf die Antwort warten ---
                                {
                                    try
                                    {
                                        // 0x1B = 27 bytes must be waiting. The break inside the
                                        // try leaves the switch, so the timeout check below is
                                        // skipped on that pass.
                                        if (comPort.BytesToRead >= 0x1B)
                                        {
                                            schritt = 101;
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                    }
                                    if (flagAntwortTimeout)
                                    {
                                        // Step 200 clears the input and ends the attempt with the
                                        // result still 0, so the outer loop goes on to the next j.
                                        schritt = 200;
                                        break;
                                    }
                                }
                                break;
                            //-------------------------------------------------------

                            case 200: //--- Zeitüberschreitung ---
                                {
                                    //--- COM-Port leeren ---
                                    try
                                    {
                                        comPort.DiscardInBuffer();
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                    }
                                    //-------------------------------------------------------
                                    schritt = 1000;
                                }
                                break;
                            //-------------------------------------------------------

                            case 101:
                                {
                                    // Reads at most 27 bytes, even if more are waiting.
                                    testLaenge = (uint)comPort.BytesToRead;
                                    try
                                    {
                                        for (x = 0; x < testLaenge && x < 0x1b; x++)
                                        {
                                            empfangsSammlerPuffer[x] = (byte)comPort.ReadByte();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                    }

                                    // Byte 2 is taken as the reply length; 0, or anything longer
                                    // than the 31-byte buffer, is rejected before it can index
                                    // outside the buffer.
                                    if (empfangsSammlerPuffer[0x02] < 1 || empfangsSammlerPuffer[0x02] > empfangsSammlerPuffer.Length)
                                    {
                                        schritt = 1000;
                                        break;
                                    }
                                    // Example: a length of 27 checks the CRC of bytes 0 to 25
                                    // against byte 26.
                                    berechneteCRC = crc8BerechnenByte(empfangsSammlerPuffer, empfangsSammlerPuffer[0x02] - 1);
                                    eingegangeneCRC = empfangsSammlerPuffer[empfangsSammlerPuffer[0x02] - 1];
                                    if (eingegangeneCRC != berechneteCRC)
                                    {
                                        schritt = 1000;
                                    }
                                    else
                                    {
                                        if (empfangsSammlerPuffer[0x03] != 0x59)
                                        {
                                            schritt = 1000;
                                            // A reply that passes the checks but does not carry
                                            // 0x59 ends the whole search with 2, through the check
                                            // after the port is closed.
                                            ergebnisSuchenCommander = 2;
                                        }
                                        else
                                        {
                                            // Returns at once with the port still open, skipping
                                            // the Close below, because sendeNachrichtAnCommander
                                            // writes to this open port.
                                            comPortCommander = (j / 2) + 1;

                                            ergebnisSuchenCommander = 1;
                                            pgbFortschritt.Value = pgbFortschritt.Maximum;
                                            schritt = 1000;
                                            return ergebnisSuchenCommander;
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    try
                    {
                        // Reached only after a failed attempt on this port.
                        comPort.Close();
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }
                }
                // A result of 2 stops the search; 0 goes on to the next port.
                if (ergebnisSuchenCommander != 0)
                {
                    break;
                }
            }
            return ergebnisSuchenCommander;
        }

        /// <summary>
        /// Table-driven CRC-8 over the first laenge bytes: it starts at 0xFF, XORs each byte into
        /// the register, looks the result up in the table and inverts the looked-up value with
        /// 0xFF. With laenge 0 it returns 0xFF. Senders and receivers must use this same routine
        /// for the checksums to match.
        /// </summary>
        private byte crc8BerechnenByte(byte[] nachricht, int laenge)
        {
            byte a;
            byte crc = 0xFF;
            for (a = 0; a < laenge; a++)
            {
                crc = (byte)((crc ^ (nachricht[a] & 0xFF)) & 0xFF);
                crc = (byte)((0xFF ^ tabCRC8[crc]) & 0xFF);
            }
            return crc;
        }

        /// <summary>
        /// Ends a wait: when the count passes zeitTimeoutAntwort it sets the flag and stops the
        /// timer. Example: a limit of 2 sets the flag on the third tick. The polling loops check
        /// the flag between DoEvents calls.
        /// </summary>
        private void tmrAntwortTimeout_Tick(object sender, EventArgs e)
        {
            zaehlerTimeoutAntwort++;
            if (zaehlerTimeoutAntwort > zeitTimeoutAntwort)
            {
                flagAntwortTimeout = true;
                tmrAntwortTimeout.Enabled = false;
            }
        }

        /// <summary>
        /// Sends one message on the already open comPort and waits for a reply of laengeDerAntwort
        /// bytes. Results: 0 is success, 1 is a timeout, 2 means reply byte 3 was 1, 3 is a length
        /// mismatch, 4 is an unexpected command echo, 5 is a CRC error, 0x83 and 0xc8 are
        /// exceptions, and any other status byte from the reply is passed back as it is.
        /// </summary>
        private uint sendeNachrichtAnCommander(byte[] nachricht, uint laengeDerNachricht, uint laengeDerAntwort, uint intervallTimeout)
        {
            uint schritt = 1;
            uint ergebnisSende = 0;
            uint i = 0;
            byte[] empfangsSammlerPuffer = new byte[0x104];
            uint testLaenge = 0;
            byte crc = 0;

            while (schritt != 1000)
            {
                //doEvents-Aufruf hinzugefügt, um bei langen Operationen das Fortschrittsbalken
                //usw. zu aktualisieren und sie aufrechtzuerhalten. Dies jedoch ohne die Notwendigkeit von Multithreading.
                Application.DoEvents();

                switch (schritt)
                {

                    // The CRC is written into the caller's array at index length-1, where the
                    // length comes from byte 2. Example: a data packet has 0x45 = 69, so the CRC
                    // of bytes 0 to 67 goes into byte 68.
                    case 1:
                        { //--- Nachricht senden und anschließend auf Antwort warten ---
                            //--- Prüfsumme ergänzen ---
                            nachricht[nachricht[2] - 1] = crc8BerechnenByte(nachricht, nachricht[2] - 1);

                            tmrAntwortTimeout.Enabled = false;
                            //--- irgendwelche vorigen Antworten löschen ---
                            try
                            {
                                // Stale bytes would otherwise be read as part of this message's
                                // reply.
                                comPort.DiscardInBuffer();
                            }
                            catch (Exception ex)
                            {
                                string s = ex.Message;
                            }
                            //-------------------------------------------------------
                            schritt = 2;
                        }
                        break;

                    case 2: //--- Sende die Nachricht zum Commander ---
                        {
                            try
                            {
                                //--- Die Kontrollnachricht senden wir nicht, stattdessen warten wir... ---
                                if (nachricht[0x01] != 0x46)
                                {
                                    // Writes exactly the length given in byte 2. A message with
                                    // command 0x46 is not written at all, but the code still waits
                                    // for a reply to it.
                                    comPort.Write(nachricht, 0, nachricht[0x02]);
                                }
                            }
                            catch (System.IO.IOException exc)
                            {
                                ergebnisSende = SENDE_FEHLER_PROGRAMM_IO_EXCEPTION;
                                schritt = 1000;
                                string s = exc.Message;
                                // With schritt at 1000, continue goes back to the loop test and
                                // leaves the loop with the error code.
                                continue;

                            }
                            catch (Exception exc)
                            {
                                ergebnisSende = 0xc8;
                                schritt = 1000;
                                string s = exc.Message;
                                continue;
                            }
                            //--- Warten auf Antwort vom Commander ---
                            flagAntwortTimeout = false;
                            zaehlerTimeoutAntwort = 0;
                            // The tick limit is twice the interval; the wait ends on the tick
                            // after the limit is reached.
                            zeitTimeoutAntwort = (int)intervallTimeout * 2;
                            tmrAntwortTimeout.Enabled = true;
                            //-------------------------------------------------------
                            schritt = 100;
                        }
                        break;

                    case 100:  //--- Ist eine Antwort am COM-Port eingegangen? ---
                        {
                            // The reply is only read once the full expected byte count is waiting.
                            // If both hold on the same pass, the later timeout check overrides
                            // this and the pass counts as a timeout.
                            try
                            {
                                //--- Prüfe ob die Antwortnachricht vollständig ist ---
                                if (comPort.BytesToRead >= laengeDerAntwort)
                                {
                                    schritt = 101;
                                }
                            }
                            catch (System.IO.IOException exc)
                            {
                                ergebnisSende = SENDE_FEHLER_PROGRAMM_IO_EXCEPTION;
                                schritt = 1000;
                                string s = exc.Message;
                                continue;
                            }
                            catch (Exception exc)
                            {
                                ergebnisSende = 0xc8;
                                schritt = 1000;
                                string s = exc.Message;
                                continue;
                            }
                            //--- Hat der Timer das Zeitlimit erreicht? ---
                            if (flagAntwortTimeout)
                            {
                                // The timeout is checked after the byte count, so it still applies
                                // when the reply is only partly in.
                                schritt = 200;
                            }
                        }
                        break;
                    //-------------------------------------------------------

                    case 200: //--- Zeitüberschreitung: keine vollständige Antwort ---
                        {
                            // A timeout gives result 1, and any partial reply is discarded.
                            ergebnisSende = 1;
                            try
                            {
                                comPort.DiscardInBuffer();
                            }
                            catch (Exception ex)
                            {
                                string s = ex.Message;
                            }
                            schritt = 1000;
                        }
                        break;
                    //-------------------------------------------------------

                    case 101: //--- Die erwartete Antwort ist bereits eingegangen ---
                        { //--- COM-Port auslesen---
                            try
                            {
                                testLaenge = (uint)comPort.BytesToRead;
                                //--- Pufferüberlauf verhindern ---
                                if (testLaenge > empfangsSammlerPuffer.Length)
                                {
                                    // Reads at most 0x104 = 260 bytes, so the buffer cannot
                                    // overflow.
                                    testLaenge = (uint)empfangsSammlerPuffer.Length;
                                }
                                for (i = 0; i < testLaenge; i++)
                                {
                                    empfangsSammlerPuffer[i] = (byte)comPort.ReadByte();
                                }
                            }
                            catch (System.IO.IOException exc)
                            {
                                ergebnisSende = SENDE_FEHLER_PROGRAMM_IO_EXCEPTION;
                                schritt = 1000;
                                string s = exc.Message;
                                continue;
                            }
                            catch (Exception exc)
                            {
                                ergebnisSende = 0xc8;
                                schritt = 1000;
                                string s = exc.Message;
                                continue;
                            }
                            //--- prüfe, ob die Länge der Nachricht der erwarteten Länge entspricht ---
                            if (laengeDerAntwort != empfangsSammlerPuffer[2])
                            {
                                // Reply byte 2 must equal the expected length; this check also
                                // comes before the CRC check, so byte 2 is known to be in range
                                // there.
                                ergebnisSende = 3;
                                schritt = 1000;
                                continue;
                            }
                            //--- prüfe die Prüfsumme ---
                            crc = crc8BerechnenByte(empfangsSammlerPuffer, empfangsSammlerPuffer[2] - 1);
                            // The CRC covers all bytes of the reply except the last, which holds
                            // the received checksum.
                            if (crc != empfangsSammlerPuffer[empfangsSammlerPuffer[2] - 1])
                            {
                                ergebnisSende = 5;
                                schritt = 1000;
                                continue;
                            }
                            //--- stimmt der Parameter? ---
                            if (empfangsSammlerPuffer[1] != nachricht[1] && empfangsSammlerPuffer[1] != 0x43)
                            {
                                // Reply byte 1 must echo the command byte of the sent message or
                                // be 0x43.
                                ergebnisSende = 4;
                                schritt = 1000;
                                continue;
                            }

                            // Reply byte 3 is the device status: 0 is success, 1 becomes 2, and
                            // any other value is returned as it is.
                            switch (empfangsSammlerPuffer[3])
                            {
                                case 0:
                                    {
                                        ergebnisSende = 0;
                                    }
                                    break;
                                case 1:
                                    {
                                        ergebnisSende = 0x02;
                                    }
                                    break;
                                default:
                                    {
                                        ergebnisSende = empfangsSammlerPuffer[3];
                                    }
                                    break;
                            }
                            schritt = 1000;
                        }
                        break;
                    //-------------------------------------------------------
                }
            }
            return ergebnisSende;
        }

        private void pgbFortschritt_Click(object sender, EventArgs e)
        {

        }

        private void gpbBildteil_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Needs a loaded picture, because ShowICON reads the image in picLokbild.
        /// </summary>
        private void cmdShowLokbildKlein_Click(object sender, EventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            ShowICON();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void picLokbild_Click(object sender, EventArgs e)
        {

        }

        private void picLokbild_MouseDown(object sender, MouseEventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            MAUS = 1;
            // Control.MousePosition gives screen coordinates, so the drag delta stays correct
            // while the control itself moves.
            MAUS_X_ALT = Control.MousePosition.X;
            MAUS_Y_ALT = Control.MousePosition.Y;
        }

        private void picLokbild_MouseUp(object sender, MouseEventArgs e)
        {
            MAUS = 0;
        }

        /// <summary>
        /// Moves the photo by the change in cursor position since the last event. Example: Left =
        /// -100 and a 10-pixel move to the right give Left = -90 and OffsetX = 90. Unlike the arrow
        /// buttons, dragging has no limits.
        /// </summary>
        private void picLokbild_MouseMove(object sender, MouseEventArgs e)
        {
            if (picVorlage.Image == null)
                return;
            if (MAUS == 1)
            {
                picLokbild.Left = (picLokbild.Left - MAUS_X_ALT) + Control.MousePosition.X;
                picLokbild.Top = (picLokbild.Top - MAUS_Y_ALT) + Control.MousePosition.Y;
                OffsetX = picLokbild.Left * -1;
                OffsetY = picLokbild.Top * -1;
                // The stored position moves along with the cursor, so each event applies only its
                // own movement.
                MAUS_X_ALT = Control.MousePosition.X;
                MAUS_Y_ALT = Control.MousePosition.Y;
            }
        }

        /// <summary>
        /// Runs the same 5-6-5 packing into testBild as the transfer handler, without sending
        /// anything. The transfer repeats the packing itself, so this handler has no effect on what
        /// is sent.
        /// </summary>
        private void cmdConvert_Click(object sender, EventArgs e)
        {
            //--- Umwandlung in RGB-Format (5,6,5)
            Color c = new Color();

            pgbFortschritt.Maximum = 47;
            pgbFortschritt.Visible = true;

            byte r, g, b;
            byte HighByte1, LowByte1, HighByte2, LowByte2;
            uint Farbe;
            double Wert;

            Bitmap IconQuell = (Bitmap)picLokbildKlein.Image;

            // Only shown in the label.
            Wert = IconQuell.Height / picLokbild.Height;
            lblZoomfaktor.Text = Wert.ToString();

            for (Y = 0; Y < 48; Y++)
            {
                pgbFortschritt.Value = Y;
                for (X = 0; X < 128; X += 2)
                {
                    c = IconQuell.GetPixel(X, Y);
                    r = c.R; g = c.G; b = c.B;
                    HighByte1 = (byte)((r & 0xF8) + (g & 0xE0) / 0x20);
                    LowByte1 = (byte)((g & 0x1C) * 0x08 + (b & 0xF8) / 0x08);
                    c = IconQuell.GetPixel(X + 1, Y);
                    r = c.R; g = c.G; b = c.B;
                    HighByte2 = (byte)((r & 0xF8) + (g & 0xE0) / 0x20);
                    LowByte2 = (byte)((g & 0x1C) * 0x08 + (b & 0xF8) / 0x08);
                    // Left pixel in the upper 16 bits and right pixel in the lower 16 bits, as in
                    // the transfer handler.
                    Farbe = (uint)(HighByte1 * 0x01000000 + LowByte1 * 0x010000 + HighByte2 * 0x0100 + LowByte2);
                    testBild[Y * BYTES_PRO_LOKBILD_DATEN_NACHRICHT + X / 2] = Farbe;
                }
            }
        }

        private void picVorlage_Click(object sender, EventArgs e)
        {

        }

        private void LokbildKonverter_Load(object sender, EventArgs e)
        {
            // Tooltip texts for the controls; they do not affect behaviour.
            ttpTipps.SetToolTip(cmdBildLaden,"neue Bildvorlage laden");
            ttpTipps.SetToolTip(cmdNachOben, "Bildausschnitt nach oben");
            ttpTipps.SetToolTip(cmdNachLinks, "Bildausschnitt nach links");
            ttpTipps.SetToolTip(cmdNachRechts, "Bildausschnitt nach rechts");
            ttpTipps.SetToolTip(cmdNachUnten, "Bildausschnitt nach unten");
            ttpTipps.SetToolTip(cmdInDieMitte, "Bildausschnitt zentrieren");
            ttpTipps.SetToolTip(cmdScanFaktorVerkleinern, "Zoomfaktor vergrößern");
            ttpTipps.SetToolTip(cmdScanFaktorVergroessern, "Zoomfaktor verkleinern");
            ttpTipps.SetToolTip(cmdAnBreiteAusrichten, "Lokbild an der Bildbreite ausrichten");
            ttpTipps.SetToolTip(cmdAnHoeheAusrichten, "Lokbild an der Bildhöhe ausrichten");
            ttpTipps.SetToolTip(cmdUebertrageLokbild, "Lokbild an den Commander senden");
            ttpTipps.SetToolTip(cmdShowLokbildKlein, "Vorschaubild aktualisieren");
            ttpTipps.SetToolTip(cmdBeenden, "Programm beenden");
            ttpTipps.SetToolTip(CopyRight, "Beispiel Software - M. Muster, 12345 Musterstadt");
        }

        private void cmdInDieMitte_Click(object sender, EventArgs e)
        {
            // Centres the photo in the 640×240 frame and takes the pan offsets from the new
            // position.
            picLokbild.Left = 320 - picLokbild.Width / 2;
            // Example: a photo 1200 pixels wide gets Left = 320 - 600 = -280, so OffsetX = 280.
            picLokbild.Top = 120 - picLokbild.Height / 2;
            OffsetX = picLokbild.Left * -1;
            OffsetY = picLokbild.Top * -1;
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container only when called with disposing set,
            // then lets the base Form release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
