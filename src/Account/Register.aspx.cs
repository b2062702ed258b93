/*
 * Handles registration: on load, ReturnUrl becomes the wizard's continue URL only if IsLocalUrl
 * accepts it; after the user is created, a session auth cookie is set and the browser is
 * redirected there or to the site root. The URL is checked again before redirecting.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Test.Account
{
    public partial class Register : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string returnUrl = Request.QueryString["ReturnUrl"];
            // A missing or rejected ReturnUrl leaves null.
            RegisterUser.ContinueDestinationPageUrl = IsLocalUrl(returnUrl) ? returnUrl : null;
        }

        /// <summary>
        /// Accepts "~/..." and rooted paths like "/a" but rejects "//host" and "/\host", also after
        /// "~", which browsers treat as another host, and any control character.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            if (String.IsNullOrEmpty(url))
                return false;
            foreach (char c in url)
            {
                if (Char.IsControl(c))
                    return false;
            }
            if (url.StartsWith("~/", StringComparison.Ordinal))
                url = url.Substring(1);
            // url has at least one character here; "/" and "/a" pass, "a/b" fails.
            return url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'));
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            // Not persistent: the cookie lasts only for the browser session.
            FormsAuthentication.SetAuthCookie(RegisterUser.UserName, createPersistentCookie: false);

            string continueUrl = RegisterUser.ContinueDestinationPageUrl;
            if (!IsLocalUrl(continueUrl))
            {
                continueUrl = "~/";
            }
            Response.Redirect(continueUrl);
        }
    }
}
