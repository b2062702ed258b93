/*
 * Drives the Account pages over HTTP the way a browser would, each test working with a freshly
 * named user. Submit builds every post from the inputs of the page it first fetches, and Register
 * and LogIn only supply the field names and values of their forms. Each SiteTests.Client call
 * gives a client with a new cookie jar. So a test that reuses one client stays signed in between
 * posts, while a new client starts signed out and shows what the server has stored. Tests check
 * the path a post landed on and whether the user's greeting appears.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Test.Tests
{
    /// <summary>
    /// Registers, logs in and out and changes passwords through the Account pages, as a browser does.
    /// </summary>
    public class AccountTests
    {
        const string Password = "Passw0rd!";

        /// <summary>
        /// Twelve hex digits of a new GUID give each test its own user name, so registering never
        /// hits a name left by an earlier run.
        /// </summary>
        static string NewUser()
        {
            return "user" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Gets the page and posts its form back with its hidden fields, plus the given name/value pairs,
        /// each name matching the end of a field's name. Returns where the post landed and that page.
        /// </summary>
        static async Task<(string Path, string Html)> Submit(HttpClient client, string url, params string[] fields)
        {
            HttpResponseMessage page = await client.GetAsync(url);
            var form = new List<KeyValuePair<string, string>>();
            // Only inputs whose attributes appear in the order type, name, then optional id and
            // value are matched. Any other input is neither filled in nor posted back.
            foreach (Match input in Regex.Matches(await page.Content.ReadAsStringAsync(), "<input type=\"(\\w+)\" name=\"([^\"]+)\"(?: id=\"[^\"]*\")?(?: value=\"([^\"]*)\")?"))
            {
                string name = input.Groups[2].Value;
                int i = 0;
                // fields alternates names and values, so i steps by two over the names. A name
                // matches a field's full name or the part after its last '$', e.g. "UserName"
                // matches "a$b$UserName" but not "a$bUserName".
                while (i < fields.Length && name != fields[i] && !name.EndsWith("$" + fields[i]))
                    i += 2;
                // A given field is posted whatever its input type, which is how a submit button's
                // value gets sent. Other hidden inputs go back with their values HTML-decoded, and
                // other visible inputs are left out.
                if (i < fields.Length)
                    form.Add(new KeyValuePair<string, string>(name, fields[i + 1]));
                else if (input.Groups[1].Value == "hidden")
                    form.Add(new KeyValuePair<string, string>(name, WebUtility.HtmlDecode(input.Groups[3].Value)));
            }
            // The form goes to the address the GET ended on after any redirect. Likewise, the Path
            // returned is the address reached after any redirect that follows the post.
            HttpResponseMessage response = await client.PostAsync(page.RequestMessage.RequestUri, new FormUrlEncodedContent(form));
            return (response.RequestMessage.RequestUri.PathAndQuery, await response.Content.ReadAsStringAsync());
        }

        static Task<(string Path, string Html)> Register(HttpClient client, string user, string confirmPassword = Password, string returnUrl = "")
        {
            return Submit(client, "Account/Register.aspx?ReturnUrl=" + Uri.EscapeDataString(returnUrl), "UserName", user, "Password", Password,
                "ConfirmPassword", confirmPassword, "Email", user + "@example.com", "StepNextButtonButton", "Create User");
        }

        static Task<(string Path, string Html)> LogIn(HttpClient client, string user, string password)
        {
            return Submit(client, "Account/Login.aspx", "UserName", user, "Password", password, "LoginButton", "Log In");
        }

        [Fact]
        public async Task RegisterCreatesTheUserAndSignsThemIn()
        {
            string user = NewUser();
            var landed = await Register(SiteTests.Client(), user);
            Assert.Equal("/", landed.Path);
            Assert.Contains("Welcome <span>" + user, landed.Html);
            // A second, fresh client logs in again, which shows the account was stored and not
            // just a sign-in cookie set on the first client.
            Assert.Contains("Welcome <span>" + user, (await LogIn(SiteTests.Client(), user, Password)).Html);
        }

        [Fact]
        public async Task RegisterRefusesADifferentConfirmPassword()
        {
            string user = NewUser();
            Assert.Contains("must match", (await Register(SiteTests.Client(), user, "Other-passw0rd")).Html);
            Assert.DoesNotContain("Welcome <span>" + user, (await LogIn(SiteTests.Client(), user, Password)).Html);
        }

        [Fact]
        public async Task RegisterReturnsOnlyToLocalUrls()
        {
            // A local path is followed. Protocol-relative, backslash and ~-prefixed addresses all
            // fall back to the home page, even the one naming this site's own host.
            Assert.Equal("/WebForm1.aspx", (await Register(SiteTests.Client(), NewUser(), returnUrl: "/WebForm1.aspx")).Path);
            Assert.Equal("/", (await Register(SiteTests.Client(), NewUser(), returnUrl: "//other.example/")).Path);
            Assert.Equal("/", (await Register(SiteTests.Client(), NewUser(), returnUrl: "/\\other.example/")).Path);
            Assert.Equal("/", (await Register(SiteTests.Client(), NewUser(), returnUrl: "~//127.0.0.1:8080/WebForm1.aspx")).Path);
        }

        [Fact]
        public async Task LogInTakesOnlyTheRightPassword()
        {
            string user = NewUser();
            await Register(SiteTests.Client(), user);
            var refused = await LogIn(SiteTests.Client(), user, "Wr0ng-password");
            Assert.Contains("not successful", refused.Html);
            Assert.DoesNotContain("Welcome <span>" + user, refused.Html);
            var signedIn = await LogIn(SiteTests.Client(), user, Password);
            Assert.Contains("Welcome <span>" + user, signedIn.Html);
            Assert.Contains(">Logout</a>", signedIn.Html);
        }

        [Fact]
        public async Task LogOutFromTheMasterPage()
        {
            HttpClient client = SiteTests.Client();
            string user = NewUser();
            string html = (await Register(client, user)).Html;
            // The log-out link is a __doPostBack call whose quotes appear as &#39; in the markup.
            // Posting its target as __EVENTTARGET, together with the page's hidden fields, does
            // what clicking the link does.
            string logOut = Regex.Match(html, "__doPostBack\\(&#39;(ctl00\\$HeadLoginView\\$[\\w$]+)&#39;").Groups[1].Value;
            html = (await Submit(client, "/", "__EVENTTARGET", logOut)).Html;
            Assert.DoesNotContain("Welcome <span>" + user, html);
            Assert.Contains(">Log In</a>", html);
        }

        [Fact]
        public async Task ChangePasswordNeedsASignedInUserAndReplacesThePassword()
        {
            HttpClient client = SiteTests.Client();
            HttpResponseMessage anonymous = await client.GetAsync("Account/ChangePassword.aspx");
            // An anonymous request is redirected to the login page with the asked-for path in
            // ReturnUrl, and that page's register link carries the same ReturnUrl.
            Assert.Equal("/Account/Login.aspx?ReturnUrl=%2fAccount%2fChangePassword.aspx", anonymous.RequestMessage.RequestUri.PathAndQuery);
            Assert.Contains("href=\"Register.aspx?ReturnUrl=%2fAccount%2fChangePassword.aspx\"", await anonymous.Content.ReadAsStringAsync());

            string user = NewUser();
            // Registering signs this same client in, so its cookie lets the change-password page
            // load for the post below.
            await Register(client, user);
            var changed = await Submit(client, "Account/ChangePassword.aspx", "CurrentPassword", Password, "NewPassword", "N3w-passw0rd",
                "ConfirmNewPassword", "N3w-passw0rd", "ChangePasswordPushButton", "Change Password");
            Assert.Equal("/Account/ChangePasswordSuccess.aspx", changed.Path);
            Assert.DoesNotContain("Welcome <span>" + user, (await LogIn(SiteTests.Client(), user, Password)).Html);
            Assert.Contains("Welcome <span>" + user, (await LogIn(SiteTests.Client(), user, "N3w-passw0rd")).Html);
        }
    }
}
