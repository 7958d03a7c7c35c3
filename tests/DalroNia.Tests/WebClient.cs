using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace DalroNia.Tests
{
    /// <summary>
    /// A browser stand-in for the tests: keeps cookies, follows redirects and posts WebForms
    /// postbacks (__EVENTTARGET with the page's hidden fields) as a click on a LinkButton does.
    /// </summary>
    public class WebClient
    {
        private readonly HttpClient client;

        public WebClient(string baseUrl)
        {
            // Each WebClient has its own cookie container, so each instance is a separate session.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            client.BaseAddress = new Uri(baseUrl);
            client.Timeout = TimeSpan.FromMinutes(5);
        }

        /// <summary>Address of the last page received.</summary>
        public Uri Url { get; private set; }

        /// <summary>Body of the last page received.</summary>
        public string Html { get; private set; }

        public HttpStatusCode Status { get; private set; }

        /// <summary>Sends this Referer header with the requests that follow (pages that redirect back to the referrer).</summary>
        public string Referer
        {
            // The value is resolved against BaseAddress, so a site-relative path such as
            // "User/x.aspx" works.
            set { client.DefaultRequestHeaders.Referrer = new Uri(client.BaseAddress, value); }
        }

        /// <summary>Content-Type of the last page received.</summary>
        public string ContentType { get; private set; }

        public string Get(string url)
        {
            // .Result blocks, so every call completes before the next assertion.
            return Receive(client.GetAsync(url).Result);
        }

        public string Post(string url, IDictionary<string, string> fields)
        {
            return Receive(client.PostAsync(url, new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>Clicks a LinkButton of the page last received, with these form fields filled in.</summary>
        public string PostBack(string eventTarget, IDictionary<string, string> fields = null)
        {
            var form = new Dictionary<string, string>();
            // The pattern needs type, name, id and value in that order with double quotes; hidden
            // inputs written otherwise are not posted. Values are HTML-decoded, so &amp; goes back
            // as &.
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // An empty target, as SignIn and Register pass, leaves the named button field in
            // fields to say which button was clicked.
            form["__EVENTTARGET"] = eventTarget;
            form["__EVENTARGUMENT"] = string.Empty;
            if (fields != null)
                foreach (var field in fields)
                    form[field.Key] = field.Value;
            // The form goes to the last received address, which after redirects is the final page,
            // not the one requested.
            return Post(Url.PathAndQuery, form);
        }

        /// <summary>Signs in at ~/User/login.aspx.</summary>
        public string SignIn(string url, string userName, string password)
        {
            Get(url);
            // The button's caption is sent as its value, as a browser does for a clicked submit
            // button.
            return PostBack("", new Dictionary<string, string> { { "UserName", userName }, { "Password", password }, { "LoginButton", "登录" } });
        }

        /// <summary>Registers at ~/User/Register.aspx.</summary>
        public string Register(string userName, string password)
        {
            Get("User/Register.aspx");
            return PostBack("", new Dictionary<string, string>
            {
                { "UserName", userName }, { "Password", password }, { "ConfirmPassword", password },
                { "Email", userName + "@example.com" }, { "RegisterButton", "注册" }
            });
        }

        /// <summary>Posts a multipart form with one file, as a file input does.</summary>
        public string PostFile(string url, IDictionary<string, string> fields, string fileField, string fileName, byte[] content)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in fields)
                form.Add(new StringContent(field.Value), field.Key);
            var file = new ByteArrayContent(content);
            // Only names ending in ".jpg" get image/jpeg; every other file goes as text/plain.
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(fileName.EndsWith(".jpg") ? "image/jpeg" : "text/plain");
            form.Add(file, fileField, fileName);
            return Receive(client.PostAsync(url, form).Result);
        }

        /// <summary>Gets the raw bytes of an address (an image).</summary>
        public byte[] GetBytes(string url)
        {
            HttpResponseMessage response = client.GetAsync(url).Result;
            // Only Status changes here; Url, Html and ContentType still describe the last page
            // received.
            Status = response.StatusCode;
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        private string Receive(HttpResponseMessage response)
        {
            // After redirects, RequestMessage.RequestUri is the final address, so Url shows where
            // the redirects ended.
            Url = response.RequestMessage.RequestUri;
            Status = response.StatusCode;
            // ContentType is null when the response has no Content-Type header.
            ContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }
    }
}
