namespace QuizGame {
  class Settings {
    /// <summary>
    /// Called once when the host loads the plug-in; fills the quiz messages, which every later
    /// StringTemplate.GetString reads.
    /// </summary>
    public static void Init() {
      StringTemplate.Init();
    }
  }
}
