using System;
using System.Collections.Generic;
using System.Windows.Forms;
using KioskBrowser.BrowserUserControl;

// Example: what a host browser control does with the favorites.
//   FavoritesExample.exe          build a tree, rename, move, delete with and without children
//   FavoritesExample.exe dialog   the same tree, then the create-folder dialog; the new folder is added
class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        CLFavorites fav = CLFavorites.Instance;
        fav.AddFavorite(new CLFavoritesNode("", "News", "", true));
        fav.AddFavorite(new CLFavoritesNode("", "Local", "News", true));
        fav.AddFavorite(new CLFavoritesNode("http://localhost/weather", "Weather", "Local", false));
        fav.AddFavorite(new CLFavoritesNode("http://localhost/world", "World", "News", false));
        fav.AddFavorite(new CLFavoritesNode("", "Shop", "", true));
        fav.AddFavorite(new CLFavoritesNode("http://localhost/shop", "Catalogue", "Shop", false));
        Console.WriteLine("Tree:");
        Print(fav.RootNode);

        if (args.Length > 0 && args[0] == "dialog")
        {
            Application.EnableVisualStyles();
            using (CLCreateFavoriteFolderDialog dlg = new CLCreateFavoriteFolderDialog())
            {
                DialogResult result = dlg.ShowDialog();
                Console.WriteLine("Dialog: " + result);
                if (result == DialogResult.OK)
                {
                    CLFavoritesNode folder = dlg.NewFolder;
                    Console.WriteLine("AddFavorite(\"" + folder.Name + "\" in \"" + folder.ParentFavNodeName + "\"): " + fav.AddFavorite(folder));
                }
            }
            Print(fav.RootNode);
            return 0;
        }

        fav.RenameFavorite(fav.GetFavorite("Local"), "Regional");
        Console.WriteLine("Renamed Local -> Regional; Weather's parent: " + fav.GetFavorite("weather").ParentFavNodeName);
        fav.MoveNode(fav.GetFavorite("Regional"), fav.GetFavorite("Shop"));
        Console.WriteLine("Moved Regional into Shop; level of Weather: " + fav.GetLevel(fav.GetFavorite("Weather")));
        Print(fav.RootNode);

        Console.WriteLine("DeleteFavorite(Shop, true): " + fav.DeleteFavorite(fav.GetFavorite("Shop"), true));
        Console.WriteLine("Weather still listed: " + (fav.GetFavoriteByURL("http://localhost/weather") != null));
        Console.WriteLine("DeleteFavorite(News, false): " + fav.DeleteFavorite(fav.GetFavorite("News"), false));
        Console.WriteLine("World now under: " + fav.GetFavorite("World").ParentFavNodeName);
        Print(fav.RootNode);
        Console.WriteLine("Nodes in the flat list: " + fav.GetFavorites().Count);
        return 0;
    }

    static void Print(CLFavoritesNode node)
    {
        Console.WriteLine(new string(' ', 2 * CLFavorites.Instance.GetLevel(node)) + (node.IsDirectoryNode ? "[" + node.Name + "]" : node.Name + "  " + node.URL));
        foreach (KeyValuePair<string, CLFavoritesNode> pair in node.ChildList)
        {
            Print(pair.Value);
        }
    }
}
