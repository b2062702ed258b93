/*
 * Shows Table_1 as a tree: the page describes the column hierarchy to DBTreeLoad, which queries
 * the table and fills tvTest; NodeInfo holds one level of that description.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Test
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            //multi table
            DBTreeLoad d = new DBTreeLoad("Table_1");
            // Each call adds one level: companyname under the root, companyrate and Invoice under
            // companyname, services under Invoice; Invoice's false flag keeps "Invoice#" out of
            // value paths.
            d.SetNodeInfo(1, "Company", "companyname", true, d.GetRootName());
            d.SetNodeInfo(2, "Rate", "companyrate", true, "companyname");
            d.SetNodeInfo(2, "Invoice#", "Invoice", false, "companyname");
            d.SetNodeInfo(3, "Service", "services", true, "Invoice");

            try
            {
                // A load error shows as an error page, not as a partly filled or empty tree.
                d.LoadFromDataTable(tvTest);
            }
            catch (Exception ex)
            {
                throw new HttpException(500, "Table_1 could not be loaded as a tree.", ex);
            }
        }
    }

    struct NodeInfo
    {
        public int NodeDepth;
        public string DisplayName;
        public string ColumnName;
        public bool DisplayNode;
        public string ParentColumn;
    }
}
