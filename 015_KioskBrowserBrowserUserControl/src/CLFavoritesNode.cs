/*
 * Represents one favorites entry, either a bookmark with a URL or a folder. It links into the tree
 * through a parent name and a ChildList of nodes keyed by their upper-cased names. Both
 * constructors create the ChildList, so it is never null on a constructed node, and the strings
 * default to empty. The query methods only read ChildList: two split the children into folders and
 * non-folders, and one searches the whole subtree by reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace KioskBrowser.BrowserUserControl
{
    public class CLFavoritesNode
    {
        #region Member

        private bool m_IsDirectoryNode = false;
        private string m_Name = "";
        private string m_URL = "";

        /// <summary>
        /// Empty means no parent; CLFavorites.GetLevel stops climbing there.
        /// </summary>
        private string m_ParentFavNodeName = "";
        private SortedList<string, CLFavoritesNode> m_ChildList;

        Image m_FavIcon = null;

        #endregion

        #region Properties

        public Image FavIcon
        {
            get
            {
                return m_FavIcon;
            }
            set
            {
                m_FavIcon = value;
            }
        }

        /// <summary>
        /// The reference is read-only, but callers add and remove entries directly; CLFavorites
        /// keeps it in step with its flat list.
        /// </summary>
        public SortedList<string, CLFavoritesNode> ChildList
        {
            get
            {
                return m_ChildList;
            }
        }

        public bool IsDirectoryNode
        {
            get
            {
                return m_IsDirectoryNode;
            }
            set
            {
                m_IsDirectoryNode = value;
            }
        }

        public string ParentFavNodeName
        {
            get
            {
                return m_ParentFavNodeName;
            }
            set
            {
                m_ParentFavNodeName = value;
            }
        }

        public string URL
        {
            get
            {
                return m_URL;
            }
            set
            {
                m_URL = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        #endregion

        #region CTor

        public CLFavoritesNode()
        {
            m_ChildList = new SortedList<string, CLFavoritesNode>();
        }

        /// <summary>
        /// Chaining to this() creates ChildList before the properties are set.
        /// </summary>
        public CLFavoritesNode(string URL, string Name, string parentName, bool isDirectoryNode)
            :
            this()
        {
            this.URL = URL;
            this.Name = Name;
            this.ParentFavNodeName = parentName;
            this.IsDirectoryNode = isDirectoryNode;
        }

        #endregion

        #region Public Methods

        public SortedList<string, CLFavoritesNode> GetDirectoryChilds()
        {
            // Returns a new list holding the same node objects: changes to those nodes show in the
            // tree, but adding to or removing from this list does not.
            SortedList<string, CLFavoritesNode> retVal = new SortedList<string, CLFavoritesNode>();
            foreach(KeyValuePair<string, CLFavoritesNode> node in ChildList)
            {
                if(node.Value != null && node.Value.IsDirectoryNode == true)
                {
                    retVal.Add(node.Value.GetKey(), node.Value);
                }
            }
            return retVal;
        }

        public SortedList<string, CLFavoritesNode> GetNonDirectoryChilds()
        {
            SortedList<string, CLFavoritesNode> retVal = new SortedList<string, CLFavoritesNode>();
            foreach (KeyValuePair<string, CLFavoritesNode> node in ChildList)
            {
                if (node.Value != null && node.Value.IsDirectoryNode != true)
                {
                    retVal.Add(node.Value.GetKey(), node.Value);
                }
            }
            return retVal;
        }

        public bool HasAsChild(CLFavoritesNode node)
        {
            // Searches depth-first through all descendants, not just direct children, and compares
            // by reference. With A > B > C, A.HasAsChild(C) is true and A.HasAsChild(A) is false.
            if(node == null) return false;

            foreach(KeyValuePair<string, CLFavoritesNode> pair in ChildList)
            {
                if(pair.Value != null)
                {
                    if(pair.Value == node)
                    {
                        return true;
                    }
                    else
                    {
                        if(pair.Value.HasAsChild(node) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public string GetKey()
        {
            // ToUpper uses the current culture. Every key in the flat list and in ChildList comes
            // from here, so "News" and "NEWS" collide.
            return this.Name.ToUpper();
        }

        #endregion
    }
}
