using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using QuizGame;
using QuizHost;
using Xunit;

// Callisto, StringTemplate and Quiz.CurrentList are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuizGame.Tests {
  /// <summary>
  /// xUnit makes a new instance for each test, so the constructor and Dispose wrap every single
  /// test.
  /// </summary>
  public class QuizTests : IDisposable {
    private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private string before = Directory.GetCurrentDirectory();
    /// <summary>
    /// Kept so Dispose can restore the real console after the capture.
    /// </summary>
    private TextWriter console = Console.Out;
    /// <summary>
    /// Host.Print writes with Console.WriteLine, so once Console.Out points here, every message the
    /// plug-in sends lands in this buffer.
    /// </summary>
    private StringWriter output = new StringWriter();
    private PluginEntryPoint plugin;
    private Host host;

    public QuizTests() {
      // The host's DataPath is the current folder, so each test gets a folder of its own.
      Directory.CreateDirectory(folder);
      Directory.SetCurrentDirectory(folder);
      Console.SetOut(output);
    }

    public void Dispose() {
      Console.SetOut(console);
      // The current folder is moved back first, so the temporary folder is no longer in use when
      // it is deleted.
      Directory.SetCurrentDirectory(before);
      Directory.Delete(folder, true);
    }

    /// <summary>
    /// Loads the plug-in in the stand-in host with Ann as staff, as a fresh host process would:
    /// the messages start empty, since StringTemplate.Init appends.
    /// </summary>
    private void Load(params string[] questions) {
      ((List<string>)typeof(StringTemplate).GetField("lines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
      // Quiz.CurrentList is static, so these questions are the ones the new plug-in sees. With no
      // arguments an empty file is written, which gives zero questions.
      Questions(questions);
      plugin = new PluginEntryPoint();
      // Only Ann joins at level Host. Every other name in a line joins at None.
      host = new Host(plugin, new[] { "Ann" });
      host.Load();
    }

    private void Questions(params string[] lines) {
      File.WriteAllLines("questions.txt", lines);
      Quiz.Load("questions.txt");
    }

    private string Say(params string[] lines) {
      // Emptying the buffer first means the result holds this call's output alone.
      output.GetStringBuilder().Clear();
      foreach (string line in lines) host.Line(line);
      return output.ToString();
    }

    private string Tick(int count) {
      output.GetStringBuilder().Clear();
      for (int i = 0; i < count; i++) plugin.OnTimer();
      return output.ToString();
    }

    private static string Lines(params string[] lines) {
      // Console.WriteLine ends each line with Environment.NewLine, so the expected text is joined
      // the same way.
      return string.Concat(lines.Select(x => x + Environment.NewLine));
    }

    [Fact]
    public void SavedStringsOverrideTheDefaultsAtLoad() {
      // The saved file holds each value in Base64. This single item replaces only the first
      // message, the reply to a start without questions, which is printed with its "+n" untouched.
      string item = Convert.ToBase64String(Encoding.UTF8.GetBytes("Load a question file, +n"));
      File.WriteAllText("strings.xml", "<strings><item><value>" + item + "</value></item></strings>");
      Load();

      Assert.Equal(Lines("Load a question file, +n"), Say("Ann: #quiz start"));
      Questions("Capital of France?|Paris");
      Assert.Contains("Quiz has been started by Ann", Say("Ann: #quiz start"));
    }

    [Fact]
    public void QuestionFileSkipsLinesWithoutBar() {
      Load("Capital of France?|Paris", "not a question", "Colour of a fox?|red");

      string said = Say("Ann: #quiz start");

      Assert.Contains("Question 1 of 2", said);
      Assert.Contains("(I) Capital of France?", said);
    }

    [Fact]
    public void EditedMessageIsUsedAtOnceAndReadBackAtNextLoad() {
      Load("Capital of France?|Paris");
      DataGridView grid = plugin.GUI.Controls.OfType<DataGridView>().Single();
      // One heading row plus one row for each message; rows cannot be added by the user.
      Assert.Equal(20, grid.Rows.Count);
      Assert.Equal("Quiz Strings", grid.Rows[0].Cells[0].Value);

      // Row 2 is the start message, in which "+n" becomes the name of the user who started the
      // quiz.
      grid.Rows[2].Cells[0].Value = "Go +n go";
      plugin.GUI.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(x => x.Text == "Save").PerformClick();
      Assert.Contains("Go Ann go", Say("Ann: #quiz start"));

      // The messages are cleared and the plug-in is rebuilt, so the edited row can only come from
      // the file that Save wrote.
      Load("Capital of France?|Paris");
      Assert.Equal("Go +n go", plugin.GUI.Controls.OfType<DataGridView>().Single().Rows[2].Cells[0].Value);
      Assert.Contains("Go Ann go", Say("Ann: #quiz start"));
    }

    [Fact]
    public void HelpIsShownToStaffOnly() {
      Load();

      // Bob is not staff, so his #help prints nothing.
      Assert.Equal(Lines("(to Ann) #quiz <start or stop>"), Say("Ann: #help", "Bob: #help"));
    }

    [Fact]
    public void StartNeedsQuestionsAndStaffAndDoesNotRestart() {
      Load();
      Assert.Equal(Lines("Please load some quiz questions first"), Say("Ann: #quiz start"));

      Questions("Capital of France?|Paris");
      Assert.Equal("", Say("Bob: #quiz start"));
      Assert.Equal(Lines("Quiz has been started by Ann - good luck!! :P", "", "Question 1 of 1", "", "(I) Capital of France?", ""),
                   Say("Ann: #quiz start"));
      // A second start while the quiz runs is ignored.
      Assert.Equal("", Say("Ann: #quiz start"));
    }

    [Fact]
    public void AnswersScoreThreeTwoThenOneOncePerPlayerInVroomZero() {
      Load("Capital of France?|Paris");
      // Dee has to speak once to become a user before she can be moved out of vroom 0.
      Say("Ann: #quiz start", "Dee: hello");
      ((User)host.User("Dee")).Vroom = 1;

      // Dee is ignored in vroom 1. Bob's line contains "PARIS" and counts first. Ann's "London" is
      // wrong, her "paris" counts second, and her repeat is ignored. Cy comes third.
      Assert.Equal(Lines("(to Bob) Well done Bob, you answered first!! :)",
                         "(to Ann) Well done Ann, you answered second!! :)",
                         "(to Cy) Well done Cy, you answered correctly!! :)"),
                   Say("Dee: Paris", "Bob: it is PARIS surely", "Ann: London", "Ann: paris", "Ann: Paris", "Cy: Paris"));
      // Thirty ticks end the question and print the results.
      string results = Tick(30);
      Assert.Contains(Lines("(H) Bob [3 points]", "(H) Ann [2 points]", "(H) Cy [1 points]", ""), results);
      Assert.DoesNotContain("Dee", results);
    }

    [Fact]
    public void HintShowsOneLetterOfTheAnswerToThatPlayer() {
      Load("Colour of a fox?|red fox");
      Say("Ann: #quiz start");

      string said = Say("Bob: hint");

      Assert.StartsWith("(to Bob) Hint: ", said);
      string hint = said.Substring("(to Bob) Hint: ".Length).TrimEnd();
      // The hint is as long as "red fox".
      Assert.Equal(7, hint.Length);
      // The space at index 3 is kept as it is.
      Assert.Equal(' ', hint[3]);
      // Exactly one of the other six places shows a letter instead of '*'.
      int shown = Enumerable.Range(0, 7).Single(i => hint[i] != '*' && i != 3);
      Assert.Equal("red fox"[shown], hint[shown]);
    }

    [Fact]
    public void TimerShowsResultsThenNextQuestionThenTheTiedWinners() {
      Load("Capital of France?|Paris", "Colour of a fox?|red");
      Say("Ann: #quiz start", "Bob: Paris", "Cy: Paris");

      Assert.DoesNotContain("Time's up", Tick(28));
      // Time runs out on the 30th second: 28 ticks plus 2.
      Assert.Contains(Lines("Time's up!!", "", "The answer was: Paris"), Tick(2));
      // Answers after time is up score nothing.
      Assert.Equal("", Say("Ann: Paris"));
      Assert.Equal("", Tick(14));
      // The next question comes 16 seconds after time is up.
      Assert.Contains("Question 2 of 2", Tick(2));

      Say("Ann: red");
      Tick(30);
      string end = Tick(16);
      // Bob and Ann both end with 3 points, first on one question each, and Cy has 2 from Q1. So
      // the tie names both of them.
      Assert.Contains(Lines("Bob received 3 points", "Cy received 2 points", "Ann received 3 points"), end);
      Assert.Equal(6, end.Split('\n').Count(x => x.TrimEnd() == "(H) (H) (H) Bob, Ann are the winners!! (H) (H) (H)"));
      // Once the winners are named the quiz is over, and later ticks print nothing.
      Assert.Equal("", Tick(46));
    }

    [Fact]
    public void QuestionsNoOneAnswersAreSaidSoAndASingleWinnerIsNamed() {
      Load("Capital of France?|Paris", "Colour of a fox?|red");
      Say("Ann: #quiz start");

      Assert.Contains("(N) no one got the right answer (N)", Tick(30));
      Tick(16);
      Say("Bob: red");
      Tick(30);
      Assert.Contains("(H) (H) (H) Bob is the winner!! (H) (H) (H)", Tick(16));
    }

    [Fact]
    public void QuizWithNoCorrectAnswerEndsWithNoOne() {
      Load("Capital of France?|Paris");
      Say("Ann: #quiz start");

      // A one-question quiz ends after 30 seconds of question plus the 16-second pause.
      Assert.Contains(Lines("(N) no one got any of the questions right (N)"), Tick(46));
    }

    [Fact]
    public void StopByStaffEndsTheQuiz() {
      Load("Capital of France?|Paris");
      Say("Ann: #quiz start");

      // Only staff may stop the quiz.
      Assert.Equal("", Say("Bob: #quiz stop"));
      Assert.Equal(Lines("Quiz was stopped by Ann"), Say("Ann: #quiz stop"));
      // After the stop, answers and a second stop print nothing.
      Assert.Equal("", Say("Ann: Paris", "Ann: #quiz stop"));
      Assert.Equal("", Tick(46));
    }
  }
}
