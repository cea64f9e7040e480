using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace BulletOnRails4NET
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// Registers the one route that every scaffold controller answers on.
        /// </summary>
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional });
        }
    }
}
