using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Test.Account
{
    public partial class ChangePassword : System.Web.UI.Page
    {
        /// <summary>
        /// The ChangePassword control in the markup does the work.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Mono's ChangePassword control does not go to its SuccessPageUrl by itself.
        /// </summary>
        protected void ChangeUserPassword_ChangedPassword(object sender, EventArgs e)
        {
            Response.Redirect(ChangeUserPassword.SuccessPageUrl);
        }
    }
}
