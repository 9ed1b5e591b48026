/*
 * Saves a TreeView and database settings to an XML file, reads them back, and flattens trees into
 * lists of folder paths with their security groups. SerializeTreeView writes an XML root holding a
 * TreeView element of nested node elements, built by SaveNodes, followed by a Database element.
 * DeserializeTreeView streams the file, keeps a single current-parent variable that moves down and
 * up with node elements, and returns the settings through ref parameters. GetTreePathsFromXML and
 * CheckFile load into a throwaway TreeView. GetTreePathsFromTree then walks it depth-first into
 * Folder values. LoadXmlFileInTreeView is separate: it shows any XML file as a tree of element
 * names and attributes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Xml;

namespace TreeViewSerialization
{
	public class TreeViewSerializer
	{
        private const string XmlNodeTag = "node";
        private const string XmlNodeTextAtt = "text";
        /// <summary>
        /// A node's Tag, which holds its security groups text, is stored under the attribute named
        /// "security".
        /// </summary>
        private const string XmlNodeTagAtt = "security";

        public TreeViewSerializer()
		{
		}

		public static void SerializeTreeView(TreeView treeView, 
			string fileName, string sDatabase, bool bUseIntegratedSecurity,
			string sDatabasePassword)
		{
			// Any existing file is overwritten. The finally block closes the writer even if
			// writing throws partway.
			XmlTextWriter textWriter = new XmlTextWriter(fileName , Encoding.UTF8);
			try
			{
				// writing the xml declaration tag
				textWriter.WriteStartDocument();
				//writing the main tag that encloses all node tags          
				textWriter.WriteStartElement("XML");

				//writing text by calling the WriteRaw() method - for better looking       
				textWriter.WriteRaw("\r\n");
				textWriter.WriteStartElement("TreeView");
				// Nodes are written recursively, so the element nesting mirrors the tree.
				SaveNodes(treeView.Nodes, textWriter);
				textWriter.WriteRaw("\r\n");
				textWriter.WriteEndElement();

				textWriter.WriteRaw("\r\n");
				textWriter.WriteStartElement("Database");
				textWriter.WriteAttributeString("AlchemyDatabase", sDatabase);
				// bool.ToString gives "True" or "False", which Boolean.Parse in
				// DeserializeTreeView reads back.
				textWriter.WriteAttributeString("UseIntegratedSecurity", bUseIntegratedSecurity.ToString());
				textWriter.WriteAttributeString("AlchemyDatabaseAdminPassword", sDatabasePassword);
				textWriter.WriteEndElement();
 

				textWriter.WriteRaw("\r\n");

				//ending the main tag
				textWriter.WriteEndElement();
			}
			finally
			{
				//close will automatically take care of closing all the currently open tags 
				//and the document
				textWriter.Close();
			}
		}

		/// <summary>
		/// Each node becomes a node element with a text attribute, plus a security attribute only
		/// when Tag is not null. Children are written before the end element so that they nest
		/// inside it.
		/// </summary>
		private static void SaveNodes(TreeNodeCollection nodesCollection,XmlTextWriter textWriter)
		{
			for(int i=0 ; i < nodesCollection.Count ; i++)
			{
				TreeNode currNode = nodesCollection[i];

				// The newline and tab are only for readability; the indentation does not grow with
				// depth.
				textWriter.WriteRaw("\r\n\t");
				textWriter.WriteStartElement(XmlNodeTag);
                
				//writing the properties of the TreeNode object as attributes of the node tag
				textWriter.WriteAttributeString(XmlNodeTextAtt , currNode.Text);
				if (currNode.Tag != null)
				{
					textWriter.WriteAttributeString(XmlNodeTagAtt , currNode.Tag.ToString());
				}

				if(currNode.Nodes.Count > 0) 
					SaveNodes(currNode.Nodes, textWriter);

				textWriter.WriteEndElement();                                                                 
			}              
        }	

        /// <summary>
        /// Nodes are appended to whatever the TreeView already holds. A Database element resets
        /// sDatabase to "", while the integrated flag and the password keep the caller's values
        /// unless their attributes are present.
        /// </summary>
        public static void DeserializeTreeView(TreeView treeView, string fileName,
			ref string sDatabase, ref bool bUseIntegratedSecurity, ref string sDatabasePassword)
		{
			XmlTextReader textReader = null;
			try 
			{
				//beginning the update - to avoid events to occur
				treeView.BeginUpdate();
				textReader = new XmlTextReader(fileName);
				// Stops the reader from resolving external references such as a DTD.
				textReader.XmlResolver = null;
				// Null means the next node goes at the root. For example, with <node
				// text="A"><node text="B"/></node>, A is added at the root and becomes the parent
				// because it is not empty. B is added under A, and because it is empty the parent
				// stays A. The closing tag then moves the parent to A.Parent, which is null.
				TreeNode parentNode = null;
				while (textReader.Read()) 
				{
					// if we get an element tag
					if (textReader.NodeType == XmlNodeType.Element)
					{                  
						// if the element tag is titled node then we most 
						// likely have a node
						if (textReader.Name == XmlNodeTag) 
						{						
							// creating a new treenode
							TreeNode newNode = new TreeNode();
							// getting state of empty - empty defines
							// either </tag> or <tag />
							bool isEmptyElement = textReader.IsEmptyElement;
							// check to make sure that we don't have
							// a root node
							// if so then handle appropriately
							if (parentNode != null)
								parentNode.Nodes.Add(newNode);
							else
								treeView.Nodes.Add(newNode);
							
							// check to see if we have any attributes
							// if we do then handle each attribute
							// as it applies to the newNode
							int attributeCount = textReader.AttributeCount;
							if (attributeCount > 0) 
							{
								for (int i = 0; i < attributeCount; i++) 
								{
									// Each attribute is handed to SetAttributeValue; names it does
									// not know are ignored.
									textReader.MoveToAttribute(i);
									SetAttributeValue(newNode, 
										textReader.Name, textReader.Value);
								}
							}

							// check to see if we have an emptyelement
							// if it is not empty then we must have
							// a parent
							if (!isEmptyElement) 
							{
								parentNode = newNode;
							}                   
						}
						else if (textReader.Name == "Database")
						{
							// check to see if we have any attributes and handle
							int attributeCount = textReader.AttributeCount;
							if (attributeCount > 0) 
							{
								// Cleared so that a Database element without an AlchemyDatabase
								// attribute yields "", which CheckFile reports as no database.
								sDatabase = "";
								for (int i = 0; i < attributeCount; i++) 
								{
									textReader.MoveToAttribute(i);
									if (textReader.Name == "AlchemyDatabase")
										sDatabase = textReader.Value;
									// Boolean.Parse throws FormatException on any text other than
									// true or false (in any case). The exception leaves this
									// method, and CheckFile catches it.
									if (textReader.Name == "UseIntegratedSecurity")
										bUseIntegratedSecurity = Boolean.Parse(textReader.Value);
									if (textReader.Name == "AlchemyDatabaseAdminPassword")
										sDatabasePassword = textReader.Value;
								}
							}
							else
								sDatabase = "";
						}
					}              
					// if we have an end element
					else if (textReader.NodeType == XmlNodeType.EndElement) 
					{
						// check to make sure we have a valid endelement
						// and update the parentNode to parentNode.Parent
						if (textReader.Name == XmlNodeTag) 
						{
							parentNode = parentNode.Parent;
						}
					}
					// disregard the other tags
					else if (textReader.NodeType == XmlNodeType.XmlDeclaration) 
					{//Ignore
					}
					else if (textReader.NodeType == XmlNodeType.None) 
					{
						// The finally block still runs EndUpdate and closes the reader on this
						// early return.
						return;
					}
					else if (textReader.NodeType == XmlNodeType.Text) 
					{
						// if a node is a type of Text node then we need to
						// add it to the parentNode
						if (parentNode != null)
						{
							// Element text content becomes a child node of the current node
							// element, labelled with that text.
							parentNode.Nodes.Add(textReader.Value);
						}
					}
				}
			}
			finally 
			{
				// finish update regardless of how we reach the
				// finally block
				treeView.EndUpdate();
				// closing the textReader if it was created
				if (textReader != null)
					textReader.Close();
			}
		}

		/// <summary>
		/// A non-empty security value switches the node to image indices 2 and 3 of the TreeView's
		/// image list, so folders with security look different from the rest.
		/// </summary>
		private static void SetAttributeValue(TreeNode node, string propertyName, string value) 
		{
			if(propertyName == XmlNodeTextAtt)
			{
				node.Text = value;
			}
            else if(propertyName == XmlNodeTagAtt) 
			{
				//Tag contains Alchemy security groups for folder
				node.Tag = value;
				if (value != "")
				{
					// check folder has security - need to change color of folder within tree view
					node.ImageIndex = 2;
					node.SelectedImageIndex = 3;
				}
			}
		}

		public static void LoadXmlFileInTreeView(TreeView treeView, 
			string fileName) 
		{    
			XmlTextReader textReader = null;
			try 
			{
				//beginning the update - to avoid events to occur
				treeView.BeginUpdate();
				textReader = new XmlTextReader(fileName);
				textReader.XmlResolver = null;
				// The file name becomes the single root node, and every top-level element is
				// placed under it.
				TreeNode parentNode = new TreeNode(fileName);
				treeView.Nodes.Add(parentNode); 

				while (textReader.Read()) 
				{
					// if we get an element tag
					if (textReader.NodeType == XmlNodeType.Element) 
					{                  
						// getting state of empty - empty defines
						// either </tag> or <tag />
						bool isEmptyElement = textReader.IsEmptyElement;
						// displaying all the properties of the node 
						// that is, the element name and all its attribute
						// name and value pairs
						StringBuilder stringToDisplay = new StringBuilder();
						// Builds a label such as "Database ( AlchemyDatabase = x,
						// UseIntegratedSecurity = True ) " from the element name and all its
						// attributes.
						stringToDisplay.Append(textReader.Name);
						int attributeCount = textReader.AttributeCount;
						if (attributeCount > 0) 
						{
							stringToDisplay.Append(" ( ");
							for (int i = 0; i < attributeCount; i++) 
							{
								if(i != 0)
									stringToDisplay.Append(", ");
								textReader.MoveToAttribute(i);
								stringToDisplay.Append(textReader.Name);
								stringToDisplay.Append(" = ");
								stringToDisplay.Append(textReader.Value);
							}
							stringToDisplay.Append(" ) ");
						}                 
						// adding the node to the parentNode
						if (isEmptyElement) 
						{
							// An empty element has no end tag, so it is added as a leaf. Non-empty
							// elements become the new parent until their EndElement steps back.
							parentNode.Nodes.Add(stringToDisplay.ToString());
						}
						else 
						{
							parentNode = parentNode.Nodes.Add(stringToDisplay.ToString());
						}                    
					}              
					// if we have an end element
					else if (textReader.NodeType == XmlNodeType.EndElement) 
					{
						// step back to the parent node
						parentNode = parentNode.Parent;
					}
					// disregard the other tags
					else if (textReader.NodeType == XmlNodeType.XmlDeclaration) 
					{//Ignore
					}
					else if (textReader.NodeType == XmlNodeType.None) 
					{
						return;
					}
					else if (textReader.NodeType == XmlNodeType.Text)
					{
						parentNode.Nodes.Add(textReader.Value);
					}                          

				}
			}
			finally 
			{
				// finish update regardless of how we reach the
				// finally block
				treeView.EndUpdate();
				// closing the textReader if it was created
				if (textReader != null)
					textReader.Close();
			}
		}

		/// <summary>
		/// PathSeparator is set on the caller's tree so that FullPath gives paths like "Root\Sub".
		/// It always returns true.
		/// </summary>
		public static bool GetTreePathsFromTree(TreeView tree, 
			ref ArrayList aPaths)
		{		
			aPaths = new ArrayList();
			tree.PathSeparator = @"\";

			GetTreeNodePaths(tree.Nodes, ref aPaths);			
			return true;
		}

		/// <summary>
		/// Preorder walk: each node is added before its children, so a parent's path always comes
		/// earlier in the list.
		/// </summary>
		private static void GetTreeNodePaths(TreeNodeCollection nodesCollection, 
			ref ArrayList aPaths)
		{
			for(int i=0 ; i < nodesCollection.Count ; i++)
			{
				TreeNode currNode = nodesCollection[i];
				TreeViewSerializer.Folder folderNode = new TreeViewSerializer.Folder(currNode.FullPath, "");
				// get tag which contains Alchemy folder security file (Alchemy security groups)
				if (currNode.Tag != null) 
				{
					folderNode.sSecurityGroups = currNode.Tag.ToString();
				}
				aPaths.Add(folderNode);            

				if(currNode.Nodes.Count > 0) 
					GetTreeNodePaths(currNode.Nodes, ref aPaths);
			}              
		}

		/// <summary>
		/// One folder's full tree path and its security groups text. The text is "" when the node
		/// had no Tag.
		/// </summary>
		public struct Folder
		{
			internal string sPath;
			internal string sSecurityGroups;

			public Folder(string sNewPath, string sNewSecurityGroups)
			{
				sPath = sNewPath;
				sSecurityGroups = sNewSecurityGroups; 
			}
		}

		/// <summary>
		/// Loads the file into a hidden TreeView so that the path walk can reuse
		/// GetTreePathsFromTree. The database settings come back through the ref parameters.
		/// </summary>
		public static bool GetTreePathsFromXML(string fileName, ref ArrayList aPaths, 
			ref string sDatabase, ref bool bUseIntegratedSecurity, ref string sDatabasePassword)
		{
			TreeView treeView = new TreeView();
			TreeViewSerializer.DeserializeTreeView(treeView, fileName, 
				ref sDatabase, ref bUseIntegratedSecurity, ref sDatabasePassword);
			aPaths = new ArrayList();
			return GetTreePathsFromTree(treeView, ref aPaths);
		}

		public static bool GetTreePathsFromXML(string fileName, ref ArrayList aPaths)
		{
			string sDatabase = "";
			string sDatabasePassword = "";
			// These defaults only receive the settings, which are then discarded.
			bool bUseIntegratedSecurity = true;
			return GetTreePathsFromXML(fileName, ref aPaths, ref sDatabase, 
				ref bUseIntegratedSecurity, ref sDatabasePassword);
		}

		/// <summary>
		/// Returns false with sError set when the file cannot be read or parsed, or when it names
		/// no database. The tree content itself is not checked.
		/// </summary>
		public static bool CheckFile(string sFilename, ref string sError)
		{
			try 
			{
				TreeView treeView = new TreeView();
				string sDatabase = "";
				string sDatabasePassword = "";
				bool bUseIntegratedSecurity = true;
				TreeViewSerializer.DeserializeTreeView(treeView, sFilename, 
					ref sDatabase, ref bUseIntegratedSecurity, ref sDatabasePassword);
				if (sDatabase == "") 
				{
					sError = "No database defined in Tree file";
 					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				sError = "Error in Tree file: " + ex.Message;
				return false;
			}
		}
	}
}
