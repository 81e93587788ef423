/*
 * xUnit tests run the launcher's real entry point, and Form2, inside a fresh temporary copy of
 * stubs/game. Run watches the open windows on a WinForms timer that ticks while start pumps
 * messages. Each test checks which windows Run recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests change the working folder and open windows.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCILauncher
{
    public class LauncherTests
    {
        /// <summary>
        /// Resolved four parent levels above the test assembly's base directory.
        /// </summary>
        static readonly string Game = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/game"));
        static readonly string[] Fetched = { "sierra.exe", "mt32.drv", "dosbox.exe", "sdl.dll", "sdl_net.dll" };

        /// <summary>
        /// Runs start in a fresh copy of stubs/game, noting each window that opens: a MessageBox
        /// as its buttons, another as its type. The button named answer is clicked where there
        /// is one; another window is closed once its labels no longer end in "...".
        /// </summary>
        static List<string> Run(string missing, string answer, Action start)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (var f in Directory.GetFiles(Game))
                File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
            // File.Delete does nothing for an absent name, so this only clears a file when the
            // copy has one.
            File.Delete(Path.Combine(folder, missing));
            Environment.CurrentDirectory = folder;

            var windows = new List<string>();
            var seen = new HashSet<Form>();
            var ticks = 0;
            // A WinForms timer ticks only while a message loop runs, so these checks happen inside
            // whatever loops start opens.
            var timer = new System.Windows.Forms.Timer() { Interval = 50, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    var controls = form.Controls.Cast<Control>();
                    var text = String.Concat(controls.OfType<Label>().Select(l => l.Text));
                    // Ampersands are stripped, so a MessageBox records as "Yes No" or "OK".
                    var buttons = controls.OfType<Button>().ToDictionary(b => b.Text.Replace("&", ""));
                    if (seen.Add(form))
                        windows.Add(form is Form1 || form is Form2 ? form.GetType().Name : String.Join(" ", buttons.Keys));
                    // The ticks counter grows only while some window's labels still end in "...".
                    // This caps waiting at 400 ticks, about 20 seconds at 50 ms.
                    if (answer != null && buttons.ContainsKey(answer))
                        buttons[answer].PerformClick();
                    else if (text.EndsWith("...") == false || ++ticks > 400)
                        form.Close();
                }
            };
            start();
            timer.Dispose();
            return windows;
        }

        /// <summary>
        /// Passing null arguments fits only a parameterless entry point.
        /// </summary>
        static readonly Action Main = () => typeof(Form1).Assembly.EntryPoint.Invoke(null, null);

        [Theory]
        [InlineData("sierra.exe", "Yes", "Yes No, Form2")]
        [InlineData("sierra.exe", "No", "Yes No")]
        [InlineData("resource.map", "OK", "OK")]
        [InlineData("mt32.drv", "Yes", "Yes No, Form2")]
        [InlineData("sdl.dll", "Yes", "Yes No, Form2")]
        public void MainOffersTheDownloadForWhatCanBeFetched(string missing, string answer, string windows)
        {
            // Missing sierra.exe answered Yes gives the Yes/No prompt, then Form2, joined as "Yes
            // No, Form2".
            Assert.Equal(windows, String.Join(", ", Run(missing, answer, Main)));
        }

        [Theory]
        [InlineData("Microsoft GS Wavetable Synth;Roland MT-32", "sierra.exe -exit -c \"config -set midi midiconfig=1\"")]
        [InlineData("Microsoft GS Wavetable Synth", "sierra.exe -exit")]
        public void PlayStartsDOSBoxOnTheMT32(string devices, string commandLine)
        {
            // The expected lines pair the MT-32, listed second here, with midiconfig=1.
            Environment.SetEnvironmentVariable("MIDI_OUT_DEVICES", devices);
            Assert.Equal(new[] { "Form1" }, Run("dosbox.log", "Play", Main));
            // dosbox.exe runs as a separate process, so the log is polled for up to 20 seconds,
            // then given 100 ms more before it is read.
            for (var i = 0; i < 200 && File.Exists("dosbox.log") == false; i++)
                Thread.Sleep(100);
            Thread.Sleep(100);
            Assert.Equal(commandLine, File.ReadAllText("dosbox.log"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Form2FetchesOnlyMissingFiles(bool bundled)
        {
            // The label is kept so the status can be read after the window has closed.
            var form = new Form2();
            var status = form.Controls.OfType<Label>().Single();
            Run("resource.cfg", null, () =>
            {
                File.WriteAllText("resource.cfg", "the user's");
                if (bundled)
                    ZipFile.CreateFromDirectory(Game, "scilauncher.zip");
                foreach (var f in Fetched)
                    File.Delete(f);
                Application.Run(form);
            });
            Assert.Contains(bundled ? "done" : "scilauncher.zip", status.Text);
            // All five files return only from the bundle, while resource.cfg keeps the user's
            // text.
            Assert.Equal(bundled ? 5 : 0, Fetched.Count(File.Exists));
            Assert.Equal("the user's", File.ReadAllText("resource.cfg"));
        }
    }
}
