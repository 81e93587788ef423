/*
 * Downloads a zip bundle from the DownloadUrl app setting to a temporary file once the window is
 * first shown. It then extracts each entry whose path is not already a file in the working
 * directory. Download progress drives the bar, and the label ends with either a done message or
 * the exception's message. The temporary file is deleted after either outcome.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;

namespace SCILauncher
{
    /// <summary>
    /// Download window: fetches the launcher's bundle from DownloadUrl and extracts the files the
    /// working directory lacks, never overwriting one that is there.
    /// </summary>
    public class Form2 : Form
    {
        private Label StatusLabel = new Label() { Text = "Downloading...", Dock = DockStyle.Fill };
        private ProgressBar DownloadProgress = new ProgressBar() { Dock = DockStyle.Top };

        public Form2()
        {
            Text = Application.ProductName;
            Controls.Add(StatusLabel);
            Controls.Add(DownloadProgress);
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var bundle = Path.GetTempFileName();
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (s, a) => DownloadProgress.Value = a.ProgressPercentage;
                    await client.DownloadFileTaskAsync(ConfigurationManager.AppSettings["DownloadUrl"], bundle);
                }
                using (var archive = ZipFile.OpenRead(bundle))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Entry paths are relative, so they resolve against the current directory;
                        // skipping existing files keeps a user's own copies untouched.
                        if (File.Exists(entry.FullName) == false)
                            entry.ExtractToFile(entry.FullName);
                    }
                }
                StatusLabel.Text = "The download is done. Please start the launcher again.";
            }
            catch (Exception ex)
            {
                StatusLabel.Text = ex.Message;
            }
            File.Delete(bundle);
        }
    }
}
