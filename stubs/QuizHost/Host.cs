/*
 * Stand-in for the chat host: it does the host's part for one plug-in and no more. Room prints go
 * to standard output as lines, a print to one user is marked with that user's name, and each input
 * line "Name: text" is a room message from that user, a "#" line a command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ICallisto;

namespace QuizHost {
  public class User : IUser {
    public string Name { get; set; }
    public string Guid { get; set; }
    public AdminLevel Level { get; set; }
    public ushort Vroom { get; set; }
    public IUser NextUser { get; set; }
  }

  public class Host : IHost, IRoom, ILinker {
    private IPlugin plugin;
    private string[] staff;
    private List<User> users = new List<User>();

    public Host(IPlugin plugin, string[] staff) {
      this.plugin = plugin;
      this.staff = staff;
    }

    public void Load() {
      plugin.Host = this;
      plugin.OnPluginLoaded();
    }

    /// <summary>
    /// Hands one input line to the plug-in: "#help" to OnHelp, another "#..." to OnCommand with the
    /// text after "#", anything else to OnTextReceived. A line without "Name: " is ignored.
    /// </summary>
    public void Line(string line) {
      int split = line.IndexOf(": ");
      if (split < 1) return;
      IUser user = UserFor(line.Substring(0, split));
      string text = line.Substring(split + 2);
      if (text == "#help") plugin.OnHelp(user);
      else if (text.StartsWith("#")) plugin.OnCommand(user, text.Substring(1), null, String.Empty);
      else plugin.OnTextReceived(user, text);
    }

    private IUser UserFor(string name) {
      IUser found = User(name);
      if (found != null) return found;
      User user = new User { Name = name, Guid = System.Guid.NewGuid().ToString(), Vroom = 0 };
      user.Level = Array.IndexOf(staff, name) > -1 ? AdminLevel.Host : AdminLevel.None;
      if (users.Count > 0) users[users.Count - 1].NextUser = user;
      users.Add(user);
      return user;
    }

    public string DataPath {
      get { return Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar; }
    }

    public IPEndPoint[] ServerNodes {
      get { return new IPEndPoint[0]; }
    }

    public void SendPM(IUser target, string sender, string text) {
      Print(target, sender + ": " + text);
    }
    public void SendText(IUser target, string sender, string text) {
      Print(target, sender + ": " + text);
    }
    public void SendEmote(IUser target, string sender, string text) {
      Print(target, "* " + sender + " " + text);
    }

    public void Print(string text) {
      Console.WriteLine(text);
    }
    public void Print(string text, bool link) {
      Print(text);
    }
    public void Print(IUser user, string text) {
      Print("(to " + user.Name + ") " + text);
    }
    public void Print(ushort vroom, string text) {
      Print(text);
    }
    public void Print(ushort vroom, string text, bool link) {
      Print(text);
    }

    public void PrintToAdmins(string text, bool link) {
      foreach (User user in users)
        if (user.Level > AdminLevel.None) Print(user, text);
    }

    // There is no link, so nothing goes out to one.
    public void PrintToLink(string text) {
    }
    public void PrintCustomNameTextToLink(IUser sender, string custom_name, string text, string custom_client_exclude) {
    }

    public void SendURL(string address, string text) {
      Print(text + " " + address);
    }

    public IUser FirstUser {
      get { return users.Count > 0 ? users[0] : null; }
    }

    public IUser FirstLinked {
      get { return null; }
    }

    public IBan FirstBanned {
      get { return null; }
    }

    public void ClearBans() {
    }

    public ILinker Linker {
      get { return this; }
    }

    public IStats Stats {
      get { return null; }
    }

    public IRoom Room {
      get { return this; }
    }

    public IHashlink Hashlink {
      get { return null; }
    }

    public IUser User(string name) {
      return users.Find(x => x.Name == name);
    }

    public IUser User(ushort id) {
      return id < users.Count ? users[id] : null;
    }

    public bool IsRunning {
      get { return true; }
    }

    public bool IsLinked {
      get { return false; }
    }
  }
}
