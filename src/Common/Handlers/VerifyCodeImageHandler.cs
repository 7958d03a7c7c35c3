/*
 * Makes a verification-code image. It reads the length and font size from the query string, clamps
 * them and picks random characters. The code is stored in an encrypted forms-authentication ticket
 * cookie valid for 20 minutes, which a later request can read to compare. The code is then drawn
 * as a PNG, and the response is marked not to be stored.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.Security;

namespace DalroNia.Common.Handlers
{
    /// <summary>
    /// 验证码图片（~/Services/VerifyCodeImage.ashx?codeLength=&amp;fontSize=&amp;enableChaos=）：
    /// 随机验证码加密写入Cookie（Globals.GetVerifyCodeFromCookie 读取），并画成PNG图片
    /// </summary>
    public class VerifyCodeImageHandler : IHttpHandler
    {
        private const string CodeCharacters = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        public void ProcessRequest(HttpContext context)
        {
            // Missing or non-numeric values become 4, and the result is clamped to 1-10: "25"
            // gives 10 and "0" gives 1.
            int codeLength = Math.Min(Math.Max(ParseInt(context.Request.QueryString["codeLength"], 4), 1), 10);
            // The font size defaults to 12 and is clamped to 8-48.
            int fontSize = Math.Min(Math.Max(ParseInt(context.Request.QueryString["fontSize"], 12), 8), 48);
            // Noise lines are drawn only for the value "true", in any letter case.
            bool enableChaos = string.Equals(context.Request.QueryString["enableChaos"], "true", StringComparison.OrdinalIgnoreCase);

            Random random = new Random();
            char[] code = new char[codeLength];
            for (int i = 0; i < codeLength; i++)
                code[i] = CodeCharacters[random.Next(CodeCharacters.Length)];
            string verifyCode = new string(code);

            // The code is carried as the ticket's user data, and encryption lets the server read
            // it back while the client cannot. The cookie is HttpOnly, so page scripts cannot read
            // it.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, Globals.VerifyCodeCookieName, DateTime.Now, DateTime.Now.AddMinutes(20), false, verifyCode);
            context.Response.Cookies.Add(new HttpCookie(Globals.VerifyCodeCookieName, FormsAuthentication.Encrypt(ticket)) { HttpOnly = true });

            // Width is one font size per character plus 10 pixels, and height is twice the font
            // size: 4 characters at size 12 give 58 x 24.
            using (Bitmap image = new Bitmap(codeLength * fontSize + 10, fontSize * 2))
            using (Graphics graphics = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Bold))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                if (enableChaos)
                {
                    // Ten silver lines with random end points are drawn before the text, so they
                    // lie under it.
                    for (int i = 0; i < 10; i++)
                        graphics.DrawLine(Pens.Silver, random.Next(image.Width), random.Next(image.Height), random.Next(image.Width), random.Next(image.Height));
                }
                graphics.DrawString(verifyCode, font, Brushes.DarkBlue, 3, fontSize / 3);
                image.Save(stream, ImageFormat.Png);

                // No-store makes each view request a fresh image, which also issues a fresh
                // cookie.
                context.Response.Cache.SetNoStore();
                context.Response.ContentType = "image/png";
                stream.WriteTo(context.Response.OutputStream);
            }
        }

        /// <summary>
        /// Falls back to defaultValue for null or unparseable input.
        /// </summary>
        private static int ParseInt(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        public bool IsReusable
        {
            get { return true; }
        }
    }
}
