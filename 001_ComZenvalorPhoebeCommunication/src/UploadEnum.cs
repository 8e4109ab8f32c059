/*
 * Declares callbacks for anonymous and print photo uploads, which receive the request Guid, the
 * server result and UploadPhotoArgs, plus progress and log callbacks.
 */
using System;

namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void AnonymityUploadPhotoCallBack(Guid guid, ServerAPI.AnonymousUploadPhotosResult anonyUploadPhotoResult, UploadPhotoArgs args);

    public delegate void PrintUploadPhotoCallBack(Guid GID, ServerAPI.UploadPhotosResult uploadPhotoResult, UploadPhotoArgs args);

    public delegate void ProgressEventHandler(int percentFinished);
    public delegate void AddLogEventHandler(string text);
}
