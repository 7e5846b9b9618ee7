/*
 * Stand-in for the chat host's interface assembly, which the real host hands to its plug-ins. It
 * declares only the types and members that the quiz plug-in uses; the types that nothing calls
 * into are left empty.
 */
using System.Net;
using System.Windows.Forms;

namespace ICallisto {
  /// <summary>
  /// A plug-in implements IPlugin and is handed an IHost through Host, then gets calls for loading,
  /// help, commands, room text and timer ticks, while IHost offers sending, printing and user
  /// lookup.
  /// </summary>
  public enum AdminLevel { None, Host }
  public enum NativeRejectionType { }
  public enum LinkError { }

  public class ProtoMessage { }
  public class MimeMessage { }

  public interface IBan { }
  public interface IStats { }
  public interface IHashlink { }
  public interface IPMObject { }
  public interface ILink { }

  public interface ILinker {
    bool IsLinked { get; }
  }

  public interface IRoom {
    bool IsRunning { get; }
  }

  public interface IUser {
    string Name { get; }
    string Guid { get; }
    AdminLevel Level { get; }
    ushort Vroom { get; }
    IUser NextUser { get; }
  }

  public interface IHost {
    string DataPath { get; }
    IPEndPoint[] ServerNodes { get; }
    void SendPM(IUser target, string sender, string text);
    void SendText(IUser target, string sender, string text);
    void SendEmote(IUser target, string sender, string text);
    void Print(string text);
    void Print(string text, bool link);
    void Print(IUser user, string text);
    void Print(ushort vroom, string text);
    void Print(ushort vroom, string text, bool link);
    void PrintToAdmins(string text, bool link);
    void PrintToLink(string text);
    void PrintCustomNameTextToLink(IUser sender, string custom_name, string text, string custom_client_exclude);
    void SendURL(string address, string text);
    IUser FirstUser { get; }
    IUser FirstLinked { get; }
    IBan FirstBanned { get; }
    void ClearBans();
    ILinker Linker { get; }
    IStats Stats { get; }
    IRoom Room { get; }
    IHashlink Hashlink { get; }
    IUser User(string name);
    IUser User(ushort id);
  }

  public interface IPlugin {
    UserControl GUI { get; }
    IHost Host { get; set; }
    void OnPluginLoaded();
    void OnHelp(IUser userobj);
    void OnCommand(IUser userobj, string command_text, IUser target, string args);
    void OnTextReceived(IUser userobj, string text);
    void OnTimer();
  }
}
