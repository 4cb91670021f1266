/*
 * Shows a module's DTC response JSON as an expanded tree in a dialog and lets the user copy the
 * raw text. The constructor keeps the JSON string unchanged. OnLoad parses it and passes the root
 * object to the recursive Json2Tree, whose result becomes the single root node. The copy button
 * puts that same string on the clipboard.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElvoVel
{
    public partial class frmDTCResults : Form
    {
        private readonly string json;


        /// <param name="json">Raw json string from module's response</param>
        public frmDTCResults(string json)
        {
            InitializeComponent();
            this.json = json;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Parsing happens on load, so text that is not a JSON object throws here rather than
            // in the constructor.
            JObject jdata = JObject.Parse(json);

            // Clear nodes
            treeDTCResults.Nodes.Clear();

            // Populate nodes
            TreeNode nodes = Json2Tree(jdata);
            nodes.Text = "DTC Results";
            treeDTCResults.Nodes.Add(nodes);
            treeDTCResults.ExpandAll();

            // Scroll root node into view
            if (treeDTCResults.Nodes.Count > 0)
                treeDTCResults.Nodes[0].EnsureVisible();

        }

        /// <summary>
        /// Builds one node per property of obj. Nested objects recurse, arrays get one child per
        /// element, and scalars get a single child holding the value. The returned node's own text
        /// ends up as the last key, which callers overwrite.
        /// </summary>
        private TreeNode Json2Tree(JObject obj)
        {
            TreeNode treeParent = new TreeNode();
            foreach (KeyValuePair<string, JToken> item in obj)
            {
                treeParent.Text = item.Key.ToString();
                TreeNode treeChild = new TreeNode();
                treeChild.Text = item.Key.ToString();
                if (item.Value.Type.ToString() == "Object")
                {
                    JObject dataobj = (JObject)item.Value;
                    treeChild = Json2Tree(dataobj);
                    treeChild.Text = item.Key.ToString();
                    treeParent.Nodes.Add(treeChild);
                }
                else if (item.Value.Type.ToString() == "Array")
                {
                    // The index counts only object and array elements and reaches 0 on the first
                    // increment. Scalars are added as plain value nodes without advancing it. For
                    // "codes": [{..}, 5, {..}] the children are codes[0], "5" and codes[1].
                    int arrayCnt = -1;
                    foreach (JToken jTokenInner in item.Value)
                    {
                        if (jTokenInner.Type.ToString() == "Object")
                        {
                            TreeNode subTreeChild = new TreeNode();
                            arrayCnt++;
                            JObject dataobj = (JObject)jTokenInner;
                            subTreeChild = Json2Tree(dataobj);
                            subTreeChild.Text = item.Key.ToString() + "[" + arrayCnt.ToString() + "]";
                            treeChild.Nodes.Add(subTreeChild);
                        }
                        else if (jTokenInner.Type.ToString() == "Array")
                        {
                            arrayCnt++;
                            TreeNode SubTreeChild = new TreeNode();
                            foreach (JToken value in jTokenInner)
                            {
                                // An inner array's node gets its label only inside this loop, so
                                // an empty inner array yields an unlabelled node.
                                SubTreeChild.Text = item.Key.ToString() + "[" + arrayCnt.ToString() + "]";
                                SubTreeChild.Nodes.Add(value.ToString());
                            }
                            treeChild.Nodes.Add(SubTreeChild);
                        }
                        else
                            treeChild.Nodes.Add(jTokenInner.ToString());
                    }
                    treeParent.Nodes.Add(treeChild);
                }
                else
                {
                    // A value whose text is empty is shown as N/A, so the leaf is never blank.
                    if (item.Value.ToString() == "")
                        treeChild.Nodes.Add("N/A");
                    else
                        treeChild.Nodes.Add(item.Value.ToString());
                    treeParent.Nodes.Add(treeChild);
                }
            }
            return treeParent;
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(json);
            Helpers.Msg.ShowMessage("JSON copied to clipboard.");
        }
    }
}
