/*
 * Callback type that receives a folder's Guid and returns nothing.
 */
using System;

namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void SelectedFolderItemDelegate(Guid folderGuid);
}
