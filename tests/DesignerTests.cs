/*
 * UI tests for the folder designer, driven through the Ui and Fixture helpers. Each test builds a
 * temporary folder file tied to a database with given groups, opens the designer on it, and clicks
 * buttons and context-menu items by control name. Dialogs raised on the way are met by handlers
 * and answers registered beforehand, in the order the test expects them. The alias keeps the
 * designer assembly's types apart from same-named ones in the service assembly, as the TKstring
 * test shows.
 */
extern alias designer;

using System.IO;
using System.Windows.Forms;
using designer::AlreRia;
using Xunit;

namespace Tests
{
	/// <summary>AlreRia.exe: the folder designer.</summary>
	public class DesignerTests
	{
		/// <summary>
		/// The designer, shown with the tree of a folder file loaded through Load Tree. At its start it
		/// takes the test host's own first argument for a folder file, which it can't read: that
		/// error is answered first.
		/// </summary>
		private static MainForm Designer(Ui ui, string sFolderFile)
		{
			// The answer is queued before Show because the start-up error box appears while the
			// form is shown. The file choice likewise precedes the Load click.
			MainForm form = new MainForm();
			ui.Answer(DialogResult.OK);
			form.Show();
			ui.ChooseFile(sFolderFile);
			Ui.Click(form, "btnLoad");
			ui.Run();
			// Clearing Messages leaves each test with only the messages its own steps raise.
			ui.Messages.Clear();
			return form;
		}

		private static TreeView Tree(MainForm form)
		{
			return Ui.Get<TreeView>(form, "Tree");
		}

		private static void Menu(MainForm form, TreeNode node, int nItem)
		{
			Tree(form).SelectedNode = node;
			// Items are addressed by index: the tests use 0 to add a child, 1 for the security
			// dialog, 2 to add a sibling and 4 to delete.
			Ui.Get<ContextMenu>(form, "menu").MenuItems[nItem].PerformClick();
		}

		[Fact]
		public void LoadTreeThenSaveTreeWritesItBack()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			{
				string sFolderFile = fx.FolderFile(fx.Database("Sales"), "<node text=\"Orders\" security=\"Sales\"><node text=\"Contracts\" /></node><node text=\"Mail\" />");
				using (MainForm form = Designer(ui, sFolderFile))
				{
					TreeView tree = Tree(form);
					Assert.Equal(new[] { "Orders", "Mail" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });
					Assert.Equal("Contracts", tree.Nodes[0].Nodes[0].Text);
					// Orders has a security attribute and shows image 2.
					Assert.Equal(2, tree.Nodes[0].ImageIndex);
					Assert.Equal(4, tree.ImageList.Images.Count);

					// A non-ASCII name checks that saving keeps the character intact.
					tree.Nodes[1].Text = "Mäil";
					ui.ChooseFile(fx.Path("saved.xml"));
					Ui.Click(form, "btnSave");
				}
				string sSaved = File.ReadAllText(fx.Path("saved.xml"));
				Assert.Contains("<node text=\"Orders\" security=\"Sales\">", sSaved);
				Assert.Contains("<node text=\"Contracts\" />", sSaved);
				Assert.Contains("<node text=\"Mäil\" />", sSaved);
				// The saved tree names the database that the loaded folder file pointed at.
				Assert.Contains("AlchemyDatabase=\"" + fx.Path("archive.ald") + "\"", sSaved);
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void SetDatabaseListsTheGroupsOfTheChosenDatabase()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (MainForm form = Designer(ui, fx.FolderFile(fx.Database("Board"), "<node text=\"Orders\" />")))
			{
				string sDatabase = fx.Database("Sales", "Legal");
				string[] asListed = null;
				// Two handlers meet the database dialog: the first browses to the new database,
				// and the second copies the groups it lists and saves.
				ui.On<AlchemyDatabaseForm>(f => Ui.Click(f, "btnAlchemyDatabase"))
					.ChooseFile(sDatabase)
					.On<AlchemyDatabaseForm>(f =>
					{
						ListBox list = Ui.Get<ListBox>(f, "lstSecurityGroups");
						asListed = new string[list.Items.Count];
						list.Items.CopyTo(asListed, 0);
						Ui.Click(f, "btnSave");
					});
				Ui.Click(form, "btnLoadDatabase");

				Assert.Equal(new[] { "Sales", "Legal" }, asListed);
				Assert.Equal(sDatabase, Ui.Get<Label>(form, "lblDatabaseFile").Text);
				Assert.Equal(new[] { "Sales", "Legal" }, Ui.Get<string[]>(form, "m_aDatabaseGroups"));
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void ADatabaseThatDoesNotExistIsAnError()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (AlchemyDatabaseForm f = new AlchemyDatabaseForm())
			{
				// The form is used here without the main form, with a client set by hand.
				f.Client = new designer::Alchemy.AlchemyClient(designer::Alchemy.auLicense.Search);
				f.Show();
				Ui.Type(f, "txtAlchemyDatabase", fx.Path("missing.ald"));
				ui.Answer(DialogResult.OK);
				Ui.Click(f, "btnRefresh");

				Assert.StartsWith("Error: Error opening database [" + fx.Path("missing.ald") + "]", ui.Messages[0]);
			}
		}

		[Fact]
		public void ContextMenuAndMoveButtonsEditTheTree()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (MainForm form = Designer(ui, fx.FolderFile(fx.Database("Sales"), "<node text=\"Orders\" /><node text=\"Mail\" security=\"Sales\" />")))
			{
				TreeView tree = Tree(form);
				Menu(form, tree.Nodes[0], 0);
				// EndEdit(true) cancels any label edit the add began, so the node keeps its
				// default name.
				tree.Nodes[0].Nodes[0].EndEdit(true);
				Assert.Equal("New Folder", tree.Nodes[0].Nodes[0].Text);
				Menu(form, tree.Nodes[1], 2);
				tree.Nodes[2].EndEdit(true);
				Assert.Equal(3, tree.Nodes.Count);
				Menu(form, tree.Nodes[2], 4);
				Assert.Equal(2, tree.Nodes.Count);

				tree.SelectedNode = tree.Nodes[1];
				Ui.Click(form, "btnUp");
				Assert.Equal(new[] { "Mail", "Orders" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });
				Ui.Click(form, "btnDown");
				Assert.Equal(new[] { "Orders", "Mail" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });

				ui.Answer(DialogResult.OK);
				Ui.Click(form, "btnClearSecurity");
				// After confirmation every node's Tag becomes an empty string, including Mail's
				// former "Sales".
				Assert.Equal("", tree.Nodes[1].Tag);
				Assert.Equal(new[] { "Clear security groups from all tree items?" }, ui.Messages);
			}
		}

		[Fact]
		public void SetSecurityMarksTheFolderAndSaveTreeWritesItsGroups()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			{
				using (MainForm form = Designer(ui, fx.FolderFile(fx.Database("Sales", "Legal", "Board"), "<node text=\"Orders\" /><node text=\"Mail\" security=\"Board\" />")))
				{
					TreeView tree = Tree(form);
					ui.On<FolderSecurity>(f =>
					{
						CheckedListBox list = Ui.Get<CheckedListBox>(f, "lstSecurityGroups");
						// Items 0 and 1 are Sales and Legal, in the database's group order.
						list.SetItemChecked(0, true);
						list.SetItemChecked(1, true);
						Ui.Click(f, "btnOK");
					});
					Menu(form, tree.Nodes[0], 1);
					ui.Run();
					Assert.Equal(3, tree.Nodes[0].ImageIndex);

					bool bShownChecked = false;
					ui.On<FolderSecurity>(f =>
					{
						CheckedListBox list = Ui.Get<CheckedListBox>(f, "lstSecurityGroups");
						// Mail's stored "Board" must come back as the only checked item, the
						// third.
						bShownChecked = list.CheckedItems.Count == 1 && list.GetItemChecked(2);
						list.SetItemChecked(2, false);
						Ui.Click(f, "btnOK");
					});
					Menu(form, tree.Nodes[1], 1);
					ui.Run();
					Assert.True(bShownChecked);
					// Clearing the last group removes the image, and the empty selection is still
					// written as security="".
					Assert.Equal(-1, tree.Nodes[1].ImageIndex);

					ui.ChooseFile(fx.Path("saved.xml"));
					Ui.Click(form, "btnSave");
				}
				string sSaved = File.ReadAllText(fx.Path("saved.xml"));
				Assert.Contains("<node text=\"Orders\" security=\"Sales;Legal\" />", sSaved);
				Assert.Contains("<node text=\"Mail\" security=\"\" />", sSaved);
				Assert.Empty(ui.Unexpected);
			}
		}

		[Fact]
		public void CompareCountNoCaseComparesTheFirstCharacters()
		{
			// Compares at most the given number of leading characters, ignoring case. "Orders" and
			// "ordersX" agree over six characters, and "Old Orders" sorts before "orders" at the
			// second character. A count of 10, past both ends of "Mail" and "MAIL", still gives 0.
			// The first call resolves to the service assembly's copy and the last to the
			// designer's.
			Assert.Equal(0, System.TKstring.CompareCountNoCase("Orders", "ordersX", 6));
			Assert.Equal(-1, System.TKstring.CompareCountNoCase("Old Orders", "orders", 10));
			Assert.Equal(0, designer::System.TKstring.CompareCountNoCase("Mail", "MAIL", 10));
		}

		[Fact]
		public void CloseAsksToSaveChanges()
		{
			using (Fixture fx = new Fixture())
			using (Ui ui = new Ui())
			using (MainForm form = Designer(ui, fx.FolderFile(fx.Database("Sales"), "<node text=\"Orders\" />")))
			{
				Menu(form, Tree(form).Nodes[0], 4);
				ui.Answer(DialogResult.Cancel);
				Ui.Click(form, "btnClose");
				Assert.True(form.Visible);

				ui.Answer(DialogResult.Yes).ChooseFile(fx.Path("saved.xml"));
				Ui.Click(form, "btnClose");
				Assert.False(form.Visible);
				Assert.Equal(new[] { "Save changes?", "Save changes?" }, ui.Messages);
				// Yes saves through a file choice before closing, and the saved tree no longer has
				// the deleted node.
				Assert.DoesNotContain("Orders", File.ReadAllText(fx.Path("saved.xml")));
			}
		}
	}
}
