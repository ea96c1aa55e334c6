// Stand-in for the Windows Phone 7 platform (Microsoft.Phone.Shell's start tiles): the tiles
// pinned in this process, each with the page it opens and the data it shows.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class StandardTileData
    {
        public string Title { get; set; }
        public int Count { get; set; }
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public class ShellTile
    {
        private static readonly List<ShellTile> _activeTiles = new List<ShellTile>();

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return _activeTiles.AsReadOnly(); }
        }

        public Uri NavigationUri { get; private set; }

        public StandardTileData Data { get; private set; }

        public static void Create(Uri navigationUri, StandardTileData data)
        {
            _activeTiles.Add(new ShellTile { NavigationUri = navigationUri, Data = data });
        }

        public void Update(StandardTileData data)
        {
            Data = data;
        }

        public void Delete()
        {
            _activeTiles.Remove(this);
        }
    }
}
