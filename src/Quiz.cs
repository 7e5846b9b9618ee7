/*
 * Runs the quiz and keeps its editable messages. StringTemplate holds the messages in a fixed
 * index order, filled with defaults and then overwritten from saved XML; QuizCore reads them by
 * index and replaces placeholders such as +n, +p and +a. QuizCore alternates between an answering
 * phase and a results phase, driven by QuizOnTimer, while QuizOnText feeds answers in during the
 * answering phase. Players enter QuizUsers only when they first answer correctly, and each
 * question's score is added to their total before the next question.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using ICallisto;

namespace QuizGame {

  class StringTemplate {
    /// <summary>
    /// Positions here are the message numbers QuizCore passes to GetString, so entries must keep
    /// this order. Init appends, so a second call would add another set after the first.
    /// </summary>
    private static List<string> lines = new List<string>();

    public static void Init() {
      lines.Add("Please load some quiz questions first");
      lines.Add("Quiz has been started by +n - good luck!! :P");
      lines.Add("Quiz was stopped by +n");
      lines.Add("Hint: +h");
      lines.Add("Question +x of +y");
      lines.Add("(I) +q");
      lines.Add("Time's up!!");
      lines.Add("The answer was: +a");
      lines.Add("These people got the answer right:");
      lines.Add("(N) no one got the right answer (N)");
      lines.Add("(H) +n [+p points]");
      lines.Add("Well done +n, you answered first!! :)");
      lines.Add("Well done +n, you answered second!! :)");
      lines.Add("Well done +n, you answered correctly!! :)");
      lines.Add("Quiz has now finished - here are the final results!!");
      lines.Add("(N) no one got any of the questions right (N)");
      lines.Add("+n received +p points");
      lines.Add("(H) (H) (H) +n is the winner!! (H) (H) (H)");
      lines.Add("(H) (H) (H) +n are the winners!! (H) (H) (H)");

      // Runs after the defaults so that saved texts overwrite them; a missing or unreadable file
      // throws inside LoadXML, the exception is swallowed, and the defaults stay.
      LoadXML();
    }

    public static string GetString(int index) {
      string str = lines[index];
      str = str.Replace("\u0002" + "3", "\u0003");
      str = str.Replace("\u0002" + "5", "\u0005");
      str = str.Replace("\u0002" + "6", "\u0006");
      str = str.Replace("\u0002" + "7", "\u0007");
      str = str.Replace("\u0002" + "9", "\t");
      str = str.Replace("\u0002", String.Empty);
      return str;
    }

    /// <summary>
    /// Row 0 is a read-only heading, so message i sits in row i + 1; SaveAndUpdate relies on this
    /// offset when reading the rows back.
    /// </summary>
    public static void Populate(DataGridView grid) {
      int row = 1;
      grid.Rows.Add();
      grid.Rows[0].Cells[0].Value = "Quiz Strings";
      grid.Rows[0].Tag = null;     
      grid.Rows[0].Cells[0].Style.BackColor = System.Drawing.Color.Gainsboro;
      grid.Rows[0].Cells[0].Style.ForeColor = System.Drawing.Color.Maroon;
      grid.Rows[0].ReadOnly = true;


      for (int a = 0; a < lines.Count; a++) {
        grid.Rows.Add();
        grid.Rows[row].Tag = true;
        grid.Rows[row++].Cells[0].Value = lines[a];
      }
    }

    public static void SaveAndUpdate(DataGridView grid) {
      // Skips the heading row and copies row a into message a - 1. It then writes every message as
      // UTF-8 bytes in Base64 to strings.xml under the data path. Write errors are swallowed, so
      // the edit in memory stays even when the save fails.
      for (int a = 0; a < grid.Rows.Count; a++) {
        if (a > 0)
          lines[a - 1] = (string)grid.Rows[a].Cells[0].Value;
      }

      try {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        using (XmlWriter write = XmlWriter.Create(Callisto.DataPath + "strings.xml", settings)) {
          write.WriteStartDocument();
          write.WriteStartElement("strings");
          foreach (string line in lines) {
            write.WriteStartElement("item");
            write.WriteElementString("value", Convert.ToBase64String(Encoding.UTF8.GetBytes(line)));
            write.WriteEndElement();
          }

          write.WriteEndElement();
          write.WriteEndDocument();
          write.Flush();
          write.Close();
        }
      } catch {
      }
    }

    private static void LoadXML() {
      try {
        using (FileStream fs = new FileStream(Callisto.DataPath + "strings.xml", FileMode.Open))
        using (XmlReader reader = XmlReader.Create(new StreamReader(fs))) {
          reader.MoveToContent();

          XmlReader rs = reader.ReadSubtree();
          rs.ReadToFollowing("strings");

          int count = 0;

          // Decoded values are stored by position, so the first item replaces message 0 and so on; a
          // file with fewer items leaves the later defaults in place.
          while (reader.ReadToFollowing("item")) {
            rs = reader.ReadSubtree();
            rs.ReadToFollowing("value");
            lines[count++] = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadElementContentAsString()));
          }

          reader.Close();
          fs.Flush();
          fs.Close();
        }
      } catch {
      }
    }
  }

  class QuizItem {
    public string Question;
    public string Answer;
    public QuizItem() {
    }
    public QuizItem(string Question, string Answer) {
      this.Question = Question;
      this.Answer = Answer;
    }
  }

  class Quiz {
    /// <summary>
    /// The loaded questions; QuizStart copies this list, so loading replaces it for the next quiz.
    /// </summary>
    public static List<QuizItem> CurrentList = new List<QuizItem>();

    /// <summary>
    /// Reads one question a line, split into question and answer at the first '|'; a line without
    /// '|' is skipped.
    /// </summary>
    public static void Load(string path) {
      List<QuizItem> list = new List<QuizItem>();
      foreach (string line in File.ReadAllLines(path)) {
        int split = line.IndexOf('|');
        if (split > -1)
          list.Add(new QuizItem(line.Substring(0, split), line.Substring(split + 1)));
      }
      CurrentList = list;
    }
  }

  class QuizUser {
    public string Guid;
    public string Name;
    /// <summary>
    /// Answered holds the score for the current question only and is 0 until the player is right;
    /// Points holds the total added up at each results phase.
    /// </summary>
    public int Answered;
    public int Points;
    public QuizUser(IUser target) {
      Guid = target.Guid;
      Name = target.Name;
      Answered = 0;
      Points = 0;
    }
  }

  class QuizCore {
    private List<QuizItem> QuizQuestions = new List<QuizItem>();
    private List<QuizUser> QuizUsers = new List<QuizUser>();
    private Random QuizRandom = new Random();

    public bool QuizOn = false;
    /// <summary>
    /// QuizState is 0 while answers are accepted and 1 while the answer is shown. QuizTick counts
    /// counted ticks within the current phase. QuizAnswerCount counts correct answers to the
    /// current question.
    /// </summary>
    private int QuizState = 0;
    private int QuizTick = 0;
    private int QuizPosition = 0;
    private int QuizAnswerCount = 0;


    public void QuizStart(IUser userobj) {
      // Copies Quiz.CurrentList, so later changes to that list do not affect a running quiz; an
      // empty copy prints message 0 and leaves the quiz off.
      QuizQuestions = new List<QuizItem>(Quiz.CurrentList);

      if (QuizQuestions.Count == 0) {
        Callisto.Print(0, StringTemplate.GetString(0), true);
        return;
      }

      QuizUsers.Clear();

      QuizOn = true;
      QuizState = 0;
      QuizTick = 0;
      QuizPosition = 0;
      QuizAnswerCount = 0;
      Callisto.Print(0, StringTemplate.GetString(1).Replace("+n", userobj.Name), true);
      Callisto.Print(0, String.Empty, true);
      PrintQuestion();
    }

    public void QuizStop(IUser userobj) {
      Callisto.Print(0, StringTemplate.GetString(2).Replace("+n", userobj.Name), true);
      QuizOn = false;
      QuizQuestions.Clear();
      QuizUsers.Clear();
    }

    private void PrintHint(IUser userobj) {
      string answer = QuizQuestions[QuizPosition].Answer;
      // Picks one random non-space position and reveals only that character, keeping spaces and
      // masking the rest with *; for example, "red fox" with position 4 gives "*** f**".
      int position = (int)Math.Floor(QuizRandom.NextDouble() * answer.Length);

      while (answer[position] == ' ') {
        position = (int)Math.Floor(QuizRandom.NextDouble() * answer.Length);
      }

      string hint = "";

      for (int i = 0; i < answer.Length; i++) {
        if (i == position) hint += answer[i];
        else hint += (answer[i] == ' ') ? " " : "*";
      }
      Callisto.Print(userobj, StringTemplate.GetString(3).Replace("+h", hint));
    }

    private void PrintQuestion() {
      Callisto.Print(0, StringTemplate.GetString(4).
        Replace("+x", (QuizPosition + 1).ToString()).
        Replace("+y", QuizQuestions.Count.ToString()), true);
      Callisto.Print(0, String.Empty, true);
      Callisto.Print(0, StringTemplate.GetString(5).
        Replace("+q", QuizQuestions[QuizPosition].Question), true);
      Callisto.Print(0, String.Empty, true);
    }

    private void PrintAnswerAndResults() {
      Callisto.Print(0, StringTemplate.GetString(6), true);
      Callisto.Print(0, String.Empty, true);

      Callisto.Print(0, StringTemplate.GetString(7).
        Replace("+a", QuizQuestions[QuizPosition].Answer), true);
      Callisto.Print(0, String.Empty, true);
      
      Callisto.Print(0, StringTemplate.GetString(8), true);
      Callisto.Print(0, String.Empty, true);

      if (QuizAnswerCount == 0) {
        Callisto.Print(0, StringTemplate.GetString(9), true);
        Callisto.Print(0, String.Empty, true);
        return;
      }

      for (int i = 0; i < QuizUsers.Count; i++) {
        if (QuizUsers[i].Answered > 0) {
          Callisto.Print(0, StringTemplate.GetString(10).
                          Replace("+n", QuizUsers[i].Name).
                          Replace("+p", QuizUsers[i].Answered.ToString()), true);
          // Adds this question's score to the total and clears it, which also lets the player
          // score again on the next question.
          QuizUsers[i].Points += QuizUsers[i].Answered;
          QuizUsers[i].Answered = 0;
        }
      }

      Callisto.Print(0, String.Empty, true);
    }

    private bool NextQuestion() {
      QuizPosition++;
      QuizAnswerCount = 0;
      return (QuizPosition < QuizQuestions.Count);
    }

    private void CheckAnswer(IUser userobj, string text) {
      string answer = QuizQuestions[QuizPosition].Answer.ToUpper();
      string use_text = text.Trim().ToUpper();

      // Matching ignores case and tests containment, so a longer message that includes the answer
      // still counts. A player who has already scored on this question is ignored. The first
      // correct player gets 3 points, the second 2 and everyone after that 1; for example, Ann,
      // Bob and Cy answering in that order score 3, 2 and 1.
      if (use_text.Contains(answer)) {
        int quiz_user = QuizFindUserIndex(userobj);
        if (QuizUsers[quiz_user].Answered > 0)
          return;

        if (QuizAnswerCount == 0) {
          Callisto.Print(userobj, StringTemplate.GetString(11).Replace("+n", userobj.Name));
          QuizUsers[quiz_user].Answered = 3;
        }
        
        if (QuizAnswerCount == 1) {
          Callisto.Print(userobj, StringTemplate.GetString(12).Replace("+n", userobj.Name));
          QuizUsers[quiz_user].Answered = 2;          
        }
        
        if (QuizAnswerCount > 1) {
          Callisto.Print(userobj, StringTemplate.GetString(13).Replace("+n", userobj.Name));
          QuizUsers[quiz_user].Answered = 1;
        }

        QuizAnswerCount++;
      }
    }

    private int QuizFindUserIndex(IUser userobj) {
      // Identifies a player by both name and Guid, so the same Guid under a new name becomes a
      // separate entry; an unknown player is appended and the new index returned.
      int result = QuizUsers.FindIndex(x => x.Name == userobj.Name && x.Guid == userobj.Guid);

      if (result > -1)
        return result;
      QuizUsers.Add(new QuizUser(userobj));
      return QuizUsers.Count - 1;
    }

    private void PrintResultsAndQuit() {
      QuizOn = false;
      QuizQuestions.Clear();

      Callisto.Print(0, StringTemplate.GetString(14), true);
      Callisto.Print(0, String.Empty, true);

      // An empty list means no one answered any question correctly, since players are only added
      // on a correct answer.
      if (QuizUsers.Count == 0) {
        Callisto.Print(0, StringTemplate.GetString(15), true);
        Callisto.Print(0, String.Empty, true);
        QuizQuestions.Clear();
        return;
      }

      int highest = 0;
      int i;
      for (i = 0; i < QuizUsers.Count; i++) {
        Callisto.Print(0, StringTemplate.GetString(16).
                        Replace("+n", QuizUsers[i].Name).
                        Replace("+p", QuizUsers[i].Points.ToString()), true);
        if (QuizUsers[i].Points > highest)
          highest = QuizUsers[i].Points;
      }

      Callisto.Print(0, String.Empty, true);

      string winner_text = GetWinner(highest);

      for (i = 0; i < 6; i++) {
        Callisto.Print(0, winner_text, true);
      }
    }

    private string GetWinner(int high_score) {
      // Everyone tied on the top score wins. For example, totals of 5, 5 and 3 put "A, B" into
      // message 18, while a single top scorer uses message 17.
      List<QuizUser> quiz_winner = QuizUsers.FindAll(x => x.Points == high_score);
      if (quiz_winner.Count == 1)
        return StringTemplate.GetString(17).Replace("+n", quiz_winner[0].Name);

      string names = "";
      for (int i = 0; i < quiz_winner.Count; i++) {
        if (i == quiz_winner.Count - 1)
          names += quiz_winner[i].Name;
        else
          names += quiz_winner[i].Name + ", ";
      }
      return StringTemplate.GetString(18).Replace("+n", names);
    }

    bool timer_ready = false;
    public void QuizOnTimer() {
      if (QuizOn) {
        // The assignment flips timer_ready and tests its new value, so only every second host tick
        // counts. Answering lasts 15 counted ticks (30 host ticks), then the results show for 8
        // counted ticks (16 host ticks) before the next question or the final results.
        if (timer_ready = !timer_ready) {
          if (QuizState == 0) {
            QuizTick++;
            if (QuizTick == 15) {
              QuizTick = 0;
              QuizState = 1;
              PrintAnswerAndResults();
            }
          } else {
            QuizTick++;
            if (QuizTick == 8) {
              QuizTick = 0;
              QuizState = 0;
              if (NextQuestion()) {
                PrintQuestion();
              } else {
                PrintResultsAndQuit();
              }
            }
          }
        }
      }
    }

    public void QuizOnText(IUser userobj, string text) {
      // Only text from vroom 0 during the answering phase counts. The message is checked as an
      // answer first; an exact "hint" then prints a hint to that player alone.
      if (QuizOn && QuizState == 0 && userobj.Vroom == 0) {
        CheckAnswer(userobj, text);
        if (text == "hint")
          PrintHint(userobj);
      }
    }
  }
}
