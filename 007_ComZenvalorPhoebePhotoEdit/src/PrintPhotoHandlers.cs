/*
 * Declares two callback signatures: one with sender and DelPrintPhotoArgs, one parameterless.
 */
using System.Windows;
using Com.Zenvalor.Phoebe.PhotoEdit;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public delegate void DelPrintPhotoHandler(object sender, DelPrintPhotoArgs e);
    public delegate void PrintCountChangeHandler();
}
