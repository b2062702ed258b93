namespace Test
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TreeView tvTest;

        protected global::System.Web.UI.WebControls.ObjectDataSource oDS;
    }
}
