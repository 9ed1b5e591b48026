/*
 * Runs a dialog that edits a tree of folder names, where each folder can carry a string of Alchemy
 * security groups. The tree, the database name, the integrated-security flag and the password are
 * read from and written to an XML file through TreeViewSerializer. When a database is set, an
 * AlchemyClient is created the first time it is needed and reused afterwards; it supplies the
 * group list that the security dialog offers. Every edit sets a dirty flag, and closing the form
 * asks to save while that flag is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Alchemy;

using TreeViewSerialization;

namespace AlreRia
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView Tree;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.Button btnSave;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shared context menu for the tree; its items are added in MainForm_Load, and OnMenuPopup
		/// depends on the order they are added in.
		/// </summary>
		ContextMenu menu     = new ContextMenu();
		string m_sFilename   = "";
		string m_sDatabase   = "";
		/// <summary>
		/// Set by the XML file or the database dialog; when true, group lookups pass an empty user
		/// and password.
		/// </summary>
		bool m_bUseIntegratedSecurity = true;
		string m_sDatabasePassword    = "";
		/// <summary>
		/// Starts empty and is filled by reference in UpdateDatabaseGroups, then handed to the
		/// security dialog.
		/// </summary>
		string [] m_aDatabaseGroups = new string[0];

		/// <summary>
		/// Node that the menu, the move buttons and the security actions work on; it is kept
		/// current by Tree_MouseDown and Tree_BeforeSelect.
		/// </summary>
		TreeNode m_SelectedNode = null;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnClearSecurity;
		private System.Windows.Forms.Button btnLoadDatabase;
		private System.Windows.Forms.Label lblXML;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.Label lblXMLFile;
		private System.Windows.Forms.Label lblDatabaseFile;
		System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();

		/// <summary>
		/// Dirty flag; it is cleared only by a successful load or save and is checked in
		/// MainForm_FormClosing.
		/// </summary>
		bool m_bChanged = false;
		private System.Windows.Forms.Button btnClose;
		/// <summary>
		/// Created lazily by the database dialog or by the group refresh, whichever runs first, so
		/// both use one instance.
		/// </summary>
		AlchemyClient Client = null;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.Tree = new System.Windows.Forms.TreeView();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnClearSecurity = new System.Windows.Forms.Button();
			this.btnLoadDatabase = new System.Windows.Forms.Button();
			this.lblXML = new System.Windows.Forms.Label();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.lblXMLFile = new System.Windows.Forms.Label();
			this.lblDatabaseFile = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Tree
			// 
			this.Tree.BackColor = System.Drawing.SystemColors.Window;
			this.Tree.HideSelection = false;
			this.Tree.ImageIndex = 0;
			this.Tree.ImageList = this.imageList2;
			this.Tree.Indent = 19;
			this.Tree.ItemHeight = 16;
			this.Tree.LabelEdit = true;
			this.Tree.Location = new System.Drawing.Point( 110, 53 );
			this.Tree.Name = "Tree";
			this.Tree.SelectedImageIndex = 1;
			this.Tree.Size = new System.Drawing.Size( 306, 269 );
			this.Tree.TabIndex = 0;
			this.Tree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.Tree_BeforeSelect);
			this.Tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Tree_MouseDown);
			this.Tree.Click += new System.EventHandler(this.Tree_Click);
			// 
			// imageList2
			// 
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList2.Images.SetKeyName(0, "");
			this.imageList2.Images.SetKeyName(1, "");
			this.imageList2.Images.SetKeyName(2, "");
			this.imageList2.Images.SetKeyName(3, "");
			// 
			// btnLoad
			// 
			this.btnLoad.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLoad.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnLoad.Location = new System.Drawing.Point( 12, 53 );
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size( 92, 23 );
			this.btnLoad.TabIndex = 1;

			this.btnLoad.Text = "&Load Tree";
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// btnSave
			// 
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSave.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnSave.Location = new System.Drawing.Point( 12, 111 );
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size( 92, 23 );
			this.btnSave.TabIndex = 1;

			this.btnSave.Text = "&Save Tree";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnUp
			// 
			this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUp.Location = new System.Drawing.Point( 110, 328 );
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size( 75, 23 );
			this.btnUp.TabIndex = 2;
			this.btnUp.Text = "Up";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDown.Location = new System.Drawing.Point( 191, 328 );
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size( 75, 23 );
			this.btnDown.TabIndex = 2;
			this.btnDown.Text = "Down";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnClearSecurity
			// 
			this.btnClearSecurity.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClearSecurity.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnClearSecurity.Location = new System.Drawing.Point( 12, 140 );
			this.btnClearSecurity.Name = "btnClearSecurity";
			this.btnClearSecurity.Size = new System.Drawing.Size( 92, 23 );
			this.btnClearSecurity.TabIndex = 1;

			this.btnClearSecurity.Text = "&Clear Security";
			this.btnClearSecurity.Click += new System.EventHandler(this.btnClearSecurity_Click);
			// 
			// btnLoadDatabase
			// 
			this.btnLoadDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLoadDatabase.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnLoadDatabase.Location = new System.Drawing.Point( 12, 82 );
			this.btnLoadDatabase.Name = "btnLoadDatabase";
			this.btnLoadDatabase.Size = new System.Drawing.Size( 92, 23 );
			this.btnLoadDatabase.TabIndex = 1;

			this.btnLoadDatabase.Text = "Set &Database...";
			this.btnLoadDatabase.Click += new System.EventHandler(this.btnLoadDatabase_Click);
			// 
			// lblXML
			// 
			this.lblXML.AutoSize = true;
			this.lblXML.Location = new System.Drawing.Point( 12, 9 );
			this.lblXML.Name = "lblXML";
			this.lblXML.Size = new System.Drawing.Size( 67, 13 );
			this.lblXML.TabIndex = 3;
			this.lblXML.Text = "Settings File:";
			// 
			// lblDatabase
			// 
			this.lblDatabase.AutoSize = true;
			this.lblDatabase.Location = new System.Drawing.Point( 12, 23 );
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size( 56, 13 );
			this.lblDatabase.TabIndex = 3;
			this.lblDatabase.Text = "Database:";
			// 
			// lblXMLFile
			// 
			this.lblXMLFile.AutoEllipsis = true;
			this.lblXMLFile.Location = new System.Drawing.Point( 90, 9 );
			this.lblXMLFile.Name = "lblXMLFile";
			this.lblXMLFile.Size = new System.Drawing.Size( 322, 13 );
			this.lblXMLFile.TabIndex = 3;
			this.lblXMLFile.Text = "XML";
			// 
			// lblDatabaseFile
			// 
			this.lblDatabaseFile.AutoEllipsis = true;
			this.lblDatabaseFile.Location = new System.Drawing.Point( 90, 23 );
			this.lblDatabaseFile.Name = "lblDatabaseFile";
			this.lblDatabaseFile.Size = new System.Drawing.Size( 322, 14 );
			this.lblDatabaseFile.TabIndex = 3;
			this.lblDatabaseFile.Text = "Database";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point( 337, 328 );
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size( 75, 23 );
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 424, 358 );
			this.Controls.Add( this.btnClose );
			this.Controls.Add( this.lblDatabaseFile );
			this.Controls.Add( this.lblDatabase );
			this.Controls.Add( this.lblXMLFile );
			this.Controls.Add( this.lblXML );
			this.Controls.Add( this.btnUp );
			this.Controls.Add( this.btnLoad );
			this.Controls.Add( this.Tree );
			this.Controls.Add( this.btnLoadDatabase );
			this.Controls.Add( this.btnClearSecurity );
			this.Controls.Add( this.btnSave );
			this.Controls.Add( this.btnDown );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Alchemy Folder Designer";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new MainForm());
		}

		private void MainForm_Load ( object sender, System.EventArgs e )
		{
			try
			{
				menu.MenuItems.Add ( "&Add Folder",      new System.EventHandler(OnAddFolder));
				menu.MenuItems.Add ( "&Set Security",    new System.EventHandler(OnSetSecurityToFolder));
				menu.MenuItems.Add ( "Add R&oot Folder", new System.EventHandler(OnAddRootFolder) );
				menu.MenuItems.Add ( "&Rename Folder",   new System.EventHandler(OnRenameFolder) );
				menu.MenuItems.Add ( "&Delete Folder",   new System.EventHandler(OnDeleteFolder) );
				menu.Popup += new EventHandler(OnMenuPopup);
				Tree.ContextMenu = menu;
				Tree.Nodes.Clear();
				lblXMLFile.Text      = "";
				lblDatabaseFile.Text = "";
				UpdateMoveButtons();
				// The first command-line argument is taken as the settings file; surrounding
				// quotes and spaces are trimmed before it is loaded.
				string [] cmd = System.Environment.GetCommandLineArgs();
				if ( cmd.Length > 1 )
				{
					m_sFilename = cmd[1].TrimStart('"',' ').TrimEnd('"',' ');
					LoadXML();
				}

			}
			catch
			{
			}
		}

		private void btnLoad_Click ( object sender, System.EventArgs e )
		{
			try
			{
				OpenFileDialog cd = new OpenFileDialog();

				if ( m_sFilename == "" )
				{
					// With no file chosen yet, the default name comes from the executable path,
					// for example "C:\Tools\App.exe" becomes "c:\tools\app.xml".
					m_sFilename = System.Windows.Forms.Application.ExecutablePath.ToLower().Replace(".exe",".xml");
				}

				cd.FileName = m_sFilename;
				cd.DefaultExt = "xml";
				cd.AddExtension = true;
				cd.CheckFileExists = true;
				cd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";

				if ( cd.ShowDialog ( this ) != DialogResult.OK )
					return;

				m_sFilename = cd.FileName;
				LoadXML();
			}
			catch ( Exception myException )
			{
				MessageBox.Show ( this, "Error: " + myException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Returns true on success. On failure it shows the error and returns false, and the tree
		/// stays cleared.
		/// </summary>
		private bool LoadXML ()
		{
			try
			{
				lblXMLFile.Text = m_sFilename;
				tip.SetToolTip ( lblXMLFile, m_sFilename );
				Tree.Nodes.Clear();
				// Rebuilds the nodes and fills the database name, security mode and password by
				// reference from the file.
				TreeViewSerializer.DeserializeTreeView ( Tree, m_sFilename, ref m_sDatabase, ref m_bUseIntegratedSecurity, ref m_sDatabasePassword );
				Tree.ExpandAll();
				lblDatabaseFile.Text = m_sDatabase;
				tip.SetToolTip ( lblDatabaseFile, m_sDatabase );
				// A freshly loaded tree counts as unchanged; groups are fetched only when the file
				// names a database.
				m_bChanged = false;
				if ( m_sDatabase != "" )
					UpdateDatabaseGroups();
				return true;
			}
			catch ( Exception myException )
			{
				MessageBox.Show ( this, "Error: " + myException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
		}

		private void btnSave_Click ( object sender, System.EventArgs e )
		{
			try
			{
				SaveFileDialog cd = new SaveFileDialog();

				if ( m_sFilename == "" )
				{
					m_sFilename = System.Windows.Forms.Application.ExecutablePath.ToLower().Replace(".exe",".xml");
				}

				cd.FileName = m_sFilename;
				cd.DefaultExt = "xml";
				cd.AddExtension = true;
				cd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
								
				// Cancelling leaves m_bChanged set, which is how MainForm_FormClosing knows the
				// save did not happen.
				if ( cd.ShowDialog ( this ) != DialogResult.OK )
					return;

				m_sFilename = cd.FileName;
				lblXMLFile.Text = m_sFilename;
				tip.SetToolTip ( lblXMLFile, m_sFilename );
				TreeViewSerializer.SerializeTreeView ( Tree, m_sFilename, m_sDatabase, m_bUseIntegratedSecurity, m_sDatabasePassword );
				m_bChanged = false;
			}
			catch ( Exception myException )
			{
				MessageBox.Show ( this, "Error: " + myException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}

		}

		void Tree_Click ( object sender, System.EventArgs e )
		{
		}

		#region Tree functions
		// Select the node under the mouse
		private void Tree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right-click on empty space falls back to the current selection, so m_SelectedNode
			// becomes null only when nothing is selected.
			m_SelectedNode = Tree.GetNodeAt ( e.X, e.Y );
				
			if ( m_SelectedNode == null && Tree.SelectedNode != null )
				m_SelectedNode = Tree.SelectedNode;

			Tree.SelectedNode = m_SelectedNode;

			UpdateMoveButtons();
		}

		// Add folder on root level or child
		void OnAddFolder ( object Sender, EventArgs e )
		{
			// With a selected node the new folder becomes its child. With no selection, a folder
			// is added only when the tree is empty.
			if ( m_SelectedNode != null )
			{
				TreeNode newNode = m_SelectedNode.Nodes.Add( "New Folder" );
				newNode.EnsureVisible();
				newNode.BeginEdit();
			}
			else if ( Tree.Nodes.Count == 0 )
			{
				TreeNode newNode = Tree.Nodes.Add( "New Folder" );
				newNode.EnsureVisible();
				newNode.BeginEdit();
			}

			this.m_bChanged = true;
		}

		// Add folder on root level
		void OnAddRootFolder ( object Sender, EventArgs e )
		{
			TreeNode newNode = Tree.Nodes.Add( "New Folder" );
			newNode.EnsureVisible();
			newNode.BeginEdit();
			this.m_bChanged = true;
		}

		// Rename folder
		void OnRenameFolder ( object Sender, EventArgs e )
		{
			if ( m_SelectedNode != null )
			{
				m_SelectedNode.EnsureVisible();
				m_SelectedNode.BeginEdit();
					this.m_bChanged = true;
			}
		}

		// Delete folder
		void OnDeleteFolder ( object Sender, EventArgs e )
		{
			if ( m_SelectedNode != null )
			{
				m_SelectedNode.Remove();
				this.m_bChanged = true;
			}
		}

		// Right click menu
		private void OnMenuPopup(object sender, EventArgs e)
		{
			Tree.SelectedNode = m_SelectedNode;

			if ( m_SelectedNode != null )
			{
				foreach ( MenuItem m in menu.MenuItems )
				{
					m.Enabled = true;
				}
			}
			else
			{
				foreach ( MenuItem m in menu.MenuItems )
				{
					m.Enabled = false;
				}
				// Index 2 is "Add Root Folder" by the order in MainForm_Load, so it stays
				// available even without a selection.
				menu.MenuItems[2].Enabled = true; // Add root folder
			}
		}

		// Edit alchemy security groups
		void OnSetSecurityToFolder ( object Sender, EventArgs e)
		{		
			if ( m_SelectedNode != null )
			{
				if ( m_sDatabase == "" )
				{
					MessageBox.Show ( this, "No Alchemy database selected", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return;
				}

				using ( FolderSecurity frmFolders = new FolderSecurity() )
				{
					// A node's Tag holds its group string; a node with no Tag starts the dialog
					// with an empty string.
					frmFolders.m_SecurityGroups = "";
					frmFolders.m_aDatabaseGroups = m_aDatabaseGroups;
					if ( m_SelectedNode.Tag != null )
						frmFolders.m_SecurityGroups = m_SelectedNode.Tag.ToString();

					DialogResult drc = frmFolders.ShowDialog ( this );
					if ( drc == DialogResult.OK )
					{
						m_SelectedNode.Tag = frmFolders.m_SecurityGroups;
						// Nodes with groups get the last image in the list as a marker, and -1
						// clears the marker when the groups are emptied.
						if ( m_SelectedNode.Tag.ToString() != "" )
						{
							m_SelectedNode.ImageIndex         = m_SelectedNode.TreeView.ImageList.Images.Count-1; // last image
							m_SelectedNode.SelectedImageIndex = m_SelectedNode.ImageIndex;
						}
						else
						{
							m_SelectedNode.ImageIndex         = -1;
							m_SelectedNode.SelectedImageIndex = m_SelectedNode.ImageIndex;
						}

						m_bChanged = true;
					}
				}
			}
		}
		#endregion
		
		#region Move up and down

		/// <summary>
		/// Up is enabled only when there is an earlier sibling and Down only when there is a later
		/// one, so the index arithmetic in the move handlers stays in range.
		/// </summary>
		void UpdateMoveButtons()
		{
			if ( m_SelectedNode == null )
			{
				btnUp.Enabled = false;
				btnDown.Enabled = false;
				return;
			}

			btnUp.Enabled = (m_SelectedNode.PrevNode != null);
			btnDown.Enabled = (m_SelectedNode.NextNode != null);
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The expanded state is captured first so that it can be restored on the clone,
				// which takes the original's place.
				bool expanded = m_SelectedNode.IsExpanded;

				if ( m_SelectedNode.Parent == null )
				{
					int nIndex = Tree.Nodes.IndexOf ( m_SelectedNode );
					TreeNode cloned = (TreeNode) m_SelectedNode.Clone();
					// Inserting the clone in front of the previous sibling shifts the original up
					// by one. For a node at index 2, the clone goes in at 1, the original moves to
					// 3, and RemoveAt(3) removes it.
					Tree.Nodes.Insert ( nIndex-1, cloned );
					Tree.Nodes.RemoveAt ( nIndex+1 );
					
					Tree.SelectedNode = cloned;
					m_SelectedNode = cloned;
					Tree.Focus();
				}
				else
				{
					int nIndex = m_SelectedNode.Parent.Nodes.IndexOf ( m_SelectedNode );
					TreeNode cloned = (TreeNode) m_SelectedNode.Clone();
					m_SelectedNode.Parent.Nodes.Insert ( nIndex-1, cloned );
					m_SelectedNode.Parent.Nodes.RemoveAt ( nIndex+1 );
				
					Tree.SelectedNode = cloned;
					m_SelectedNode = cloned;
					Tree.Focus();
				}
				
				if ( expanded )
					m_SelectedNode.Expand();

				this.m_bChanged = true;
			}
			catch
			{
			}
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool expanded = m_SelectedNode.IsExpanded;
				if ( m_SelectedNode.Parent == null )
				{
					int nIndex = Tree.Nodes.IndexOf ( m_SelectedNode );
					TreeNode cloned = (TreeNode) m_SelectedNode.Clone();
					// The clone is inserted after the next sibling before the original is removed.
					// For a node at index 2, the clone goes in at 4, RemoveAt(2) removes the
					// original, and the clone ends up at 3.
					Tree.Nodes.Insert ( nIndex+2, cloned );
					Tree.Nodes.RemoveAt ( nIndex );

					Tree.SelectedNode = cloned;
					m_SelectedNode = cloned;
					Tree.Focus();
				}
				else
				{
					int nIndex = m_SelectedNode.Parent.Nodes.IndexOf ( m_SelectedNode );
					TreeNode cloned = (TreeNode) m_SelectedNode.Clone();
					m_SelectedNode.Parent.Nodes.Insert ( nIndex+2, cloned );
					m_SelectedNode.Parent.Nodes.RemoveAt ( nIndex );
				
					Tree.SelectedNode = cloned;
					m_SelectedNode = cloned;
					Tree.Focus();
				}

				if ( expanded )
					m_SelectedNode.Expand();
			
				this.m_bChanged = true;
			}
			catch
			{
			}
		}

		private void btnClearSecurity_Click(object sender, System.EventArgs e)
		{
			DialogResult drc = MessageBox.Show ( this, "Clear security groups from all tree items?", "Clear Security", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question );

			if ( drc == DialogResult.OK )
			{
				ClearSecurityNodes();
				this.m_bChanged = true;
			}
		}

		/// <summary>
		/// Walks every root node, and each call recurses through that root's subtree.
		/// </summary>
		void ClearSecurityNodes()
		{
			try
			{
				foreach ( TreeNode node in Tree.Nodes )
				{
					ClearSecurityNode ( node );
				}
			}
			catch
			{
			}
		}

		void ClearSecurityNode ( TreeNode node )
		{
			try
			{
				// Blanks the groups and the marker image on this node and on each direct child,
				// then descends into any child that has children of its own.
				node.Tag                = "";
				node.ImageIndex         = -1;
				node.SelectedImageIndex = -1;
				
				foreach ( TreeNode child in node.Nodes )
				{
					child.Tag                = "";
					child.ImageIndex         = -1;
					child.SelectedImageIndex = -1;
					if ( child.Nodes.Count > 0 )
					{
						ClearSecurityNode ( child );
					}
				}
			}
			catch
			{
			}
		}
		#endregion

		#region Close
		private void MainForm_FormClosing ( object sender, FormClosingEventArgs e )
		{
			if ( m_bChanged )
			{
				DialogResult drc = MessageBox.Show ( this, "Save changes?", "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
				if ( drc == DialogResult.Cancel )
				{
					e.Cancel = true;
				}
				else if ( drc == DialogResult.Yes )
				{
					// The save dialog runs here. If it is cancelled or fails, m_bChanged stays
					// true and closing is cancelled.
					btnSave_Click ( sender, null );
					if ( m_bChanged == true )
					{
						e.Cancel = true;
					}
				}
			}
		}
		#endregion

		private void btnLoadDatabase_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The wait cursor is set before the dialog opens. The finally block resets it even
				// when the dialog is cancelled and the method returns early.
				Cursor = Cursors.WaitCursor;
				Application.DoEvents();

				using ( AlchemyDatabaseForm cfrm = new AlchemyDatabaseForm() )
				{
					// The current settings are copied into the dialog and copied back only when it
					// returns OK.
					cfrm.m_sDatabase               = m_sDatabase;
					cfrm.m_sDatabasePassword       = m_sDatabasePassword;
					cfrm.m_bUseIntegratedSecurity  = m_bUseIntegratedSecurity;

					if ( Client == null )
						Client = new AlchemyClient ( auLicense.Search );
					cfrm.Client = Client;

					if ( cfrm.ShowDialog ( this ) != DialogResult.OK )
						return;

					Cursor = Cursors.WaitCursor;
					m_sDatabase               = cfrm.m_sDatabase;
					m_sDatabasePassword       = cfrm.m_sDatabasePassword;
					m_bUseIntegratedSecurity  = cfrm.m_bUseIntegratedSecurity;
				}

				// The group list is refreshed for the new database before the label is updated.
				UpdateDatabaseGroups();
		
				lblDatabaseFile.Text = m_sDatabase;
				tip.SetToolTip ( lblDatabaseFile, m_sDatabase );

			}
			catch ( Exception myException )
			{
				MessageBox.Show ( this, "Error: " + myException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		#region Update database group array
		private bool UpdateDatabaseGroups ()
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				if ( Client == null )
					Client = new AlchemyClient ( auLicense.Search );

				// Alchemy is loaded with the Search license only if it is not already loaded, and
				// any failure is reported with the client's error text.
				if ( !Client.IsAlchemyLoaded () &&
					!Client.LoadAlchemy ( auLicense.Search ) )
				{
					MessageBox.Show ( this, "Error: " + Client.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}

				// get alchemy security groups
				string user     = "Administrator";
				string password = m_sDatabasePassword;
				if ( m_bUseIntegratedSecurity )
				{
					user     = "";
					password = "";
				}

				if ( !Client.GetDatabaseSecurityGroups ( m_sDatabase, user, password, ref m_aDatabaseGroups ) )
				{
					MessageBox.Show ( this, "Error: " + Client.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}

				// An empty group list is still treated as success, but the user is warned.
				if ( m_aDatabaseGroups.Length == 0 )
				{
					MessageBox.Show ( this, "Database does not have any Security groups!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				}

				return true;
			}
			catch ( Exception myException )
			{
				MessageBox.Show ( this, "Error: " + myException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
		#endregion

		private void Tree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Keyboard and mouse selection both route through here, so the move buttons follow the
			// node about to be selected.
			m_SelectedNode = e.Node;
			UpdateMoveButtons();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

	}
}
