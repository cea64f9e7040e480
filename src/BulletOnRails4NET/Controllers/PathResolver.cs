/*
 * Returns the current request's application path ending in exactly one slash: "" gives "/", "/"
 * stays, "/app" gives "/app/".
 */
using System;
using System.Web;

namespace BulletOnRails4NET.Controllers
{
    public class PathResolver
    {
        public static string GetSiteRoot()
        {
            var site_root = HttpContext.Current.Request.ApplicationPath;
            if (site_root == String.Empty)
                site_root = "/";
            else if (site_root.Length > 1)
                site_root += "/";
            return site_root;
        }
    }
}
