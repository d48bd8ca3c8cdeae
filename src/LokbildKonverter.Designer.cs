namespace Lokbilder
{
    partial class LokbildKonverter
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gpbBildteil = new System.Windows.Forms.GroupBox();
            this.LokFRAME = new System.Windows.Forms.Panel();
            this.picLokbild = new System.Windows.Forms.PictureBox();
            this.picVorlage = new System.Windows.Forms.PictureBox();
            this.picLokbildKlein = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cmdBildLaden = new System.Windows.Forms.Button();
            this.cmdNachOben = new System.Windows.Forms.Button();
            this.cmdNachLinks = new System.Windows.Forms.Button();
            this.cmdInDieMitte = new System.Windows.Forms.Button();
            this.cmdNachRechts = new System.Windows.Forms.Button();
            this.cmdNachUnten = new System.Windows.Forms.Button();
            this.cmdScanFaktorVerkleinern = new System.Windows.Forms.Button();
            this.cmdScanFaktorVergroessern = new System.Windows.Forms.Button();
            this.cmdAnHoeheAusrichten = new System.Windows.Forms.Button();
            this.cmdAnBreiteAusrichten = new System.Windows.Forms.Button();
            this.cmdShowLokbildKlein = new System.Windows.Forms.Button();
            this.cmdConvert = new System.Windows.Forms.Button();
            this.cmdUebertrageLokbild = new System.Windows.Forms.Button();
            this.cmdBeenden = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblZoomfaktor = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.CopyRight = new System.Windows.Forms.Label();
            this.pgbFortschritt = new System.Windows.Forms.ProgressBar();
            this.ofdDatei = new System.Windows.Forms.OpenFileDialog();
            this.ttpTipps = new System.Windows.Forms.ToolTip(this.components);
            this.tmrAntwortTimeout = new System.Windows.Forms.Timer(this.components);
            this.comPort = new System.IO.Ports.SerialPort(this.components);
            this.gpbBildteil.SuspendLayout();
            this.LokFRAME.SuspendLayout();
            this.SuspendLayout();
            //
            // gpbBildteil
            //
            this.gpbBildteil.Controls.Add(this.LokFRAME);
            this.gpbBildteil.Location = new System.Drawing.Point(12, 12);
            this.gpbBildteil.Name = "gpbBildteil";
            this.gpbBildteil.Size = new System.Drawing.Size(652, 265);
            this.gpbBildteil.Text = "Bildteil";
            this.gpbBildteil.Enter += new System.EventHandler(this.gpbBildteil_Enter);
            //
            // LokFRAME
            //
            this.LokFRAME.BackColor = System.Drawing.Color.Black;
            this.LokFRAME.Controls.Add(this.picLokbild);
            this.LokFRAME.Location = new System.Drawing.Point(6, 19);
            this.LokFRAME.Name = "LokFRAME";
            this.LokFRAME.Size = new System.Drawing.Size(640, 240);
            //
            // picLokbild
            //
            this.picLokbild.Location = new System.Drawing.Point(0, 0);
            this.picLokbild.Name = "picLokbild";
            this.picLokbild.Size = new System.Drawing.Size(640, 240);
            this.picLokbild.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picLokbild.Click += new System.EventHandler(this.picLokbild_Click);
            this.picLokbild.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLokbild_MouseDown);
            this.picLokbild.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picLokbild_MouseMove);
            this.picLokbild.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picLokbild_MouseUp);
            //
            // picVorlage
            //
            this.picVorlage.Location = new System.Drawing.Point(832, 395);
            this.picVorlage.Name = "picVorlage";
            this.picVorlage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picVorlage.Click += new System.EventHandler(this.picVorlage_Click);
            //
            // picLokbildKlein
            //
            this.picLokbildKlein.Location = new System.Drawing.Point(18, 335);
            this.picLokbildKlein.Name = "picLokbildKlein";
            this.picLokbildKlein.Size = new System.Drawing.Size(128, 48);
            //
            // pictureBox1
            //
            this.pictureBox1.Location = new System.Drawing.Point(632, 351);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            //
            // cmdBildLaden
            //
            this.cmdBildLaden.Location = new System.Drawing.Point(680, 12);
            this.cmdBildLaden.Name = "cmdBildLaden";
            this.cmdBildLaden.Size = new System.Drawing.Size(140, 25);
            this.cmdBildLaden.Text = "Bild laden";
            this.cmdBildLaden.Click += new System.EventHandler(this.cmdBildLaden_Click);
            //
            // cmdNachOben
            //
            this.cmdNachOben.Location = new System.Drawing.Point(727, 45);
            this.cmdNachOben.Name = "cmdNachOben";
            this.cmdNachOben.Size = new System.Drawing.Size(46, 25);
            this.cmdNachOben.Text = "Oben";
            this.cmdNachOben.Click += new System.EventHandler(this.cmdNachOben_Click);
            //
            // cmdNachLinks
            //
            this.cmdNachLinks.Location = new System.Drawing.Point(680, 75);
            this.cmdNachLinks.Name = "cmdNachLinks";
            this.cmdNachLinks.Size = new System.Drawing.Size(46, 25);
            this.cmdNachLinks.Text = "Links";
            this.cmdNachLinks.Click += new System.EventHandler(this.cmdNachLinks_Click);
            //
            // cmdInDieMitte
            //
            this.cmdInDieMitte.Location = new System.Drawing.Point(727, 75);
            this.cmdInDieMitte.Name = "cmdInDieMitte";
            this.cmdInDieMitte.Size = new System.Drawing.Size(46, 25);
            this.cmdInDieMitte.Text = "Mitte";
            this.cmdInDieMitte.Click += new System.EventHandler(this.cmdInDieMitte_Click);
            //
            // cmdNachRechts
            //
            this.cmdNachRechts.Location = new System.Drawing.Point(774, 75);
            this.cmdNachRechts.Name = "cmdNachRechts";
            this.cmdNachRechts.Size = new System.Drawing.Size(46, 25);
            this.cmdNachRechts.Text = "Rechts";
            this.cmdNachRechts.Click += new System.EventHandler(this.cmdNachRechts_Click);
            //
            // cmdNachUnten
            //
            this.cmdNachUnten.Location = new System.Drawing.Point(727, 105);
            this.cmdNachUnten.Name = "cmdNachUnten";
            this.cmdNachUnten.Size = new System.Drawing.Size(46, 25);
            this.cmdNachUnten.Text = "Unten";
            this.cmdNachUnten.Click += new System.EventHandler(this.cmdNachUnten_Click);
            //
            // cmdScanFaktorVerkleinern
            //
            this.cmdScanFaktorVerkleinern.Location = new System.Drawing.Point(680, 140);
            this.cmdScanFaktorVerkleinern.Name = "cmdScanFaktorVerkleinern";
            this.cmdScanFaktorVerkleinern.Size = new System.Drawing.Size(69, 25);
            this.cmdScanFaktorVerkleinern.Text = "Zoom +";
            this.cmdScanFaktorVerkleinern.Click += new System.EventHandler(this.cmdScanFaktorVerkleinern_Click);
            //
            // cmdScanFaktorVergroessern
            //
            this.cmdScanFaktorVergroessern.Location = new System.Drawing.Point(751, 140);
            this.cmdScanFaktorVergroessern.Name = "cmdScanFaktorVergroessern";
            this.cmdScanFaktorVergroessern.Size = new System.Drawing.Size(69, 25);
            this.cmdScanFaktorVergroessern.Text = "Zoom -";
            this.cmdScanFaktorVergroessern.Click += new System.EventHandler(this.cmdScanFaktorVergroessern_Click);
            //
            // cmdAnHoeheAusrichten
            //
            this.cmdAnHoeheAusrichten.Location = new System.Drawing.Point(680, 170);
            this.cmdAnHoeheAusrichten.Name = "cmdAnHoeheAusrichten";
            this.cmdAnHoeheAusrichten.Size = new System.Drawing.Size(69, 25);
            this.cmdAnHoeheAusrichten.Text = "Höhe";
            this.cmdAnHoeheAusrichten.Click += new System.EventHandler(this.cmdAnHoeheAusrichten_Click);
            //
            // cmdAnBreiteAusrichten
            //
            this.cmdAnBreiteAusrichten.Location = new System.Drawing.Point(751, 170);
            this.cmdAnBreiteAusrichten.Name = "cmdAnBreiteAusrichten";
            this.cmdAnBreiteAusrichten.Size = new System.Drawing.Size(69, 25);
            this.cmdAnBreiteAusrichten.Text = "Breite";
            this.cmdAnBreiteAusrichten.Click += new System.EventHandler(this.cmdAnBreiteAusrichten_Click);
            //
            // cmdShowLokbildKlein
            //
            this.cmdShowLokbildKlein.Location = new System.Drawing.Point(680, 205);
            this.cmdShowLokbildKlein.Name = "cmdShowLokbildKlein";
            this.cmdShowLokbildKlein.Size = new System.Drawing.Size(140, 25);
            this.cmdShowLokbildKlein.Text = "Vorschau";
            this.cmdShowLokbildKlein.Click += new System.EventHandler(this.cmdShowLokbildKlein_Click);
            //
            // cmdConvert
            //
            this.cmdConvert.Location = new System.Drawing.Point(680, 235);
            this.cmdConvert.Name = "cmdConvert";
            this.cmdConvert.Size = new System.Drawing.Size(140, 25);
            this.cmdConvert.Text = "Umwandeln";
            this.cmdConvert.Click += new System.EventHandler(this.cmdConvert_Click);
            //
            // cmdUebertrageLokbild
            //
            this.cmdUebertrageLokbild.Location = new System.Drawing.Point(680, 265);
            this.cmdUebertrageLokbild.Name = "cmdUebertrageLokbild";
            this.cmdUebertrageLokbild.Size = new System.Drawing.Size(140, 25);
            this.cmdUebertrageLokbild.Text = "Senden";
            this.cmdUebertrageLokbild.Click += new System.EventHandler(this.cmdUebertrageLokbild_Click);
            //
            // cmdBeenden
            //
            this.cmdBeenden.Location = new System.Drawing.Point(680, 358);
            this.cmdBeenden.Name = "cmdBeenden";
            this.cmdBeenden.Size = new System.Drawing.Size(140, 25);
            this.cmdBeenden.Text = "Beenden";
            this.cmdBeenden.Click += new System.EventHandler(this.cmdBeenden_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 290);
            this.label1.Name = "label1";
            this.label1.Text = "Zoomfaktor:";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            //
            // lblZoomfaktor
            //
            this.lblZoomfaktor.AutoSize = true;
            this.lblZoomfaktor.Location = new System.Drawing.Point(95, 290);
            this.lblZoomfaktor.Name = "lblZoomfaktor";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 310);
            this.label2.Name = "label2";
            this.label2.Text = "Datei:";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            //
            // lblFileName
            //
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(95, 310);
            this.lblFileName.Name = "lblFileName";
            //
            // CopyRight
            //
            this.CopyRight.AutoSize = true;
            this.CopyRight.Location = new System.Drawing.Point(165, 365);
            this.CopyRight.Name = "CopyRight";
            this.CopyRight.Text = "Beispiel Software";
            //
            // pgbFortschritt
            //
            this.pgbFortschritt.Location = new System.Drawing.Point(165, 335);
            this.pgbFortschritt.Name = "pgbFortschritt";
            this.pgbFortschritt.Size = new System.Drawing.Size(455, 20);
            this.pgbFortschritt.Visible = false;
            this.pgbFortschritt.Click += new System.EventHandler(this.pgbFortschritt_Click);
            //
            // tmrAntwortTimeout
            //
            this.tmrAntwortTimeout.Interval = 100;
            this.tmrAntwortTimeout.Tick += new System.EventHandler(this.tmrAntwortTimeout_Tick);
            //
            // LokbildKonverter
            //
            this.ClientSize = new System.Drawing.Size(832, 395);
            this.Controls.Add(this.gpbBildteil);
            this.Controls.Add(this.picVorlage);
            this.Controls.Add(this.picLokbildKlein);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cmdBildLaden);
            this.Controls.Add(this.cmdNachOben);
            this.Controls.Add(this.cmdNachLinks);
            this.Controls.Add(this.cmdInDieMitte);
            this.Controls.Add(this.cmdNachRechts);
            this.Controls.Add(this.cmdNachUnten);
            this.Controls.Add(this.cmdScanFaktorVerkleinern);
            this.Controls.Add(this.cmdScanFaktorVergroessern);
            this.Controls.Add(this.cmdAnHoeheAusrichten);
            this.Controls.Add(this.cmdAnBreiteAusrichten);
            this.Controls.Add(this.cmdShowLokbildKlein);
            this.Controls.Add(this.cmdConvert);
            this.Controls.Add(this.cmdUebertrageLokbild);
            this.Controls.Add(this.cmdBeenden);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblZoomfaktor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.CopyRight);
            this.Controls.Add(this.pgbFortschritt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LokbildKonverter";
            this.Text = "Lokbilder";
            this.Load += new System.EventHandler(this.LokbildKonverter_Load);
            this.gpbBildteil.ResumeLayout(false);
            this.LokFRAME.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox gpbBildteil;
        private System.Windows.Forms.Panel LokFRAME;
        private System.Windows.Forms.PictureBox picLokbild;
        private System.Windows.Forms.PictureBox picVorlage;
        private System.Windows.Forms.PictureBox picLokbildKlein;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button cmdBildLaden;
        private System.Windows.Forms.Button cmdNachOben;
        private System.Windows.Forms.Button cmdNachLinks;
        private System.Windows.Forms.Button cmdInDieMitte;
        private System.Windows.Forms.Button cmdNachRechts;
        private System.Windows.Forms.Button cmdNachUnten;
        private System.Windows.Forms.Button cmdScanFaktorVerkleinern;
        private System.Windows.Forms.Button cmdScanFaktorVergroessern;
        private System.Windows.Forms.Button cmdAnHoeheAusrichten;
        private System.Windows.Forms.Button cmdAnBreiteAusrichten;
        private System.Windows.Forms.Button cmdShowLokbildKlein;
        private System.Windows.Forms.Button cmdConvert;
        private System.Windows.Forms.Button cmdUebertrageLokbild;
        private System.Windows.Forms.Button cmdBeenden;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblZoomfaktor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label CopyRight;
        private System.Windows.Forms.ProgressBar pgbFortschritt;
        private System.Windows.Forms.OpenFileDialog ofdDatei;
        private System.Windows.Forms.ToolTip ttpTipps;
        private System.Windows.Forms.Timer tmrAntwortTimeout;
        private System.IO.Ports.SerialPort comPort;
    }
}
