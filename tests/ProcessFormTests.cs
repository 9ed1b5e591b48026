/*
 * Tests for the process dialog's Test buttons and error reset, run against the live database the
 * Fixture connects to. Dialog seeds a two-row clients table, points the change query and first
 * folder query at it, and shows the dialog. Each test then clicks buttons and compares the message
 * boxes raised, which are answered in order.
 */
using System.Windows.Forms;
using ElvoLix;
using Xunit;

namespace Tests
{
	/// <summary>The process dialog's Test buttons against PostgreSQL, and Reset Error.</summary>
	public class ProcessFormTests
	{
		private static ProcessForm Dialog(string sConnectionString)
		{
			// The table is dropped and recreated on every call, so each test starts from the rows
			// C100/Acme and C200/Bolt.
			Fixture.Sql("DROP TABLE IF EXISTS clients; CREATE TABLE clients (id text, name text); INSERT INTO clients VALUES ('C100', 'Acme'), ('C200', 'Bolt')");
			ProcessForm pf = new ProcessForm();
			pf.sConnectionString = sConnectionString;
			// Ordering by id makes C100 the change query's first value.
			pf.sChange_query = "SELECT id FROM clients ORDER BY id";
			// #NewValue# is the placeholder the folder test is asked to fill; with C200 the query
			// returns Bolt.
			pf.sFolder1_query = "SELECT name FROM clients WHERE id = '#NewValue#'";
			pf.Show();
			return pf;
		}

		[Fact]
		public void ConnectionAndChangeQueryTestsReachTheDatabase()
		{
			using (Ui ui = new Ui())
			using (ProcessForm pf = Dialog(Fixture.ConnectionString))
			{
				ui.Answer(DialogResult.OK).Answer(DialogResult.OK);
				Ui.Click(pf, "btnTestConnectionString");
				Ui.Click(pf, "btnTestChangeQuery");

				Assert.Equal(new[] { "Test returned successfully", "Test returned successfully with first value: [C100]" }, ui.Messages);
			}
		}

		[Fact]
		public void ConnectionTestShowsTheProvidersError()
		{
			using (Ui ui = new Ui())
			using (ProcessForm pf = Dialog(Fixture.ConnectionString.Replace("Catalog=", "Catalog=missing")))
			{
				ui.Answer(DialogResult.OK);
				Ui.Click(pf, "btnTestConnectionString");

				Assert.StartsWith("Error: ", ui.Messages[0]);
				Assert.Contains("missing", ui.Messages[0]);
			}
		}

		[Fact]
		public void FolderQueryTestAsksForTheNewValue()
		{
			using (Ui ui = new Ui())
			using (ProcessForm pf = Dialog(Fixture.ConnectionString))
			{
				string sQuestion = null;
				ui.On<AskValueForm>(f =>
					{
						sQuestion = f.Text + ": " + Ui.Get<Label>(f, "lblQuestion").Text;
						Ui.Type(f, "txtValue", "C200");
						Ui.Click(f, "btnOK");
					})
					.Answer(DialogResult.OK)
					.On<AskValueForm>(f => Ui.Click(f, "btnCancel"));
				Ui.Click(pf, "btnTestFolder1Query");
				Ui.Click(pf, "btnTestFolder1Query");

				Assert.Equal("#NewValue#: Please give a value to replace #NewValue#", sQuestion);
				Assert.Equal(new[] { "Test returned successfully with first value: [Bolt]" }, ui.Messages);
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void BrowsingToANewChangeListOffersToCreateIt()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (ProcessForm pf = new ProcessForm())
			{
				pf.Show();
				ui.ChooseFile(fx.Path("list.xml")).Answer(DialogResult.Yes);
				Ui.Click(pf, "btnChangeList");

				Assert.Equal(new[] { "File does not exist, create it?" }, ui.Messages);
				Assert.Equal(fx.Path("list.xml"), Ui.Get<TextBox>(pf, "txtChangeList").Text);
				ChangeList list = new ChangeList();
				// Yes creates the list file empty: the file loads, and C100 has no values.
				Assert.True(list.LoadFile(fx.Path("list.xml")));
				Assert.Equal(0, list.GetValueCount("C100"));
			}
		}

		[Fact]
		public void ResetErrorClearsTheStoredErrorOnSave()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (ProcessForm pf = new ProcessForm())
			{
				pf.sError = "Query failed";
				pf.sFolderFile = fx.FolderFile(fx.Database(), "<node text=\"Clients\" />");
				pf.sConnectionString = Fixture.ConnectionString;
				pf.sChange_query = "select 1";
				pf.sChange_list = fx.ChangeList();
				pf.sFolder1_query = "Clients";
				pf.Show();
				// With sError set, the button starts enabled.
				Assert.True(Ui.Get<Button>(pf, "btnResetError").Enabled);
				Ui.Click(pf, "btnResetError");
				Ui.Click(pf, "btnSave");

				Assert.Equal(DialogResult.OK, pf.DialogResult);
				// The reset takes effect through a successful save, which closes with OK and
				// leaves sError empty.
				Assert.Equal("", pf.sError);
				Assert.Empty(ui.Unexpected);
			}
		}
	}
}
