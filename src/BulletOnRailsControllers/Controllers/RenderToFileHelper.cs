/*
 * Renders a WebForms view with its master page to a string. It swaps the response filter for a
 * memory stream, renders into the response, flushes, and reads the captured bytes back with the
 * response's content encoding. The original filter is put back even when rendering throws.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web;
using System.IO;

namespace BulletOnRailsControllers.Controllers
{
    public class RenderToFileHelper
    {
        public static string RenderViewToString(ControllerContext controllerContext,
                                    string viewPath,
                                    string masterPath,
                                    ViewDataDictionary viewData,
                                    TempDataDictionary tempData)
        {
            Stream filter = null;
            ViewPage viewPage = new ViewPage();

            WebFormView v = new System.Web.Mvc.WebFormView(controllerContext, viewPath, masterPath);

            //create new ViewContext from context.
            //ViewData from argument is passed in to new ViewContext
            viewPage.ViewContext = new ViewContext(controllerContext, v, viewData, tempData, controllerContext.HttpContext.Response.Output);

            HttpResponseBase response = viewPage.ViewContext.HttpContext.Response;

            // Clear out any existing text filters
            response.Flush();
            Stream tempFilter = response.Filter;

            try
            {
                // Replace the Response filter and call the Page Render
                filter = new MemoryStream();
                response.Filter = filter;
                viewPage.ViewContext.View.Render(viewPage.ViewContext, viewPage.ViewContext.HttpContext.Response.Output);

                response.Flush();

                filter.Position = 0;
                var sr = new StreamReader(filter, response.ContentEncoding);

                // Reads with the response encoding because that is how the response wrote the
                // bytes into the filter.
                return sr.ReadToEnd();
            }
            finally
            {
                if (filter != null)
                    filter.Dispose();

                response.Filter = tempFilter;
            }
        }
    }
}
