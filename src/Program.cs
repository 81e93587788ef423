/*
 * Checks the current working directory for the game interpreter, its data, driver and DOSBox
 * files, and starts Form1 only when every check passes. Checks run in a fixed order, and the first
 * missing item ends Main. For missing interpreter, driver or DOSBox files the user may answer Yes
 * to open Form2. Missing data files only get an error message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace SCILauncher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var MinimumMainFiles = new Dictionary<string, string>()
            {
                { "sierra.exe", "main interpreter executable" },
                { "resource.cfg", "configuration file" },
            };
            foreach (var r in MinimumMainFiles)
            {
                // Relative names like "sierra.exe" resolve against the process's current
                // directory, not necessarily the executable's folder.
                if (File.Exists(r.Key) == false)
                {
                    // Any answer other than No opens Form2, and Main returns after it closes.
                    if (MessageBox.Show(
                        String.Format("The {1} \"{0}\" is missing. Would you like to try to download it now?", r.Key, r.Value),
                        Application.ProductName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Stop) != DialogResult.No)
                    {
                        Application.Run(new Form2());
                    }
                    // The launcher stops here whether or not Form2 ran, so a single missing file
                    // blocks Form1 for this run.
                    return;
                }
            }

            var MinimumMainResourceFiles = new Dictionary<string, string>()
            {
                { "resource.000", "main game data file" },
                { "resource.map", "main game data file" },
                { "resource.sfx", "main game data file" },
            };
            foreach (var r in MinimumMainResourceFiles)
            {
                if (File.Exists(r.Key) == false)
                {
                    // Missing data files get no download offer, only an OK message before exiting.
                    MessageBox.Show(
                        String.Format("The {1} \"{0}\" is missing. Please redownload the game you were meaning to run.", r.Key, r.Value),
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Stop);
                    return;
                }
            }

            // A single file with the .drv extension passes this check; only zero matches triggers
            // the prompt.
            if (Directory.GetFiles(".", "*.drv").Length == 0)
            {
                if (MessageBox.Show(
                    "The interpreter driver files are missing. Would you like to try to download them now?",
                    Application.ProductName,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Stop) != DialogResult.No)
                {
                    Application.Run(new Form2());
                }
                return;
            }
            
            var DOSBoxFiles = new string[] { "dosbox.exe", "sdl.dll", "sdl_net.dll" };
            // All three DOSBox files are required, and one prompt covers whichever is missing
            // first.
            foreach (var f in DOSBoxFiles)
            {
                if (File.Exists(f) == false)
                {
                    if (MessageBox.Show(
                        "DOSBox or one of its files is missing. Would you like to try to download it now?",
                        Application.ProductName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Stop) != DialogResult.No)
                    {
                        Application.Run(new Form2());
                    }
                    return;
                }
            }

            // This line is reached only after all four groups of checks pass.
            Application.Run(new Form1());
        }
    }
}
