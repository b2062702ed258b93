using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Web.UI.WebControls;

namespace Test
{
    /// <summary>
    /// Builds a TreeView from one table by walking NodeInfo entries that name a column and the
    /// column it hangs under.
    /// </summary>
    public class DBTreeLoad
    {
        #region (-) Members (-)

        List<NodeInfo> Nodes = new List<NodeInfo>();

        #endregion

        #region (-) Properties (-)

       DataTable mtbl;
       string TableName;

        #endregion

        #region (-) Constructor/Destructor (-)

        public DBTreeLoad()
        {
            // The root entry must be Nodes[0] so every path starts at the "Menu" node.
            AddRootNode();
        }


        void AddRootNode()
        {
            NodeInfo fnode;
            fnode.NodeDepth = 0;
            fnode.DisplayName = GetRootValue();
            fnode.DisplayNode = true;
            fnode.ColumnName = GetRootName();
            // An empty ParentColumn marks the root and stops the walk in GetValuePath.
            fnode.ParentColumn = "";            

            Nodes.Add(fnode);

        }

        /// <summary>
        /// Constructor, setup NodeInfo - root node
        /// </summary>
        /// <param name="tableName">Name of table to select from</param>
        public DBTreeLoad(string tableName)
        {
            AddRootNode();
            TableName = tableName;

        }

        #endregion


        #region (-) Override (-)

        public string GetRootName()
        {
            return "menu";
        }

        public string GetRootValue()
        {
            return "Menu";
        }

        #endregion

        #region (-) Methods (-)

        /// <summary>
        /// Set the information used to create a specific tree node
        /// </summary>
        /// <param name="nodeDepth">Unique id used to preserve hierarchy</param>
        /// <param name="displayName">Value to display in node text</param>
        /// <param name="columnName">Data source column name</param>
        /// <param name="displayNode">Display this column, or middle man?</param>
        /// <param name="parentColumn">Reference to child columns</param>
        public void SetNodeInfo(int nodeDepth, string displayName, string columnName, bool displayNode, string parentColumn)
        {
            NodeInfo fnode;
            fnode.NodeDepth = nodeDepth;
            fnode.DisplayNode = displayNode;
            fnode.DisplayName = displayName;
            fnode.ColumnName = columnName;
            fnode.ParentColumn = parentColumn;            

            Nodes.Add(fnode);
        }

        /// <summary>
        /// Populates Treeview with NodeInfo objects in NodeInfo collection List<NodeInfo>
        /// </summary>
        /// <param name="tv">TreeView control to populate</param>
        public void LoadFromDataTable(TreeView tv)
        {
            DataAccess d = new DataAccess();            
            // The root value is selected as an extra first column so every row holds the root
            // text under the root's column; "]" is doubled so the table name stays inside its
            // brackets.
            string sql = "select '" + GetRootValue() + "' as " + GetRootName() + ", * from [" + TableName.Replace("]", "]]") + "]";
            string where = "";
            string valuePath = "";
            TreeNode node = new TreeNode();

            mtbl = d.ExecuteSelectStatement(sql, where);

            // An empty table gives a tree with just the root.
            node.Text = GetRootValue();
            tv.Nodes.Add(node);

            for (int i = 0; i < mtbl.Rows.Count; i++)
            {
                for (int j = 0; j < Nodes.Count; j++)
                {
                    // Path of ancestors for row i, entry j, e.g. "/Menu/Acme/Company".
                    valuePath = GetValuePath(i, j);

                    //is the node already in the tree?
                    valuePath = valuePath + "/" + mtbl.Rows[i][Nodes[j].ColumnName].ToString();

                    // The leading "/" is dropped because FindNode paths start at the top node's
                    // value.
                    if (tv.FindNode(valuePath.Remove(0, 1)) == null)
                    {
                        //navigate to parent node
                        string parent = valuePath.Substring(0, valuePath.LastIndexOf("/"));

                        //find parent node object
                        TreeNode parentNode = tv.FindNode(parent.Remove(0, 1));

                        //if the parent isn't there, add it first
                        if (parentNode == null)
                        {
                            // A missing parent is taken to be the last path segment, and its own
                            // parent must already exist, otherwise this throws.
                            parentNode = new TreeNode(parent.Substring(parent.LastIndexOf("/") + 1));
                            parent = parent.Substring(0, parent.LastIndexOf("/"));
                            //get parent's parent -> add parent
                            tv.FindNode(parent.Remove(0, 1)).ChildNodes.Add(parentNode);
                        }

                        //then add the node
                        if (!mtbl.Rows[i][Nodes[j].ColumnName].ToString().Equals(""))
                        {
                            node = new TreeNode();
                            node.Text = mtbl.Rows[i][Nodes[j].ColumnName].ToString();                                
                            parentNode.ChildNodes.Add(node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from entry j up through ParentColumn links, prepending each parent's value, plus
        /// its DisplayName when DisplayNode is true.
        /// </summary>
        private string GetValuePath(int i, int j)
        {
            string valuePath = "";
            int parentIndex = j;
            string parent = Nodes[parentIndex].ParentColumn;

            while (parent != "")
            {
                if (!Nodes[parentIndex].DisplayNode)                
                    valuePath = "/" + mtbl.Rows[i][Nodes[parentIndex].ParentColumn].ToString() + valuePath;
                else                
                    valuePath = "/" + mtbl.Rows[i][Nodes[parentIndex].ParentColumn].ToString() + "/" + Nodes[parentIndex].DisplayName + valuePath;                
                
                // The walk stops at a column no entry names, or at the root whose ParentColumn is
                // empty.
                parentIndex = FindParentIndex(Nodes[parentIndex].ParentColumn);
                if (parentIndex == -1) break;
                parent = Nodes[parentIndex].ParentColumn;
                if (parent.Equals("")) break;
            }

            return valuePath;
        }

        /// <summary>
        /// Returns the first entry whose ColumnName matches, or -1 when none does.
        /// </summary>
        private int FindParentIndex(string parent)
        {
            int index = -1;

            for (int i = 0;i < Nodes.Count;i++)
            {
                if (Nodes[i].ColumnName.Equals(parent))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }


        #endregion
    }
}
