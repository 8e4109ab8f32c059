/*
 * Maps InchTabItemIndex to PhotoSize and back by an offset of one, so tab value n corresponds to
 * size value n - 1 (tab 1 to size 0).
 */
#region Using directives

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

#endregion

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    class PhotoSizeandTabIndexConvert
    {
        #region Public Members
        public static PhotoSize GetPhotoSize(InchTabItemIndex index)
        {
            return (PhotoSize)((int)index - 1);
        }

        public static InchTabItemIndex GetTabIndex(PhotoSize size)
        {
            return (InchTabItemIndex)((int)size + 1);
        }

        #endregion
    }
}
