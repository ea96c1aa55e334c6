using Microsoft.Phone.Shell;
using System;

namespace BrideTia.WP7.Toolkit.Helpers
{
    /// <summary>
    ///     WP7 Tile manipulation.
    /// </summary>
    public static class IcTileHelper
    {
        /// <summary>
        ///     Pins a tile to the start menu.
        /// </summary>
        public static void PinTile(Uri pageUri, string title, string secondaryTitle, string secondaryContent, int count = 0, Uri backgroundUri = null, Uri secondaryBackgroundUri = null)
        {
            // The same data object serves both create and update, so the front and back faces are
            // always set together.
            var standardTileData = new StandardTileData
            {
                BackgroundImage = backgroundUri,
                Title = title,
                Count = count,
                // Secondary
                BackTitle = secondaryTitle,
                BackContent = secondaryContent,
                BackBackgroundImage = secondaryBackgroundUri
            };

            // Handle
            var tile = ShellTile.ActiveTiles.FindTile(pageUri);

            // FindTile matches on the exact navigation URI, so a pin for a page already pinned
            // updates that tile instead of adding a second one.
            if (tile == null)
            {
                // Did not find so create a new tile.
                ShellTile.Create(pageUri, standardTileData);
            }
            else
            {
                // Found so update existing tile.
                tile.Update(standardTileData);
            }
        }

        /// <summary>
        ///     Unpins a tile.
        /// </summary>
        public static void UnpinTile(Uri pageUri)
        {
            var tile = ShellTile.ActiveTiles.FindTile(pageUri);

            // Unpinning a page with no tile does nothing rather than throwing.
            if (tile != null)
            {
                tile.Delete();
            }
        }
    }
}
