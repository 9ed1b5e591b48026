/*
 * Writes a folder TreeView to an XML file and rebuilds it from one. The file also holds a Database
 * element with a database name, an integrated-security flag and a password. SerializeTreeView
 * walks the tree recursively through SaveNodes, writing one nested node element per TreeNode with
 * its text and, when the node has a Tag, a security attribute. DeserializeTreeView reads the file
 * forward and tracks the current parent, so nested node elements become child TreeNodes; it copies
 * the Database attributes into the caller's ref arguments. GetTreePathsFromXML and CheckFile first
 * load the file into a throwaway TreeView, then either flatten it into Folder entries or check
 * that a database name was found.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

#endregion


namespace TreeViewSerialization
{
	/// <summary>
	/// Saves and loads a folder TreeView and its database settings as XML.
	/// </summary>
	public class TreeViewSerializer
	{
		#region --- Constants -----------------------------------------

		/// <summary>
		/// Element and attribute names shared by the writer and the reader; each TreeNode's Tag is
		/// stored under the security attribute, so changing any value stops files written with the
		/// old names from loading their text or security.
		/// </summary>
		private const string XmlNodeTag     = "node";
		private const string XmlNodeTextAtt = "text";
		private const string XmlNodeTagAtt  = "security";

		#endregion

		#region --- Constructor ---------------------------------------

        /// <summary>
        /// Every member is static, so an instance carries no state.
        /// </summary>
        public TreeViewSerializer()
		{
		}

		#endregion

		#region --- Save Tree -----------------------------------------
        /// <summary>
        /// Save the TreeView in a xml file.
        /// </summary>
        /// <param name="treeView"> The treeview control to be saved.</param>
        /// <param name="fileName"> The file name where to store the contets.</param>
        public static void SerializeTreeView(TreeView treeView, string fileName, string sDatabase, bool bUseIntegratedSecurity, string sDatabasePassword)
        {
			// The file at fileName is created or overwritten; the raw line breaks written below
			// only lay out the output and come back from the reader as whitespace, not text, so
			// they never become nodes.
			XmlTextWriter textWriter = new XmlTextWriter(fileName, Encoding.ASCII);
			textWriter.WriteStartDocument ();
			textWriter.WriteStartElement("XML");
			textWriter.WriteRaw("\r\n");

			// write tree information
			textWriter.WriteStartElement("TreeView");

			// and loop through each node
			SaveNodes(treeView.Nodes, textWriter); 
			textWriter.WriteRaw("\r\n");
			// Closes TreeView after all top-level nodes and their descendants are written, so
			// Database becomes its sibling inside the XML root.
			textWriter.WriteEndElement();
			textWriter.WriteRaw("\r\n");
			
			// write database information
			textWriter.WriteStartElement("Database");
			// DeserializeTreeView matches these exact attribute names, and the bool is written
			// through ToString as True or False so bool.Parse can read it back.
			textWriter.WriteAttributeString("AlchemyDatabase", sDatabase); 
			textWriter.WriteAttributeString("UseIntegratedSecurity", bUseIntegratedSecurity.ToString()); 
			textWriter.WriteAttributeString("AlchemyDatabaseAdminPassword", sDatabasePassword); 
			textWriter.WriteEndElement();
			textWriter.WriteRaw("\r\n");
			
			// end root node
			textWriter.WriteEndElement();
			// The root XML element was closed just above, so the finished document is XML
			// containing TreeView followed by Database.
			textWriter.Close();
        }

        // recusive 
		private static void SaveNodes(TreeNodeCollection nodesCollection, XmlTextWriter textWriter)
		{
			// Depth-first walk: each node's start element, then its children, then its end
			// element, so XML nesting mirrors the tree; a root A with child B gives a node A
			// element containing an empty node B element.
			for (int i=0; i<nodesCollection.Count;++i)
			{
				// get the current node
				TreeNode currentNode = nodesCollection[i];
				textWriter.WriteRaw("\r\n\t"); //just for pretty printing
				textWriter.WriteStartElement(XmlNodeTag);

				// write node text
				textWriter.WriteAttributeString(XmlNodeTextAtt, currentNode.Text); 
				
				// write the node security information
				if(currentNode.Tag != null)
					textWriter.WriteAttributeString(XmlNodeTagAtt, currentNode.Tag.ToString()); 

				if(currentNode.Nodes.Count > 0)
					SaveNodes(currentNode.Nodes, textWriter);
				
				// The end tag comes after the recursive call so children stay inside this element;
				// a childless node becomes an empty element.
				textWriter.WriteEndElement();
			}
		}

		#endregion

		#region --- Loading Tree --------------------------------------

		/// <summary>
		/// Deserialize the saved XML file and create TreeNodes.
		/// </summary>
		/// <param name="tree"> The treeview to loaded.</param>
		/// <param name="fileName"> The file name that contains the TreeView data.</param>
        public static void DeserializeTreeView(TreeView treeView, string fileName, ref string sDatabase, ref bool bUseIntegratedSecurity, ref string sDatabasePassword)
		{
			XmlTextReader textReader = null;
			try
			{
				// Redrawing is suspended while nodes are added; loaded nodes are appended to
				// whatever the TreeView already holds.
				treeView.BeginUpdate();

				// open a file to read from
				textReader = new XmlTextReader(fileName);
				textReader.XmlResolver = null;

				// currNode is the parent for the next node element; null means the next one goes
				// at the root level.
				TreeNode currNode = null;
				while(textReader.Read()) 
				{
					if(textReader.NodeType == XmlNodeType.Element)
					{
						// if it is a node then create a new treenode
						if(textReader.Name == XmlNodeTag)
						{
							// IsEmptyElement is taken below while the reader is still on the
							// element itself; an empty node has no EndElement, so it must not
							// become currNode or every later node would attach one level too deep.
							TreeNode newNode = new TreeNode();
							// scan if node is empty
							bool bEmptyNode = textReader.IsEmptyElement;

							// put it in the tree. If the currNode is not null, then
							// we are scanning some child nodes. so add the new node to the 
							// child node collection of the current node else add the node to the 
							// root.
							if(currNode != null) currNode.Nodes.Add(newNode);
							else treeView.Nodes.Add(newNode);
				
							// Scan for more attributes...
							int attCount = textReader.AttributeCount;
							// Each attribute goes to SetAttributeValue by name, which ignores any
							// name other than text and security.
							if(attCount > 0)
							{
								for(int i=0; i<attCount;++i)
								{
									textReader.MoveToAttribute(i);
									SetAttributeValue(newNode, textReader.Name, textReader.Value);
								}
							}

							// should we process the child nodes?
							if(!bEmptyNode) 
								currNode = newNode;
						}

                        // - Get Database name, Use Integrated Security and Database password -
                        else if (textReader.Name == "Database")
                        {
                            // When attributes exist, sDatabase is reset to empty and set only by
                            // AlchemyDatabase; the flag and password keep the caller's values
                            // unless present, and bool.Parse throws FormatException for anything
                            // but True or False in any case.
                            int attCount = textReader.AttributeCount;
                            if(attCount > 0)
                            {
                                sDatabase = "";
                                for(int i=0; i<attCount;++i)
                                {
                                    textReader.MoveToAttribute(i);
                                    if (textReader.Name == "AlchemyDatabase")
                                        sDatabase = textReader.Value;
                                    if (textReader.Name == "UseIntegratedSecurity")
                                        bUseIntegratedSecurity = bool.Parse(textReader.Value);
                                    if (textReader.Name == "AlchemyDatabaseAdminPassword")
                                        sDatabasePassword = textReader.Value;
                                }
                            }
                            else
                            {
                                // A Database element with no attributes leaves the name empty,
                                // which CheckFile reports as an error.
                                sDatabase = "";
                            }
                        }
					}
					else if(textReader.NodeType ==  XmlNodeType.EndElement)
					{
						// if we are done with processing a node then 
						// lets grab the parent node and continue processing
						// other nodes at that level...
						if(textReader.Name == XmlNodeTag) 
							currNode = currNode.Parent;
					}
					else if(textReader.NodeType ==  XmlNodeType.None)
					{
						// None means the reader has no current node; returning here still runs the
						// finally block.
						return;
					}
					else if(textReader.NodeType ==  XmlNodeType.Text)
					{
						// text outside of a node is ignored
						if(currNode != null) currNode.Nodes.Add(textReader.Value);
					}
				}
			}
			finally
			{
				// Runs on success, early return or exception, ending the BeginUpdate started
				// above.
				treeView.EndUpdate();
				textReader.Close();
			}
		}

		/// <summary>
		/// Set the attribute value of the node.
		/// </summary>
		/// <param name="node">The node to set the value.</param>
		/// <param name="attributeName">The property/attribute name.</param>
		/// <param name="value">The value to be set.</param>
		private static void SetAttributeValue(TreeNode node, string propertyName, string value)
		{
			// Example: security="Admins" stores Admins in Tag and switches the node to image
			// indexes 2 and 3, while security="" stores an empty Tag and keeps the default images.
			switch (propertyName)
			{
				case XmlNodeTextAtt:
					node.Text = value;
					break;
                
				case XmlNodeTagAtt:
					node.Tag = value;
                    if (value != "")
                    {
                        node.ImageIndex = 2;
                        node.SelectedImageIndex = 3;
                    }
                    break;
			}
		}
		#endregion

		#region --- Not Used ------------------------------------------

 		/// <summary>
		/// Load the file, scan all the elemnts and display them in a treeview.
		/// </summary>
		/// <param name="tree">The treeview to load the elements.</param>
		/// <param name="fileName">The file that contains the elements.</param>
        public static void LoadXmlFileInTreeView(TreeView treeView, string fileName)
		{
			// Shows the raw structure of any XML file: a root node named after the file, one child
			// per element labeled with its name and attributes, and one leaf per text node.
			XmlTextReader textReader = null;
			try
			{
				// stop the treeview rendering for a while not to waste time/resources
				treeView.BeginUpdate();

				// open a file to read from
				textReader = new XmlTextReader(fileName);
				textReader.XmlResolver = null;

				// create the root node
				TreeNode currNode = new TreeNode(fileName);
				treeView.Nodes.Add(currNode); 

				while(textReader.Read()) 
				{
					// Every non-empty element becomes currNode and every EndElement steps back to
					// its Parent, so the labels nest like the elements; empty elements have no end
					// tag and are added as leaves.
					if(textReader.NodeType == XmlNodeType.Element)
					{
						// if it is a node then create a new treenode
						// scan =
						bool bEmptyNode = textReader.IsEmptyElement;
						// Label example: an element node with text="A" and security="G" becomes
						// "node ( text = A, security = G ) " including the trailing space.
						StringBuilder elementName = new StringBuilder();
						elementName.Append(textReader.Name);
						
						// Scan for more attributes...
						int attcount = textReader.AttributeCount;
						if(attcount > 0)
						{
							elementName.Append(" ( ");
							for(int i=0; i<attcount;++i)
							{
								// separate the attributes with a comma
								if(i != 0) elementName.Append(", ");
								textReader.MoveToAttribute(i);
								elementName.Append(textReader.Name);
								elementName.Append(" = ");
								elementName.Append(textReader.Value);
							}
							elementName.Append(" ) ");
						}

						
						// build the text after complete scanning of the element/node
						if(bEmptyNode)
						{
							// Since the current element is empty, 
							// add it to the current node and 
							// continue processing other elements..
							currNode.Nodes.Add(elementName.ToString());
						}
						else
							// move to the recently added element/node.
							currNode = currNode.Nodes.Add(elementName.ToString());
					}
					else if(textReader.NodeType ==  XmlNodeType.EndElement)
					{
						// if we are done with processing a node then 
						// lets grab the parent node and continue processing
						// other nodes at that level...
						currNode = currNode.Parent;
					}
					else if(textReader.NodeType ==  XmlNodeType.None)
					{
						return;
					}
					else if(textReader.NodeType ==  XmlNodeType.Text)
					{
						// Text content becomes a leaf labeled with the raw text, under the element
						// that contains it.
						currNode.Nodes.Add(textReader.Value);
					}
				}
			}
			finally
			{
				// whatever happens do not forget to end the BeginUpdate and close the file...!
				treeView.EndUpdate();
				textReader.Close();
			}

		}
		#endregion// Not Used

		#region --- Get paths and securities --------------------------
        /// <summary>
        /// One flattened tree entry: the node's full path and the security string from its Tag,
        /// left empty when the node has no Tag.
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
		/// Fill the paths ArrayList with paths for displayed in the TreeView tree.
		/// </summary>
		/// <param name="tree"> The treeview to get the paths from.</param>
        public static bool GetTreePathsFromTree(TreeView tree, ref ArrayList aPaths)
		{
            // Any list passed in is replaced by a new one, and the method always returns true.
            aPaths = new ArrayList();
			// With a backslash separator FullPath joins node texts like a Windows path; nodes
			// Root, Sub, Leaf give Root\Sub\Leaf.
			tree.PathSeparator = "\\";
			GetTreeNodePaths(tree.Nodes, ref aPaths);
            return true;
		}
		
		private static void GetTreeNodePaths(TreeNodeCollection nodesCollection, ref ArrayList aPaths)
		{
			// Pre-order walk: each node is added before its children, so a parent's path always
			// precedes its descendants' paths in the list.
			for (int i=0; i<nodesCollection.Count;++i)
			{
				// get the current node
				TreeNode currentNode = nodesCollection[i];
                Folder oFolder = new Folder(currentNode.FullPath, "");
                if (currentNode.Tag != null)
                    oFolder.sSecurityGroups = currentNode.Tag.ToString();
                aPaths.Add(oFolder);

				if(currentNode.Nodes.Count > 0)
					GetTreeNodePaths(currentNode.Nodes, ref aPaths);
			}
		}

        /// <summary>
		/// Fill the paths ArrayList with paths for specified XML File.
		/// </summary>
		/// <param name="fileName">The file that contains the Tree data.</param>
		public static bool GetTreePathsFromXML(string fileName,  ref ArrayList aPaths, ref string sDatabase, ref bool bUseIntegratedSecurity, ref string sDatabasePassword)
		{
			// Initialise a treeview obj. & deserialize the tree
			TreeView currTree = new TreeView();
            // The TreeView is never shown; it only holds the nodes so FullPath can be computed,
            // while the Database settings pass straight through to the caller.
            DeserializeTreeView(currTree, fileName, ref sDatabase, ref bUseIntegratedSecurity, ref sDatabasePassword);
			
            aPaths = new ArrayList();
            return GetTreePathsFromTree(currTree, ref aPaths);
		}

        /// <summary>
        /// Overload that discards the Database settings; the local defaults only matter as starting
        /// values for the reader.
        /// </summary>
        public static bool GetTreePathsFromXML(string fileName,  ref ArrayList aPaths)
        {
            string sDatabase = "";
            string sDatabasePassword = "";
            bool bUseIntegratedSecurity = true;

            return GetTreePathsFromXML(fileName, ref aPaths, ref sDatabase, ref bUseIntegratedSecurity, ref sDatabasePassword);
        }
        #endregion

        #region --- Check for xml file errors -------------------------
        /// <summary>
        /// Returns false with sError set when loading throws for any reason, including a bad
        /// UseIntegratedSecurity value, or when no database name was read; on success sError is
        /// left unchanged.
        /// </summary>
        public static bool CheckFile(string sFilename, ref string sError)
        {
            try
            {
                // Initialise a treeview obj. & deserialize the tree
                TreeView currTree = new TreeView();
                string sDatabase = "";
                string sDatabasePassword = "";
                bool bUseIntegratedSecurity = true;
                DeserializeTreeView(currTree, sFilename, ref sDatabase, ref bUseIntegratedSecurity, ref sDatabasePassword);
                // sDatabase starts empty, so this catches both a missing Database element and one
                // without an AlchemyDatabase attribute.
                if (sDatabase == "")
                {
                    sError = "No database defined in Tree file";
                    return false;
                }
            }
            catch (Exception e)
            {
                sError = "Error in Tree file: " + e.Message;
                return false;
            }
            return true;
        }
        #endregion
    }
}
