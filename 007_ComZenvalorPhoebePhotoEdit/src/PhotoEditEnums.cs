using System;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// What EditPhotoWindow updates when it lays out the crop image and the slider.
    /// </summary>
    public enum OperateType
    {
        DEFAULT,
        UPDATE_SIZE,
        UPDATE_RATIOIMAGETORECT,
        UPDATE_ALL,
        UPDATE_SCALE
    }

    /// <summary>
    /// Tabs of the size list: tab 0 holds all sizes, the others sit one above PhotoSize.
    /// </summary>
    public enum InchTabItemIndex
    {
        AllSize = 0,
        SixInch = 1,
        FullSixInch = 2,
        SevenInch = 3,
        EightInch = 4,
        TenInch = 5
    }

    /// <summary>
    /// Whether a print photo is deleted or its task is stopped.
    /// </summary>
    public enum DeletePhotoOrTerminateTask
    {
        DeletePhoto,
        TerminateTask
    }

    /// <summary>
    /// Paper material choice of a print list, kept as bits 2-3 of PrintListParam:
    /// 0 glossy for all sizes, 1 matte for all sizes, 2 each size its own.
    /// </summary>
    public enum PaperMeterialRadioSet
    {
        GUANGMIAN = 0,
        RONGMAIN = 1,
        DEPENDING = 2
    }
}
