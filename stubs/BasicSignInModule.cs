// STAND-IN for the sign-in service, which is not rebuilt here: signs a request in from an HTTP Basic header
// against the users set in Web.config's appSettings ("user:NAME" = "PASSWORD|ROLE,ROLE"),
// and asks for credentials on a 401. [Authorize] stays in charge of who may do what.
using System;
using System.Configuration;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Stubs
{
    public class BasicSignInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                var header = application.Request.Headers["Authorization"];
                if (header == null || !header.StartsWith("Basic "))
                    return;
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
                var user = (ConfigurationManager.AppSettings["user:" + credentials[0]] ?? "").Split('|');
                if (credentials.Length == 2 && user.Length == 2 && user[0] == credentials[1])
                    application.Context.User = new GenericPrincipal(new GenericIdentity(credentials[0], "Basic"), user[1].Split(','));
            };
            application.EndRequest += (sender, e) =>
            {
                if (application.Response.StatusCode == 401)
                    application.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"BulletOnRails4NET\"");
            };
        }

        public void Dispose()
        {
        }
    }
}
