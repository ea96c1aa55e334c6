/*
 * Checks the tile helpers. PinTile creates a start tile for a page, or updates the tile already
 * pinned for it, and UnpinTile deletes that tile and ignores a page without one. NormalizeUrl adds
 * http only where no http scheme is present.
 */
using BrideTia.WP7.Toolkit.Helpers;
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public class TileTests
    {
        [Fact]
        public void PinCreatesATileAndUnpinDeletesIt()
        {
            // ShellTile's list of tiles is static for the whole process, so each test pins a page
            // with its own query id.
            var page = new Uri("/NotePage.xaml?id=1", UriKind.Relative);

            IcTileHelper.PinTile(page, "Note", "Back", "Content", 3);
            var tile = ShellTile.ActiveTiles.FindTile(page);
            Assert.Equal("Note", tile.Data.Title);
            Assert.Equal(3, tile.Data.Count);

            IcTileHelper.UnpinTile(page);
            Assert.Null(ShellTile.ActiveTiles.FindTile(page));
        }

        [Fact]
        public void PinningAPinnedPageUpdatesItsTileAndUnpinningNoTileDoesNothing()
        {
            var page = new Uri("/NotePage.xaml?id=2", UriKind.Relative);

            IcTileHelper.PinTile(page, "Old", "Back", "Content");
            IcTileHelper.PinTile(page, "New", "Back", "Content");
            // Single confirms that the second pin left one tile for the page, now titled "New".
            Assert.Equal("New", ShellTile.ActiveTiles.Single(t => t.NavigationUri == page).Data.Title);

            IcTileHelper.UnpinTile(page);
            IcTileHelper.UnpinTile(page);
            Assert.Null(ShellTile.ActiveTiles.FindTile(page));
        }

        [Fact]
        public void NormalizeUrlAddsHttpOnlyWhenNoHttpSchemeIsThere()
        {
            var secure = new Uri("https://www.example.org/");

            Assert.Equal("http://www.example.org/", new Uri("www.example.org", UriKind.Relative).NormalizeUrl().ToString());
            // An https address counts as already having an http scheme, so the very same Uri
            // instance comes back.
            Assert.Same(secure, secure.NormalizeUrl());
        }
    }
}
