/*
 * Form for choosing a screen recording (.srf) and a movie output path (.mov), then exporting one
 * into the other through MovMaker. The recording path comes from the constructor or the browse
 * dialog, and each time it is set, SetMovieFile derives a default movie path next to it. Export
 * runs MovMaker.MakeMovie directly in the click handler, with a wait cursor and the progress bar,
 * which MovMaker also receives. On success the user may open the result.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
namespace ScreenRecordingExporter
{
    public partial class Exporter : Form
    {
        public Exporter(string scrFile)
        {
            InitializeComponent();

            txtScrFile.Text = scrFile;
            SetMovieFile();
        }

        private void SetMovieFile()
        {
            if (!String.IsNullOrEmpty(txtScrFile.Text))
            {
                // Keeps the folder and base name and swaps the extension, e.g. "C:\rec\demo.srf"
                // becomes "C:\rec\demo.mov"; an empty recording path leaves the movie path
                // unchanged.
                this.txtMovFile.Text = string.Format("{0}\\{1}.mov",  Path.GetDirectoryName(txtScrFile.Text) , Path.GetFileNameWithoutExtension(txtScrFile.Text));
            }
        }
        private void btnScrFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog();

            // With no current path the dialog starts in c:\; otherwise it opens in the folder of
            // the current file.
            dlgOpen.InitialDirectory = (String.IsNullOrEmpty(txtScrFile.Text))? "c:\\":Path.GetDirectoryName(txtScrFile.Text);
            dlgOpen.Filter = "Screen Recording files (*.srf)|*.srf";
            dlgOpen.Title = "Screen Recording File";
            dlgOpen.FileName = Path.GetFileName(txtScrFile.Text);
            dlgOpen.RestoreDirectory = true;

            if (dlgOpen.ShowDialog() == DialogResult.OK)
            {
                this.txtScrFile.Text = dlgOpen.FileName;
                this.SetMovieFile();
            }
        }

        private void btnMovFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog();
            // Same start-folder rule as the recording dialog, based on the current movie path.
            dlgOpen.InitialDirectory = (String.IsNullOrEmpty(txtMovFile.Text)) ? "c:\\" : Path.GetDirectoryName(txtMovFile.Text);
            dlgOpen.Filter = "Movie files (*.mov)|*.mov";
            dlgOpen.Title = "Movie File";
            dlgOpen.FileName = Path.GetFileName(txtMovFile.Text);
            dlgOpen.RestoreDirectory = true;

            if (dlgOpen.ShowDialog() == DialogResult.OK)
            {
                this.txtMovFile.Text = dlgOpen.FileName;
            }

        }
        private void btnExport_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtScrFile.Text) || String.IsNullOrEmpty(txtMovFile.Text))
            {
                MessageBox.Show("Please provide screen recording and mov files for export");
                return;
            }
            Cursor currCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            progressBar.Value = progressBar.Minimum;
            MovMaker mkMovie = new MovMaker( txtMovFile.Text, progressBar);

            // After the recording path, it passes 0, a one-element array holding an empty string,
            // and two one-element long arrays of zero.
            bool bRes = mkMovie.MakeMovie(txtScrFile.Text, 0, new string[]{""}, new long[1], new long[1]);
            
            Cursor.Current = currCursor;
            // Success fills the bar; failure resets it to empty.
            progressBar.Value = (bRes)?progressBar.Maximum:progressBar.Minimum;
            if (bRes &&  DialogResult.Yes == MessageBox.Show("Move file is created, would you like watch the movie now ?", "Export", MessageBoxButtons.YesNo))
            {
                StartMovie();
            }
        }

        private void StartMovie()
        {
            System.Diagnostics.Process player = new System.Diagnostics.Process();

            // With UseShellExecute the shell opens the bare file name inside its folder using the
            // application associated with .mov files.
            player.StartInfo.FileName = Path.GetFileName(txtMovFile.Text);
            player.StartInfo.CreateNoWindow = true;
            player.StartInfo.UseShellExecute = true;
            player.StartInfo.WorkingDirectory = Path.GetDirectoryName(txtMovFile.Text);
            player.Start();
        }

    }
}
