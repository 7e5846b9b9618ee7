/*
 * A static facade over the host object: Set stores it, and every other member forwards to it,
 * turning object arguments into text with ToString first. Until Set is called, every member throws
 * NullReferenceException because the host field is null; a null text argument also throws at
 * ToString. FindUser and PrintToHosts add their own walks over the host's linked user lists
 * instead of forwarding a single call.
 */
using ICallisto;

namespace QuizGame {
  class Callisto {
    private static IHost cback;
    public static void Set(IHost ih) {
      cback = ih;
    }

    public static System.Net.IPEndPoint[] ServerNodes {
      get { return cback.ServerNodes; }
    }

    /// <summary>
    /// Walks the local users first, then the linked users only while the link is up, and returns
    /// the first exact, case-sensitive name match. A name present in both lists resolves to the
    /// local user, and no match gives null.
    /// </summary>
    public static IUser FindUser(string name) {
      for (IUser i = FirstUser; i != null; i = i.NextUser)
        if (i.Name == name) return i;

      if (Linker.IsLinked) {
        for (IUser i = FirstLinked; i != null; i = i.NextUser)
          if (i.Name == name) return i;
      }

      return null;
    }

    public static string DataPath {
      get { return cback.DataPath; }
    }

    public static void SendPM(IUser target, string sender, object text) {
      cback.SendPM(target, sender, text.ToString());
    }
    public static void SendText(IUser target, string sender, string text) {
      cback.SendText(target, sender, text);
    }
    public static void SendEmote(IUser target, string sender, string text) {
      cback.SendEmote(target, sender, text);
    }

    public static void Print(object text) {
      cback.Print(text.ToString());
    }
    public static void Print(object text, bool link) {
      cback.Print(text.ToString(), link);
    }
    public static void Print(IUser user, object text) {
      cback.Print(user, text.ToString());
    }
    public static void Print(ushort vroom, object text) {
      cback.Print(vroom, text.ToString());
    }
    public static void Print(ushort vroom, object text, bool link) {
      cback.Print(vroom, text.ToString(), link);
    }

    /// <summary>
    /// This overload sets the link flag from whether the linker is currently linked, unlike the
    /// two-argument form, where the caller chooses.
    /// </summary>
    public static void PrintToAdmins(object text) {
      cback.PrintToAdmins(text.ToString(), Linker.IsLinked);
    }

    /// <summary>
    /// Walks user by user instead of making a host call, printing privately to each local user
    /// whose level is exactly Host; linked users are not visited.
    /// </summary>
    public static void PrintToHosts(object text) {
      for (IUser i = FirstUser; i != null; i = i.NextUser) {
        if (i.Level == AdminLevel.Host) Print(i, text);
      }
    }

    public static void PrintToLink(object text) {
      cback.PrintToLink(text.ToString());
    }

    public static void PrintCustomNameTextToLink(IUser sender, string custom_name, string text, string custom_client_exclude) {
      cback.PrintCustomNameTextToLink(sender, custom_name, text, custom_client_exclude);
    }

    public static void PrintToAdmins(object text, bool link) {
      cback.PrintToAdmins(text.ToString(), link);
    }

    public static void SendURL(string address, object text) {
      cback.SendURL(address, text.ToString());
    }

    public static IUser FirstUser {
      get { return cback.FirstUser; }
    }

    public static IUser FirstLinked {
      get { return cback.FirstLinked; }
    }

    public static IBan FirstBanned {
      get { return cback.FirstBanned; }
    }

    public static void ClearBans() {
      cback.ClearBans();
    }

    public static ILinker Linker {
      get { return cback.Linker; }
    }

    public static IStats Stats {
      get { return cback.Stats; }
    }

    public static IRoom Room {
      get { return cback.Room; }
    }

    public static IHashlink Hashlink {
      get { return cback.Hashlink; }
    }

    public static IUser User(string name) {
      return cback.User(name);
    }

    public static IUser User(ushort id) {
      return cback.User(id);
    }
  }
}
