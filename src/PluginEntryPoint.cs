/*
 * Connects the quiz to the chat host, which calls these hooks. Only three of them do quiz work:
 * room text goes to QuizCore.QuizOnText, each timer tick goes to QuizCore.QuizOnTimer, and staff
 * commands start or stop the single QuizCore. The Host setter hands the host to the static
 * Callisto helper, which every later print and lookup goes through, so it must be set before those
 * paths run. Every other hook lets the event through unchanged.
 */
using System;
using System.Windows.Forms;
using ICallisto;

namespace QuizGame {
  public class PluginEntryPoint : IPlugin {
    
    /// <summary>
    /// One quiz serves the whole room for the plugin's lifetime; start and stop reset its state
    /// rather than replacing it.
    /// </summary>
    private QuizCore quiz = new QuizCore();
    
    private IHost callback = null;
    private PluginGUI gui = null;

    public PluginEntryPoint() {
      gui = new PluginGUI();
    }

    public UserControl GUI {
      get { return gui; }
    }

    public IHost Host {
      get { return callback; }
      // Storing the host in Callisto is what makes the static Callisto calls in QuizCore and
      // OnPluginLoaded work; before this runs they would reach a null host.
      set { callback = value; Callisto.Set(callback); }
    }

    public void STT() {
    }

    public void OnPluginLoaded() {
      Settings.Init();
      gui.Setup();

      if (Callisto.Room.IsRunning) {
        Callisto.Print(":: Quiz Game Plugin Loaded ::");
      }
    }

    public void OnPluginKilled() {
    }

    public void OnServerStarted() {
    }

    public void OnServerStopped() {
    }

    public bool OnJoinCheck(IUser userobj) {
      return true;
    }

    public void OnRejected(IUser userobj, NativeRejectionType type, ref string msg) {
    }

    public void OnJoin(IUser userobj) {
    }

    public void OnPart(IUser userobj) {
    }

    public string OnTextBefore(IUser userobj, String text) {
      return text;
    }

    public void OnTextAfter(IUser userobj, String text) {
    }

    public void OnTextReceived(IUser userobj, string text) {
      quiz.QuizOnText(userobj, text);
    }

    public void OnEmoteReceived(IUser userobj, string text) {
    }

    public String OnEmoteBefore(IUser userobj, String text) {
      return text;
    }

    public void OnEmoteAfter(IUser userobj, String text) {
    }

    public bool OnVroomJoinCheck(IUser userobj, ushort vroom) {
      return true;
    }

    public void OnVroomJoin(IUser userobj) {
    }

    public void OnVroomPart(IUser userobj) {
    }

    public bool OnFlood(IUser userobj, ProtoMessage msg) {
      return true;
    }

    public void OnFileReceived(IUser userobj, string filename, MimeMessage msg) {
    }

    public bool OnPM(IUser userobj, IUser target, IPMObject pm) {
      return true;
    }

    public void OnLoginRequested(IUser userobj) {
    }

    public void OnHelp(IUser userobj) {
      if (userobj.Level > AdminLevel.None)
        Callisto.Print(userobj, "#quiz <start or stop>");
    }

    public void OnCommand(IUser userobj, String command_text, IUser target, String args) {

      // Any level above None may control the quiz. The QuizOn checks make a second start while
      // running, or a stop while idle, do nothing, so a running quiz is never restarted part way
      // through.
      if (userobj.Level > AdminLevel.None) {
        if (command_text == "quiz start" && !quiz.QuizOn) quiz.QuizStart(userobj);
        else if (command_text == "quiz stop" && quiz.QuizOn) quiz.QuizStop(userobj);
      }

    }

    public void OnBotPM(IUser userobj, String text) {
    }

    public void OnTimer() {
      quiz.QuizOnTimer();
    }

    public void OnError(string plugin_name, Exception e) {
    }

    public void OnLinkJoin(ILink room) {
    }

    public void OnLinkPart(ILink room) {
    }

    public void OnLinkError(ILink room, LinkError code) {
    }

    public void OnLinkCommand(IUser userobj, string command, IUser target, string args) {
    }

    public bool OnPersonalReceived(IUser userobj, string msg) {
      return true;
    }

    public bool OnAvatarReceived(IUser userobj) {
      return true;
    }

  }
}
