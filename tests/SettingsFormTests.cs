/*
 * Tests for the settings window that lists the configured processes, each working on the settings
 * store the Fixture prepares. ThreeProcesses seeds IDs 1 to 3 as enabled, disabled and failed. The
 * tests click Add, Edit, Copy, Delete and Settings, drive the nested dialogs through queued
 * handlers, and read the stored rows back through Process or Fixture.Settings.
 * NextRunStaysOnTheStartTimesGrid checks the scheduling rule directly.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using ElvoLix;
using Xunit;

namespace Tests
{
	/// <summary>ElvoLix.exe /setup: the process list and what its buttons do to the settings file.</summary>
	public class SettingsFormTests
	{
		private static void ThreeProcesses(Fixture fx)
		{
			string sFolderFile = fx.FolderFile(fx.Database(), "<node text=\"Clients\" />");
			Fixture.AddProcess("Enabled", true, "01-01-2020 08:00", sFolderFile, "select 1", fx.ChangeList(), "Clients", "", "");
			Fixture.AddProcess("Disabled", false, "01-01-2020 08:00", sFolderFile, "select 1", fx.ChangeList(), "Clients", "", "");
			// Only the third process carries an error text, which the list shows in its sixth
			// column.
			Fixture.AddProcess("Broken", true, "01-01-2020 08:00", sFolderFile, "select 1", fx.ChangeList(), "Clients", "", "Query failed");
		}

		private static DataRow Process(int nID)
		{
			DataRow[] rows = Fixture.Settings().GetProcesses("ID = " + nID);
			// Returns null unless exactly one row has the ID.
			return rows.Length == 1 ? rows[0] : null;
		}

		private static void Select(SettingsForm form, params string[] asIDs)
		{
			foreach (ListViewItem lvi in Ui.Get<ListView>(form, "lstSettings").Items)
				lvi.Selected = System.Array.IndexOf(asIDs, lvi.Text) >= 0;
		}

		[Fact]
		public void ListShowsTheProcessesWithTheirStatusIcons()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				ThreeProcesses(fx);
				form.Show();
				ListView list = Ui.Get<ListView>(form, "lstSettings");
				Assert.Equal(3, list.Items.Count);
				// Image indexes 0, 1 and 2 stand for enabled, disabled and in error.
				Assert.Equal(new[] { 0, 1, 2 }, new[] { list.Items[0].ImageIndex, list.Items[1].ImageIndex, list.Items[2].ImageIndex });
				Assert.Equal("Query failed", list.Items[2].SubItems[5].Text);
				Assert.Equal(3, Ui.Get<ImageList>(form, "imageList1").Images.Count);
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void AddChecksTheProcessThenSavesItWithANewIDAndItsNextRun()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				ThreeProcesses(fx);
				string sFolderFile = fx.FolderFile(fx.Database(), "<node text=\"Clients\" />");
				string sList = fx.Path("new-changes.xml");
				form.Show();
				// Four dialog rounds answer one Add. The first save lacks a folder file, and the
				// second names a change list that does not exist. The third round creates the
				// list, and the last save succeeds. Each refusal is answered with OK.
				ui.On<ProcessForm>(pf =>
					{
						Ui.Type(pf, "txtRemark", "New");
						Ui.Type(pf, "txtInterval", "30");
						Ui.Type(pf, "txtConnectionString", Fixture.ConnectionString);
						Ui.Type(pf, "txtChangeQuery", "select id from clients");
						Ui.Type(pf, "txtChangeList", sList);
						Ui.Type(pf, "txtFolder1Query", "Clients");
						Ui.Click(pf, "btnSave");
					})
					.Answer(DialogResult.OK)
					.On<ProcessForm>(pf =>
					{
						Ui.Type(pf, "txtFolderFile", sFolderFile);
						Ui.Click(pf, "btnSave");
					})
					.Answer(DialogResult.OK)
					.On<ProcessForm>(pf => Ui.Click(pf, "btnChangeListCreate"))
					.Answer(DialogResult.OK)
					.On<ProcessForm>(pf => Ui.Click(pf, "btnSave"));
				Ui.Click(form, "btnAdd");

				Assert.Equal(new[] { "Folder file not defined", "List file does not exist", "File created" }, ui.Messages);
				// The new process gets ID 4, one past the three seeded.
				DataRow row = Process(4);
				Assert.Equal("New", row["Remark"]);
				Assert.Equal(sList, row["Change_list"]);
				System.DateTime dtNext = System.DateTime.Now;
				// NextRun must equal what GetNextRun gives for the stored start and the 30-minute
				// interval, formatted dd-MM-yyyy HH:mm like the stored value.
				CreatorSettings.GetNextRun(System.DateTime.ParseExact(row["StartDate"].ToString(), "dd-MM-yyyy HH:mm", null), 30, ref dtNext);
				Assert.Equal(dtNext.ToString("dd-MM-yyyy HH:mm"), row["NextRun"]);
				Assert.Equal(4, Ui.Get<ListView>(form, "lstSettings").Items.Count);
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void NextRunStaysOnTheStartTimesGrid()
		{
			System.DateTime dtNow = System.DateTime.Now;
			System.DateTime dtStart = new System.DateTime(dtNow.Year - 3, 2, 3, 8, 0, 0);
			// The intervals are a week (10080 minutes) and a day plus one minute (1441), so the
			// second does not divide whole days.
			foreach (int nInterval in new[] { 7 * 24 * 60, 24 * 60 + 1 })
			{
				System.DateTime dtNext = dtStart;
				Assert.True(CreatorSettings.GetNextRun(dtStart, nInterval, ref dtNext));
				// The next run is the start plus a whole number of intervals, and the first such
				// time not before now, so it lies less than one interval past the current time.
				Assert.Equal(0, (dtNext - dtStart).TotalMinutes % nInterval);
				// The upper bound reads the clock again because time passes after dtNow was taken.
				Assert.True(dtNext >= dtNow && dtNext.AddMinutes(-nInterval) < System.DateTime.Now);
			}
			System.DateTime dtNextJanuary = new System.DateTime(dtNow.Year + 1, 1, 5, 8, 0, 0), dtRun = dtNow;
			// A start still in the future is itself the next run, whatever the interval.
			CreatorSettings.GetNextRun(dtNextJanuary, 60, ref dtRun);
			Assert.Equal(dtNextJanuary, dtRun);
		}

		[Fact]
		public void ProcessDialogRefusesAFolderFileWithoutDatabase()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (ProcessForm pf = new ProcessForm())
			{
				pf.Show();
				Ui.Type(pf, "txtFolderFile", fx.FolderFile("", "<node text=\"Clients\" />"));
				ui.Answer(DialogResult.OK);
				Ui.Click(pf, "btnSave");

				Assert.Equal(new[] { "No database defined in Tree file" }, ui.Messages);
				// The refusal leaves DialogResult at None, so the dialog stays open.
				Assert.Equal(DialogResult.None, pf.DialogResult);
			}
		}

		[Fact]
		public void EditSavesTheChangedProcessUnderItsID()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				ThreeProcesses(fx);
				form.Show();
				Select(form, "2");
				string sShown = null;
				ui.On<ProcessForm>(pf =>
				{
					sShown = Ui.Get<TextBox>(pf, "txtRemark").Text;
					Ui.Type(pf, "txtRemark", "Edited");
					Ui.Click(pf, "btnSave");
				});
				Ui.Click(form, "btnEdit");

				// The dialog opens on the selected process's current values.
				Assert.Equal("Disabled", sShown);
				Assert.Equal("Edited", Process(2)["Remark"]);
				// Saving an edit replaces the row under ID 2 rather than adding a fourth.
				Assert.Equal(3, Fixture.Settings().GetProcesses("").Length);
			}
		}

		[Fact]
		public void CopySavesTheProcessAgainUnderANewID()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				ThreeProcesses(fx);
				form.Show();
				Select(form, "3");
				ui.On<ProcessForm>(pf => Ui.Click(pf, "btnSave"));
				Ui.Click(form, "btnCopy");

				Assert.Equal("Broken", Process(4)["Remark"]);
				// A copy keeps every field, error text included, and the original stays.
				Assert.Equal("Query failed", Process(4)["Error"]);
				Assert.Equal("Broken", Process(3)["Remark"]);
			}
		}

		[Fact]
		public void DeleteRemovesTheSelectedProcessesOnceConfirmed()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				ThreeProcesses(fx);
				form.Show();
				Select(form, "1", "3");
				ui.Answer(DialogResult.Cancel);
				Ui.Click(form, "btnDelete");
				// Cancelling the confirmation leaves all three rows.
				Assert.Equal(3, Fixture.Settings().GetProcesses("").Length);

				ui.Answer(DialogResult.OK);
				Ui.Click(form, "btnDelete");
				Assert.Equal(new[] { "Delete selected processes?", "Delete selected processes?" }, ui.Messages);
				DataRow[] rows = Fixture.Settings().GetProcesses("");
				Assert.Single(rows);
				Assert.Equal("Disabled", rows[0]["Remark"]);
			}
		}

		[Fact]
		public void SettingsAreSavedOnceTheLicenceFileIsGiven()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (SettingsForm form = new SettingsForm())
			{
				form.Show();
				ui.On<ApplicationSettingsForm>(af =>
					{
						// Index 0 of the licence list is stored as Administrator, and index 6 of
						// the timer list as 300.
						Ui.Get<ComboBox>(af, "cmbAlchemyLicense").SelectedIndex = 0;
						Ui.Get<ComboBox>(af, "cmbTimerInterval").SelectedIndex = 6;
						// An empty licence file path is refused with a message, and the second
						// handler then supplies the path.
						Ui.Type(af, "txtLicenseFile", "");
						Ui.Click(af, "btnSave");
					})
					.Answer(DialogResult.OK)
					.On<ApplicationSettingsForm>(af =>
					{
						Ui.Type(af, "txtLicenseFile", fx.Path("License.xml"));
						Ui.Click(af, "btnSave");
					});
				Ui.Click(form, "btnSettings");

				Assert.Equal(new[] { "Please define license file location" }, ui.Messages);
				CreatorSettings settings = Fixture.Settings();
				string sLicense = "", sInterval = "", sLicenseFile = "";
				settings.GetSetting("AlchemyLicense", ref sLicense);
				settings.GetSetting("TimerInterval", ref sInterval);
				settings.GetSetting("TalmenexLicense", ref sLicenseFile);
				Assert.Equal(new[] { "Administrator", "300", fx.Path("License.xml") }, new[] { sLicense, sInterval, sLicenseFile });
			}
		}
	}
}
