/*
 * Lets the user name a new favorites folder and pick the folder it goes into. On construction it
 * fills the combo box by walking the shared favorites tree from its root, indenting each folder by
 * its depth. The Create button stays disabled until the name has non-blank text. After the dialog
 * closes, the caller reads NewFolder, which builds a fresh directory node from the current text
 * and selection; adding that node to the favorites happens outside this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace KioskBrowser.BrowserUserControl
{
    public partial class CLCreateFavoriteFolderDialog : Form
    {
        public CLCreateFavoriteFolderDialog()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it needs cboFolders to exist.
            SetFoldersCBO();
        }

        public CLFavoritesNode NewFolder
        {
            get
            {
                // Each read builds a new node from the controls as they are at that moment; the
                // name is taken as typed, without trimming.
                CLFavoritesNode node = new CLFavoritesNode();
                node.IsDirectoryNode = true;

                // Name
                node.Name = txtFolderName.Text;

                // parent
                FolderCBOEntry entry = cboFolders.SelectedItem as FolderCBOEntry;
                // With no selection the parent name stays empty, which CLFavorites.AddFavorite
                // later maps to the root folder.
                if(entry != null)
                {
                    node.ParentFavNodeName = entry.Name;
                }
                else
                {
                    node.ParentFavNodeName = "";
                }

                return node;
            }
        }

        private void SetFoldersCBO()
        {
            // Initial clear
            cboFolders.Items.Clear();

            // Go recursive and insert each folder into the cbo
            AddFavoritesFolderNodeRecursive(CLFavorites.Instance.RootNode);

            // set the index
            if(cboFolders.Items.Count > 0)
            {
                // Selects the first entry, which is the root because the walk adds it before
                // anything else.
                cboFolders.SelectedIndex = 0;
            }
        }

        private void AddFavoritesFolderNodeRecursive(CLFavoritesNode node)
        {
            // Early break out 
            if (node == null) return;

            // Get the indentation
            int level = CLFavorites.Instance.GetLevel(node);

            // Four spaces per level: a folder two levels below the root shows as eight spaces
            // followed by its name, while the root has level 0 and no indent.
            string indentation = "";
            for(int i=0; i<level; i++)
            {
                indentation += "    ";
            }

            // add the current name
            indentation += node.Name;

            // construct the entry
            FolderCBOEntry entry = new FolderCBOEntry(node.Name, indentation);

            // add to cbo list.
            if (cboFolders.Items.Contains(entry) == false)
            {
                // Only directory children are descended into, so bookmarks never appear, and a
                // folder's subtree is walked only when its own entry was newly added.
                cboFolders.Items.Add(entry);

                // go recursive
                foreach (KeyValuePair<string, CLFavoritesNode> pair in node.GetDirectoryChilds())
                {
                    AddFavoritesFolderNodeRecursive(pair.Value);
                }
            }
        }

        private void txtFolderName_TextChanged(object sender, EventArgs e)
        {
            if (txtFolderName.Text.Trim() != "")
            {
                btnCreate.Enabled = true;
            }
            else
            {
                btnCreate.Enabled = false;
            }
        }
    }
}
