/*
 * Tests the LokbildKonverter form with xUnit by reading its private fields through reflection and
 * pressing its buttons with PerformClick. Each test body runs inside Testlauf on its own STA
 * thread, which creates and shows the form, runs the steps and disposes the form. Laden writes a
 * generated photo and loads it through the file dialog, MitDialog closes whatever dialog or
 * message box a click opens, and PruefeVorschau checks the 128×48 preview against the photo. xUnit
 * builds a new instance per test, so each test gets its own temporary folder, and the assembly
 * attribute runs the tests one after another.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lokbilder.Tests
{
    public class LokbildKonverterTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the folders of the tests apart; the constructor creates it
        /// and Dispose deletes it with its contents.
        /// </summary>
        readonly string ordner = Path.Combine(Path.GetTempPath(), "lokbilder-" + Guid.NewGuid().ToString("N"));
        LokbildKonverter form;
        /// <summary>
        /// The photo last written by Laden, kept so that PruefeVorschau can compare the preview
        /// with its pixels.
        /// </summary>
        Bitmap foto;

        public LokbildKonverterTests()
        {
            Directory.CreateDirectory(ordner);
        }

        public void Dispose()
        {
            Directory.Delete(ordner, true);
        }

        //--- Start und Beenden ---
        [Fact]
        public void StartSetztTooltipsUndBeendenSchliesst()
        {
            Testlauf(() =>
            {
                var tipps = Feld<ToolTip>("ttpTipps");
                // Each of these controls must have a non-empty tooltip once the form is shown.
                foreach (var name in new[] { "cmdBildLaden", "cmdNachOben", "cmdNachLinks", "cmdNachRechts", "cmdNachUnten",
                    "cmdInDieMitte", "cmdScanFaktorVerkleinern", "cmdScanFaktorVergroessern", "cmdAnBreiteAusrichten",
                    "cmdAnHoeheAusrichten", "cmdUebertrageLokbild", "cmdShowLokbildKlein", "cmdBeenden", "CopyRight" })
                    Assert.NotEqual("", tipps.GetToolTip(Feld<Control>(name)));
                // Application.Run blocks until the form closes, so a timer on the same thread
                // clicks Beenden after 100 ms; the form counts as closed only if it ends up
                // disposed.
                var zeitgeber = new System.Windows.Forms.Timer { Interval = 100 };
                zeitgeber.Tick += (s, e) => { zeitgeber.Stop(); Klick("cmdBeenden"); };
                zeitgeber.Start();
                Application.Run(form);
                Assert.True(form.IsDisposed);
            });
        }

        //--- Bild laden: Höhe passt (1280×480), Breite wird genommen (1000×480) ---
        [Theory]
        [InlineData(1280, 480, 2.0F)]
        [InlineData(1000, 480, 1.5625F)]
        public void BildLadenPasstZoomAn(int breite, int hoehe, float zoom)
        {
            Testlauf(() =>
            {
                string datei = Laden(breite, hoehe);
                // For 1280×480 both sides give 2.0 against the 640×240 frame; for 1000×480 the
                // test expects the width ratio 1000/640 = 1.5625, so the box becomes 640×307 while
                // the image keeps its full size.
                Assert.Equal(zoom, Feld<float>("ZOOM"));
                Assert.Equal(zoom.ToString(), Feld<Label>("lblZoomfaktor").Text);
                Assert.Equal(datei, Feld<Label>("lblFileName").Text);
                var bild = Feld<PictureBox>("picLokbild");
                Assert.Equal(new Size((int)(breite / zoom), (int)(hoehe / zoom)), bild.Size);
                Assert.Equal(new Size(breite, hoehe), bild.Image.Size);
            });
        }

        /// <summary>
        /// Cancelling the dialog and then loading a 16×16 file must leave no template image and an
        /// empty file name label.
        /// </summary>
        [Fact]
        public void AbbruchUndKleineDateiWerdenIgnoriert()
        {
            Testlauf(() =>
            {
                Feld<OpenFileDialog>("ofdDatei").InitialDirectory = ordner;
                MitDialog(() => Klick("cmdBildLaden"));
                Laden(16, 16);
                Assert.Null(Feld<PictureBox>("picVorlage").Image);
                Assert.Equal("", Feld<Label>("lblFileName").Text);
            });
        }

        //--- Verschieben mit den Pfeiltasten und Zentrieren ---
        [Fact]
        public void VerschiebenUndZentrieren()
        {
            Testlauf(() =>
            {
                Laden(1280, 480);
                var bild = Feld<PictureBox>("picLokbild");
                // The picture starts at Top 0, and moving down from there is expected to keep it
                // at 0. Up, up, down then gives −5, so one click moves 5 pixels.
                Klick("cmdNachUnten");
                Assert.Equal(0, bild.Top);
                Klick("cmdNachOben");
                Klick("cmdNachOben");
                Klick("cmdNachUnten");
                Assert.Equal(-5, bild.Top);
                // 45 clicks ask for 225 pixels, yet OffsetX is expected to stop at 200; one click
                // back to the right then gives Left −195.
                for (int i = 0; i < 45; i++)
                    Klick("cmdNachLinks");
                Assert.Equal(200, Feld<int>("OffsetX"));
                Klick("cmdNachRechts");
                Assert.Equal(-195, bild.Left);
                PruefeVorschau();
                Klick("cmdInDieMitte");
                PruefeVorschau();
            });
        }

        //--- Verschieben mit der Maus ---
        [Fact]
        public void ZiehenMitDerMaus()
        {
            Testlauf(() =>
            {
                Laden(1280, 480);
                var bild = Feld<PictureBox>("picLokbild");
                // Maus passes event arguments at (0, 0), so the form has to take the drag from
                // Cursor.Position. Down at (300, 200) and a move to (260, 185) shift the picture
                // by (−40, −15); the move after MouseUp must not shift it again.
                Cursor.Position = new Point(300, 200);
                Maus("OnMouseDown");
                Cursor.Position = new Point(260, 185);
                Maus("OnMouseMove");
                Maus("OnMouseUp");
                Cursor.Position = new Point(200, 100);
                Maus("OnMouseMove");
                Assert.Equal(new Point(-40, -15), bild.Location);
                PruefeVorschau();
            });
        }

        //--- Zoomen und Ausrichten ---
        [Fact]
        public void ZoomenUndAusrichten()
        {
            Testlauf(() =>
            {
                Laden(1000, 480);
                // Moving the picture first makes the zoom and alignment buttons act on a shifted
                // picture, which PruefeVorschau then checks.
                for (int i = 0; i < 10; i++)
                    Klick("cmdNachLinks");
                Klick("cmdScanFaktorVergroessern");
                PruefeVorschau();
                Klick("cmdScanFaktorVerkleinern");
                PruefeVorschau();
                Klick("cmdAnHoeheAusrichten");
                Assert.Equal(2.0F, Feld<float>("ZOOM"));
                PruefeVorschau();
                Klick("cmdAnBreiteAusrichten");
                Assert.Equal(1.5625F, Feld<float>("ZOOM"));
                PruefeVorschau();
            });
        }

        //--- Umwandeln in RGB 5-6-5: Rot/Weiß in Zeile 0, Blau/Grün in Zeile 1 ---
        [Fact]
        public void UmwandelnPacktRgb565()
        {
            Testlauf(() =>
            {
                // No photo is loaded; the test paints four pixels directly into the preview bitmap
                // before converting.
                var klein = (Bitmap)Feld<PictureBox>("picLokbildKlein").Image;
                klein.SetPixel(0, 0, Color.Red);
                klein.SetPixel(1, 0, Color.White);
                klein.SetPixel(2, 1, Color.Blue);
                klein.SetPixel(3, 1, Color.Lime);
                Klick("cmdConvert");
                var testBild = Feld<uint[]>("testBild");
                // Two pixels go into one uint, the left one in the high half: red 0xF800 and white
                // 0xFFFF. A row of 128 pixels takes 64 entries, so index 65 holds the pixels (2,
                // 1) and (3, 1), blue 0x001F and green 0x07E0.
                Assert.Equal(0xF800FFFFu, testBild[0]);
                Assert.Equal(0x001F07E0u, testBild[64 + 1]);
            });
        }

        //--- Übertragen zum Commander (Stand-in stubs/commander.py) ---
        [Fact]
        public void UebertragenErreichtDenCommander()
        {
            Testlauf(() =>
            {
                Laden(1280, 480);
                Klick("cmdNachOben");
                Klick("cmdShowLokbildKlein");
                string meldung = Uebertragen("");
                Assert.Contains("erfolgreich", meldung);
                var klein = (Bitmap)Feld<PictureBox>("picLokbildKlein").Image;
                byte[] ppm = File.ReadAllBytes(Path.Combine(ordner, "lokbild_0.ppm"));
                // The header is 14 bytes long, followed by 128 × 48 pixels of three bytes each;
                // each byte must equal the preview colour cut to 5, 6 and 5 bits.
                int kopf = "P6\n128 48\n255\n".Length;
                Assert.Equal(kopf + 128 * 48 * 3, ppm.Length);
                for (int i = 0; i < 128 * 48; i++)
                {
                    Color c = klein.GetPixel(i % 128, i / 128);
                    Assert.Equal(new[] { c.R & 0xF8, c.G & 0xFC, c.B & 0xF8 },
                        new int[] { ppm[kopf + i * 3], ppm[kopf + i * 3 + 1], ppm[kopf + i * 3 + 2] });
                }
            });
        }

        [Theory]
        [InlineData("--ausserhalb", "nicht im Menü Lokbilder")]
        [InlineData(null, "kein Commander gefunden")]
        [InlineData("--stumm", "nicht korrekt übertragen")]
        [InlineData("--abweisen", "nicht korrekt übertragen")]
        public void UebertragenMeldetFehler(string commander, string erwartet)
        {
            Testlauf(() =>
            {
                Laden(1280, 480);
                // With null no process is started, so the form is expected to find no commander.
                Assert.Contains(erwartet, Uebertragen(commander));
            });
        }

        //--- Hilfen ---
        void Testlauf(Action ablauf)
        {
            Exception fehler = null;
            // WinForms controls need an STA thread; the form is created, used and disposed on this
            // one thread. As a background thread, a hung test cannot keep the process alive, and
            // the three-minute Join fails the test instead of blocking.
            var faden = new Thread(() =>
            {
                try
                {
                    form = new LokbildKonverter();
                    form.Show();
                    ablauf();
                }
                catch (Exception e)
                {
                    fehler = e;
                }
                form.Dispose();
            });
            faden.IsBackground = true;
            faden.SetApartmentState(ApartmentState.STA);
            faden.Start();
            Assert.True(faden.Join(TimeSpan.FromMinutes(3)), "Der Test hängt.");
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace of the
            // failure from the test thread.
            if (fehler != null)
                ExceptionDispatchInfo.Capture(fehler).Throw();
        }

        T Feld<T>(string name)
        {
            // GetField returns null for an unknown name, so a misspelt field name ends in a
            // NullReferenceException.
            return (T)typeof(LokbildKonverter).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        void Klick(string name)
        {
            Feld<Button>(name).PerformClick();
        }

        void Maus(string ereignis)
        {
            typeof(Control).GetMethod(ereignis, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Feld<PictureBox>("picLokbild"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
        }

        /// <summary>
        /// Runs the action and closes the dialog or message box that it opens, with its accept
        /// button when annehmen is set; returns its text.
        /// </summary>
        string MitDialog(Action aktion, bool annehmen = false)
        {
            string text = null;
            var zeitgeber = new System.Windows.Forms.Timer { Interval = 200 };
            // The timer ticks in the message loop of the modal dialog. While the topmost open form
            // is still the main form, the dialog has not appeared yet and the tick waits for the
            // next one.
            zeitgeber.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                if (dialog == form)
                    return;
                zeitgeber.Stop();
                // Only a message box has the msgbox_text field; for other dialogs the ?. yields
                // null.
                text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string;
                if (annehmen)
                    ((Button)dialog.AcceptButton).PerformClick();
                else
                    dialog.Close();
            };
            zeitgeber.Start();
            aktion();
            // Stopping again covers the case where the click opened no dialog at all.
            zeitgeber.Stop();
            return text;
        }

        /// <summary>
        /// Writes a photo of distinct colours in the test folder and loads it through the dialog.
        /// The name has no image extension, so that Mono's dialog makes no thumbnails.
        /// </summary>
        string Laden(int breite, int hoehe)
        {
            foto = new Bitmap(breite, hoehe, PixelFormat.Format24bppRgb);
            for (int y = 0; y < hoehe; y++)
                for (int x = 0; x < breite; x++)
                    foto.SetPixel(x, y, Color.FromArgb(x & 0xFF, y & 0xFF, (x >> 8) * 40 + (y >> 8) * 20));
            string datei = Path.Combine(ordner, "foto" + breite + ".lok");
            foto.Save(datei, ImageFormat.Bmp);
            Feld<OpenFileDialog>("ofdDatei").FileName = datei;
            MitDialog(() => Klick("cmdBildLaden"), true);
            return datei;
        }

        /// <summary>
        /// Makes the preview and checks that it shows the part of the photo where the frame shows
        /// it, taken from the picture box's position, with black outside the photo.
        /// </summary>
        void PruefeVorschau()
        {
            Klick("cmdShowLokbildKlein");
            var klein = (Bitmap)Feld<PictureBox>("picLokbildKlein").Image;
            var bild = Feld<PictureBox>("picLokbild");
            float zoom = Feld<float>("ZOOM");
            for (int y = 0; y < 48; y++)
                for (int x = 0; x < 128; x++)
                {
                    // 640 / 128 = 5 frame pixels per preview pixel. Example: Left −40, zoom 2 and
                    // x = 0 give photo column 80.
                    int fx = (int)((-bild.Left + x * 5.0) * zoom);
                    int fy = (int)((-bild.Top + y * 5.0) * zoom);
                    bool drin = fx >= 0 && fx < foto.Width && fy >= 0 && fy < foto.Height;
                    Assert.Equal((drin ? foto.GetPixel(fx, fy) : Color.Black).ToArgb(), klein.GetPixel(x, y).ToArgb());
                }
        }

        /// <summary>
        /// Starts the command station stand-in on COM3 in the test folder (none for null), sends
        /// the preview and returns the message the transfer ends with.
        /// </summary>
        string Uebertragen(string commander)
        {
            string vorher = Environment.CurrentDirectory;
            // The working directory moves to the test folder so that files written relative to it
            // land there; the finally block restores it.
            Environment.CurrentDirectory = ordner;
            Process station = null;
            if (commander != null)
            {
                string skript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/commander.py");
                station = Process.Start(new ProcessStartInfo("python3", "\"" + skript + "\" COM3 " + commander)
                {
                    WorkingDirectory = ordner,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                // Reading the first line of output waits until the process is up before the
                // transfer starts.
                station.StandardOutput.ReadLine();
            }
            try
            {
                return MitDialog(() => Klick("cmdUebertrageLokbild"));
            }
            finally
            {
                Environment.CurrentDirectory = vorher;
                // A process still running is killed so that the next test can use COM3 again.
                if (station != null && !station.HasExited)
                    station.Kill();
            }
        }
    }
}
