using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace SCILauncher
{
    /// <summary>
    /// Main window: Play starts the game in DOSBox, on the Roland MT-32 when one is found, and
    /// closes the launcher.
    /// </summary>
    public class Form1 : Form
    {
        public Form1()
        {
            Text = Application.ProductName;
            var play = new Button() { Text = "Play", Dock = DockStyle.Fill };
            play.Click += Play_Click;
            Controls.Add(play);
        }

        private void Play_Click(object sender, EventArgs e)
        {
            var arguments = "sierra.exe -exit";
            var device = MidiStuff.FindMT32();
            // DOSBox runs each -c command before the program; midiconfig is the winmm device
            // number.
            if (device != -1)
                arguments += String.Format(" -c \"config -set midi midiconfig={0}\"", device);
            Process.Start(new ProcessStartInfo(Path.GetFullPath("dosbox.exe"), arguments) { UseShellExecute = false });
            Close();
        }
    }
}
