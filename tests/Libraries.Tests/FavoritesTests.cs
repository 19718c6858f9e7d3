using System.Windows.Forms;
using KioskBrowser.BrowserUserControl;
using Xunit;

namespace Libraries.Tests
{
    // The favorites tree (a process-wide singleton: each test uses its own names) and its create-folder dialog.
    public class FavoritesTests
    {
        static CLFavoritesNode Add(string name, string parent, bool folder)
        {
            CLFavoritesNode node = new CLFavoritesNode(folder ? "" : "http://localhost/" + name, name, parent, folder);
            Assert.True(CLFavorites.Instance.AddFavorite(node));
            return node;
        }

        [Fact]
        public void Tree_RenameMoveAndDeleteWithChildren()
        {
            CLFavorites fav = CLFavorites.Instance;
            CLFavoritesNode news = Add("T1News", "", true);
            CLFavoritesNode local = Add("T1Local", "T1News", true);
            Add("T1Weather", "T1Local", false);
            CLFavoritesNode shop = Add("T1Shop", "", true);

            fav.RenameFavorite(local, "T1Regional");
            Assert.Same(local, fav.GetFavorite("t1regional"));
            Assert.Equal("T1Regional", fav.GetFavorite("T1Weather").ParentFavNodeName);

            fav.MoveNode(local, shop);
            Assert.False(news.ChildList.ContainsKey("T1REGIONAL"));
            Assert.Equal(3, fav.GetLevel(fav.GetFavorite("T1Weather")));

            Assert.True(fav.DeleteFavorite(shop, true));
            Assert.Null(fav.GetFavorite("T1Shop"));
            Assert.Null(fav.GetFavorite("T1Regional"));
            Assert.Null(fav.GetFavoriteByURL("http://localhost/T1Weather"));
            Assert.False(fav.RootNode.ChildList.ContainsKey("T1SHOP"));
            Assert.False(fav.DeleteFavorite(shop, true));
        }

        [Fact]
        public void DeleteWithoutChildren_HandsThemToTheGrandparent()
        {
            CLFavorites fav = CLFavorites.Instance;
            CLFavoritesNode news = Add("T2News", "", true);
            CLFavoritesNode world = Add("T2World", "T2News", false);

            Assert.True(fav.DeleteFavorite(news, false));
            Assert.Null(fav.GetFavorite("T2News"));
            Assert.Equal(fav.RootNode.Name, world.ParentFavNodeName);
            Assert.Same(world, fav.RootNode.ChildList["T2WORLD"]);
            Assert.False(fav.RootNode.ChildList.ContainsKey("T2NEWS"));
        }

        [Fact]
        public void Dialog_ListsFoldersIndented_RefusesEmptyName()
        {
            Add("T3News", "", true);
            Add("T3Local", "T3News", true);
            Add("T3Link", "T3News", false);
            using (CLCreateFavoriteFolderDialog dlg = new CLCreateFavoriteFolderDialog())
            {
                ComboBox cbo = (ComboBox)dlg.Controls["cboFolders"];
                TextBox name = (TextBox)dlg.Controls["txtFolderName"];
                Button create = (Button)dlg.Controls["btnCreate"];

                Assert.Equal(CLFavorites.Instance.RootNode.Name, cbo.Items[0].ToString());
                int index = cbo.Items.IndexOf(new FolderCBOEntry("t3local", ""));
                Assert.Equal("        T3Local", cbo.Items[index].ToString());
                Assert.False(cbo.Items.Contains(new FolderCBOEntry("T3Link", "")));

                name.Text = "   ";
                Assert.False(create.Enabled);
                name.Text = "T3Sport";
                Assert.True(create.Enabled);

                cbo.SelectedIndex = index;
                CLFavoritesNode folder = dlg.NewFolder;
                Assert.Equal("T3Local", folder.ParentFavNodeName);
                Assert.True(folder.IsDirectoryNode);
                Assert.True(CLFavorites.Instance.AddFavorite(folder));
                Assert.Equal(3, CLFavorites.Instance.GetLevel(folder));
            }
        }
    }
}
