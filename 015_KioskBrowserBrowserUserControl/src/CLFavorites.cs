/*
 * Holds the favorites as one shared tree behind a lazily created singleton. Every node is stored
 * twice: in a flat SortedList keyed by its upper-cased name, seeded with the root folder, and in
 * its parent's ChildList under the same key. The link upward is only the parent's name string.
 * Names therefore act as identities and must be unique, ignoring case, across the whole tree. Add,
 * delete, rename and move each update the flat list, the parent's ChildList and the
 * ParentFavNodeName fields together, so lookups by name keep matching the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KioskBrowser.BrowserUserControl
{
    public class CLFavorites
    {
        #region Member

        static CLFavorites m_Instance;
        /// <summary>
        /// Flat index of all nodes, keyed by GetKey (the upper-cased name); it is created on first
        /// access through Favorites.
        /// </summary>
        SortedList<string, CLFavoritesNode> m_Favorites;
        CLFavoritesNode m_RootNode;

        #endregion

        #region Properties


        public CLFavoritesNode RootNode
        {
            get
            {
                if(m_RootNode == null)
                {
                    // The root has no URL and an empty parent name; that empty parent name is what
                    // ends the upward walk in GetLevel.
                    m_RootNode = new CLFavoritesNode("", "Favoriten", "", true);
                }
                return m_RootNode;
            }
        }

        /* Favorites Data */
        SortedList<string, CLFavoritesNode> Favorites
        {
            get
            {
                if (m_Favorites == null)
                {
                    m_Favorites = new SortedList<string, CLFavoritesNode>();
                    // Seeding the root here lets AddFavorite attach top-level nodes to it by name.
                    m_Favorites.Add(RootNode.GetKey(), RootNode);
                }
                return m_Favorites;
            }
        }

        public SortedList<string, CLFavoritesNode> GetFavorites()
        {
            // Returns the internal list itself, so callers see and can alter the same data the
            // methods below maintain.
            return Favorites;
        }

        #endregion

        #region Singleton

        private CLFavorites() { }
        /// <summary>
        /// Created on first access; every caller shares this one instance and its tree.
        /// </summary>
        public static CLFavorites Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CLFavorites();
                }
                return m_Instance;
            }
        }

        #endregion

        #region Routines

        /// <summary>
        /// Returns whether the node was found in the flat list. With deleteChilds the whole subtree
        /// is dropped; otherwise the node's children are handed to its own parent before it is
        /// removed.
        /// </summary>
        public bool DeleteFavorite(CLFavoritesNode favorite, bool deleteChilds)
        {
            // Early break out
            if (favorite == null) return false;

            // Should childs be deleted?
            if (deleteChilds == true)
            {
                // Go recursive
                bool deleted = DeleteFavoriteAndChilds(favorite);

                // delete it from parents childlist
                CLFavoritesNode parent = GetFavorite(favorite.ParentFavNodeName);
                // Detaching from the parent happens after the subtree is removed; the returned
                // value reflects only whether the node itself was in the flat list.
                if (parent != null && parent.ChildList.ContainsKey(favorite.GetKey()))
                {
                    parent.ChildList.Remove(favorite.GetKey());
                }
                return deleted;
            }
            else
            {
                // set childs a new parent
                SetNewParent(favorite.ChildList, favorite.ParentFavNodeName);
            }

            // Remove
            if (Favorites.ContainsKey(favorite.GetKey()))
            {
                // Runs after SetNewParent has moved the children, so deleting B from A > B > C
                // leaves A > C, with C.ParentFavNodeName set to the parent's name "A".
                Favorites.Remove(favorite.GetKey());

                // check if it has a parent
                if (favorite.ParentFavNodeName != "" && Favorites.ContainsKey(favorite.ParentFavNodeName.ToUpper()))
                {
                    Favorites[favorite.ParentFavNodeName.ToUpper()].ChildList.Remove(favorite.Name.ToUpper());
                }
                return true;
            }
            // return false then because node isnt in tree
            return false;
        }

        /// <summary>
        /// Post-order: children are removed before their parent. Only the flat list is changed and
        /// the ChildList collections are left as they are, so enumerating node.ChildList here is
        /// not disturbed.
        /// </summary>
        private bool DeleteFavoriteAndChilds(CLFavoritesNode node)
        {
            // Early break out
            if (node == null) return false;

            foreach (KeyValuePair<string, CLFavoritesNode> pair in node.ChildList)
            {
                DeleteFavoriteAndChilds(pair.Value);
            }

            // Remove
            if (Favorites.ContainsKey(node.GetKey()))
            {
                Favorites.Remove(node.GetKey());
                return true;
            }

            return false;
        }

        private void SetNewParent(SortedList<string, CLFavoritesNode> nodesList, string parentName)
        {
            // Iterates over a copy because, for children of the node being deleted, oldNode is
            // that node and the loop removes entries from the very list it walks; enumerating the
            // live SortedList while removing would throw.
            foreach(KeyValuePair<string, CLFavoritesNode> pair in new List<KeyValuePair<string, CLFavoritesNode>>(nodesList))
            {
                if(pair.Value != null)
                {
                    string oldParentName = pair.Value.ParentFavNodeName;
                    pair.Value.ParentFavNodeName = parentName;

                    CLFavoritesNode oldNode = GetFavorite(oldParentName);
                    if(oldNode != null && oldNode.ChildList.ContainsKey(pair.Value.GetKey()))
                    {
                        oldNode.ChildList.Remove(pair.Value.GetKey());
                    }
                    
                    // If no node has parentName, the child is detached from its old parent without
                    // being attached anywhere.
                    CLFavoritesNode newParent = GetFavorite(parentName);
                    if(newParent != null && newParent.ChildList.ContainsKey(pair.Value.GetKey()) == false)
                    {
                        newParent.ChildList.Add(pair.Value.GetKey(), pair.Value);
                    }
                }
            }
        }

        public bool ExistsFavorite(CLFavoritesNode Favorite)
        {
            if(Favorite == null) return false;
            return this.Favorites.ContainsKey(Favorite.GetKey());
        }

        public bool AddFavorite(CLFavoritesNode Favorite)
        {
            if (Favorite == null) return false;

            // Keys are upper-cased names, so "News" is rejected when "NEWS" already exists.
            if (Favorites.ContainsKey(Favorite.GetKey())) return false;

            // Adjust Icon
            if(Favorite.IsDirectoryNode == true)
            {
                // The icon path is relative to the working directory; if loading fails, the node
                // keeps whatever FavIcon it already had.
                try
                {
                    System.Drawing.Image icon = new System.Drawing.Bitmap(@"..\..\Resources\Folder.ico");
                    Favorite.FavIcon = icon;
                }
                catch 
                { 
                    // Nada...
                }
            }

            // check parent
            if (Favorite.ParentFavNodeName == "")
            {
                // An empty parent name means top level, so the node is filed under the root's
                // name.
                Favorite.ParentFavNodeName = RootNode.Name;
            }
           

            Favorites.Add(Favorite.GetKey(), Favorite);

           
            // check if it has a parent
            if (Favorite.ParentFavNodeName != "" && Favorites.ContainsKey(Favorite.ParentFavNodeName.ToUpper()))
            {
                // If the named parent is missing, the node stays in the flat list but appears in
                // no ChildList.
                Favorites[Favorite.ParentFavNodeName.ToUpper()].ChildList.Add(Favorite.GetKey(), Favorite);
            }

            return true;
        }

        public CLFavoritesNode GetFavorite(string name)
        {
            // Lookup ignores case by upper-casing the name the same way GetKey does; name must not
            // be null, since ToUpper is called on it.
            if(Favorites.ContainsKey(name.ToUpper()))
            {
                return Favorites[name.ToUpper()];
            }
            return null;
        }

        public CLFavoritesNode GetFavoriteByURL(string url)
        {
            if (url == null) return null;

            // Linear scan in key order that compares URLs ignoring case; the first match wins, and
            // nodes with an empty URL, such as the root, match an empty url.
            foreach (KeyValuePair<string, CLFavoritesNode> pair in Favorites)
            {
                if (pair.Value != null && pair.Value.URL.ToUpper() == url.ToUpper())
                    return pair.Value;
            }
            return null;
        }

        public int GetLevel(CLFavoritesNode node)
        {
            // early break out
            if (node == null) return 0;

            int lvl = 0;

            // Counts parent hops until it reaches a node with an empty parent name, normally the
            // root, so a folder directly under the root gives 1. Each parent name must be in the
            // flat list, or the indexer throws KeyNotFoundException.
            while(node.ParentFavNodeName != "")
            {
                node = Favorites[node.ParentFavNodeName.ToUpper()];
                lvl++;
            }

            return lvl;
        }

        public void RenameFavorite(CLFavoritesNode fav, string newName)
        {
            if (fav == null) return;

            // save old name
            string oldName = fav.Name;
            // The name is set first so that GetKey below already yields the new key. The new name
            // must not belong to another node, ignoring case, because SortedList.Add throws on an
            // existing key.
            fav.Name = newName;

            // Adjust "global list"
            if(Favorites.ContainsKey(oldName.ToUpper()))
            {
                Favorites.Remove(oldName.ToUpper());
                Favorites.Add(fav.GetKey(), fav);
            }

            // adjust childs
            foreach(KeyValuePair<string, CLFavoritesNode> pair in fav.ChildList)
            {
                if(pair.Value != null)
                {
                    // Children link upward by name, so each one must carry the new name; their own
                    // keys do not change.
                    pair.Value.ParentFavNodeName = newName;
                }
            }

            // adjust in parent
            if(fav.ParentFavNodeName != "")
            {
                CLFavoritesNode parent = GetFavorite(fav.ParentFavNodeName);
                if(parent != null && parent.ChildList.ContainsKey(oldName.ToUpper()))
                {
                    parent.ChildList.Remove(oldName.ToUpper());
                    parent.ChildList.Add(fav.GetKey(), fav);
                }
            }
        }

        /// <summary>
        /// Only ChildList and the parent name change; the flat list needs no update because a
        /// node's key is its own name.
        /// </summary>
        public void MoveNode(CLFavoritesNode nodeToMove, CLFavoritesNode newParent)
        {
            // early break out
            if (nodeToMove == null || newParent == null) return;

            // remove from old
            CLFavoritesNode oldParent = GetFavorite(nodeToMove.ParentFavNodeName);
            if (oldParent != null
                && oldParent.ChildList.ContainsKey(nodeToMove.GetKey())
                )
            {
                oldParent.ChildList.Remove(nodeToMove.GetKey());
            }

            // set new parent
            nodeToMove.ParentFavNodeName = newParent.Name;
            if (newParent.ChildList.ContainsKey(nodeToMove.GetKey()) == false)
            {
                newParent.ChildList.Add(nodeToMove.GetKey(), nodeToMove);
            }
        }

        #endregion
    }
}
