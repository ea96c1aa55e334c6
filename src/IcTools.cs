/*
 * Extension helpers for finding a pinned tile by navigation URI and for putting a scheme in front
 * of URLs.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrideTia.WP7.Toolkit
{
    public static class IcTools
    {
        public static ShellTile FindTile(this IEnumerable<ShellTile> activeTiles, Uri pageUri)
        {
            return activeTiles.FirstOrDefault(x => x.NavigationUri.Equals(pageUri));
        }

        public static Uri NormalizeUrl(this Uri url)
        {
            if (!Regex.IsMatch(url.ToString(), "(https|http)+(://)"))
            {
                return new Uri("http://" + url.ToString(), UriKind.RelativeOrAbsolute);
            }

            return url;
        }
    }
}
