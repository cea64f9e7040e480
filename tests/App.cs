/*
 * Drives the running app over HTTP, the way a browser or a grid would. Each App owns one
 * HttpClient, optionally carrying Basic credentials. Redirects are not followed, so tests can
 * assert the 302 after a save. JSON answers are parsed into dictionaries and arrays and indexed
 * dynamically. Test parallelization is off because tests find their records as the newest rows of
 * shared tables.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Script.Serialization;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BulletOnRails4NET.Tests
{
    /// <summary>
    /// Calls the app started by test.sh (APP_URL) as a browser and jqGrid call it.
    /// </summary>
    public class App
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("APP_URL") ?? "http://127.0.0.1:8080/";
        /// <summary>
        /// With auto-redirect off, a successful Create shows up as HttpStatusCode.Redirect rather
        /// than as the page it leads to.
        /// </summary>
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public App(string user = null, string password = null)
        {
            // Sends "user:password" Base64-encoded. The server splits it at the first colon, so a
            // password may itself contain colons.
            if (user != null)
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }

        public HttpResponseMessage Get(string path)
        {
            return _client.GetAsync(Url + path).Result;
        }

        public HttpResponseMessage Post(string path, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // Fields come in name, value pairs; an odd count throws when fields[i + 1] is read.
            for (var i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return _client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result;
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static dynamic Json(HttpResponseMessage response)
        {
            // DeserializeObject yields Dictionary<string, object> for objects and object[] for
            // arrays, which dynamic lets tests index by key or position.
            return new JavaScriptSerializer().DeserializeObject(Text(response));
        }

        public dynamic GetJson(string path)
        {
            return Json(Get(path));
        }

        public dynamic PostJson(string path, params string[] fields)
        {
            return Json(Post(path, fields));
        }

        /// <summary>
        /// Creates a record of the model named through its Create form and returns its id, the newest in the grid.
        /// </summary>
        public int Create(string model_name, string name)
        {
            Assert.Equal(HttpStatusCode.Redirect, Post(model_name + "/Create", "Name", name).StatusCode);
            // The new record is found by sorting on "<model>Id" descending. This relies on
            // generated keys increasing and on no other test creating rows at the same time.
            var newest = GetJson(model_name + "/GetGridData?page=1&sidx=" + model_name + "Id&sord=desc")["rows"][0];
            Assert.Equal(name, newest["cell"][1]);
            return newest["id"];
        }

        public static string UniqueName()
        {
            // A "T" plus 12 uppercase hex digits from a new Guid, so names start with a letter and
            // rarely collide.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
        }
    }
}
