/*
 * The control the host shows in its window: the quiz messages in a grid with a Save button, and a
 * button that loads a question file. The constructor runs before the host is set, so only Setup
 * and the buttons reach StringTemplate and Callisto.
 */
using System;
using System.Windows.Forms;

namespace QuizGame {
  class PluginGUI : UserControl {
    private DataGridView grid = new DataGridView();
    private Label questions = new Label();

    public PluginGUI() {
      // SaveAndUpdate reads every row after the heading back into a message, so no new-row line.
      grid.AllowUserToAddRows = false;
      grid.ColumnHeadersVisible = false;
      grid.RowHeadersVisible = false;
      grid.Dock = DockStyle.Fill;
      grid.Columns.Add("text", "Text");
      grid.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      Button save = new Button();
      save.Text = "Save";
      save.Click += SaveClick;
      Button load = new Button();
      load.Text = "Load questions";
      load.AutoSize = true;
      load.Click += LoadClick;
      questions.AutoSize = true;
      questions.Text = "0 questions loaded";

      FlowLayoutPanel buttons = new FlowLayoutPanel();
      buttons.Dock = DockStyle.Bottom;
      buttons.AutoSize = true;
      buttons.Controls.Add(save);
      buttons.Controls.Add(load);
      buttons.Controls.Add(questions);

      Controls.Add(grid);
      Controls.Add(buttons);
    }

    public void Setup() {
      StringTemplate.Populate(grid);
    }

    private void SaveClick(object sender, EventArgs e) {
      grid.EndEdit();
      StringTemplate.SaveAndUpdate(grid);
    }

    private void LoadClick(object sender, EventArgs e) {
      using (OpenFileDialog dialog = new OpenFileDialog()) {
        if (dialog.ShowDialog() != DialogResult.OK) return;
        Quiz.Load(dialog.FileName);
        questions.Text = Quiz.CurrentList.Count + " questions loaded";
      }
    }
  }
}
