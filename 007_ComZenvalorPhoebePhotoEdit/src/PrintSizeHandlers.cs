/*
 * Declares callback signatures receiving a sender, a list of CropPhoto items, or a
 * FManager.PaperType value.
 */
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public delegate void ModifyInchHandler(object sender);

    public delegate void DeleteCropPhotosHandler(System.Collections.Generic.List<CropPhoto> photos);

    public delegate void ChangePaperTypeHander(FManager.PaperType type);
}
