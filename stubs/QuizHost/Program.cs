/*
 * Starts the stand-in host: loads the plug-in, shows its control in a window, calls OnTimer each
 * second and hands each line of standard input to the window's thread. The arguments name the
 * users who join at level Host; closing the window ends the program.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using QuizGame;

namespace QuizHost {
  static class Program {
    [STAThread]
    static void Main(string[] args) {
      PluginEntryPoint plugin = new PluginEntryPoint();
      Host host = new Host(plugin, args);
      host.Load();

      Form window = new Form();
      window.Text = "Quiz Host";
      window.Width = 640;
      window.Height = 560;
      plugin.GUI.Dock = DockStyle.Fill;
      window.Controls.Add(plugin.GUI);

      System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
      timer.Interval = 1000;
      timer.Tick += (sender, e) => plugin.OnTimer();
      timer.Start();

      Thread input = new Thread(() => {
        string line;
        while ((line = Console.ReadLine()) != null) {
          string text = line;
          window.Invoke((Action)(() => host.Line(text)));
        }
      });
      input.IsBackground = true;
      window.Load += (sender, e) => input.Start();

      Application.Run(window);
    }
  }
}
