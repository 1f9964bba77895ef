/*
 * Event argument types for requests to edit a tree node's data or to insert data into a list;
 * handlers can replace the data and set NeedRefreshTreeView to pass a result back.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace IxneRa;

public class NeedEditNodeDataEventArgs : EventArgs
{
    public object? DataToEdit { get; set; }
    public TreeNode Node { get; }
    public int Index { get; }
    public bool NeedRefreshTreeView { get; set; } = false;
    public bool IsPropNode { get; set; } = true;
    /// <summary>
    /// Index stays -1 when the caller passes none.
    /// </summary>
    public NeedEditNodeDataEventArgs(object? data, TreeNode node, bool isPropNode, int index = -1)
    {
        DataToEdit = data;
        Node = node;
        // Overwrites the true initializer, so the constructor argument alone decides IsPropNode.
        IsPropNode = isPropNode;
        Index = index;
    }
}
public class NeedInsertNodeDataEventArgs : EventArgs
{
    public int InsertIndex { get; }
    public object? InsertData { get; set; }
    public IList ListParent { get; }
    public bool NeedRefreshTreeView { get; set; } = false;
    public NeedInsertNodeDataEventArgs(int insertIndex, object? insertData, IList listParent)
    {
        InsertIndex = insertIndex;
        InsertData = insertData;
        ListParent = listParent;
    }
}
