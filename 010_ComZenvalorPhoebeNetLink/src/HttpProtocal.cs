/*
 * Sends one request and reports the outcome through its Callback. Send builds the body as an
 * ordered list of parts, each either bytes or a file path, from one of three sources: raw post
 * bytes, multipart fields and files, or URL-encoded fields. It sums their sizes for ContentLength,
 * streams them with send progress, and reads the reply into memory or into ResponseFile by way of
 * a .part file, with receive progress. Every failure inside Send becomes a null result with an
 * error code, and Transport turns that result, or any thrown exception, into one error call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.NetLink
{
    /// <summary>
    /// The HTTP transport (HttpWebRequest). A network failure of a transfer (upload or file download)
    /// is reported as Error_None, the "try again" signal ThreadsManager waits on; any other request
    /// gets ECH_BUSSINESS. HTTP errors never reach the caller as a reply.
    /// </summary>
    public class HttpProtocal : Protocal
    {
        /// <summary>
        /// 60 000 ms, used both as the connect-and-response timeout and as the timeout for each
        /// read or write on the streams.
        /// </summary>
        private const int s_nTimeout = 60000;
        /// <summary>
        /// 32 KiB, the chunk size for reading files into the request and reading the reply from the
        /// network, and so the step between progress reports.
        /// </summary>
        private const int s_nBufferSize = 32768;

        public override void Transport(Guid guid, RequestData requestData, Callback callback)
        {
            // Send sets an error code on every path that returns null, so the error call always
            // carries the reason.
            ErrorCode errorCode = ErrorCode.RET_OK;
            ResponseData responseData = null;
            try
            {
                responseData = Send(guid, requestData, callback, out errorCode);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("HttpProtocal.Transport: " + ex.Message, true);
                // An exception that escapes Send is reported as a data-processing error, whatever
                // its cause.
                errorCode = ErrorCode.Err_DataProcessError;
            }
            // The terminal call is made outside the try: one response or one error, never both.
            if (responseData != null)
            {
                callback.ExecuteResponseDelegate(guid, responseData);
            }
            else
            {
                callback.ExecuteErrorDelegate(guid, errorCode, requestData);
            }
        }

        private static bool IsTransfer(TransType transType)
        {
            return transType == TransType.UploadFile
                || transType == TransType.InitMultiUpload
                || transType == TransType.DoMultiUpload
                || transType == TransType.CompleteMultiUpload
                || transType == TransType.InitMultiUploadBase64
                || transType == TransType.DoMultiUploadBase64
                || transType == TransType.CompleteMultiUploadBase64
                || transType == TransType.Download;
        }

        private static ErrorCode NetworkError(RequestData requestData)
        {
            // Example: a dropped connection during a Download gives Error_None, while the same
            // failure on a plain API call gives ECH_BUSSINESS.
            return IsTransfer(requestData.TransportType) ? ErrorCode.Error_None : ErrorCode.ECH_BUSSINESS;
        }

        private static ErrorCode HttpStatusError(HttpStatusCode status)
        {
            // Only 404, 410, 403 and 401 get codes of their own; any other status, 500 or 503
            // included, becomes Err_DataProcessError.
            if (status == HttpStatusCode.NotFound)
            {
                return ErrorCode.NotFound;
            }
            if (status == HttpStatusCode.Gone)
            {
                return ErrorCode.JsUrlOverdue;
            }
            if (status == HttpStatusCode.Forbidden || status == HttpStatusCode.Unauthorized)
            {
                return ErrorCode.AccessDenied;
            }
            return ErrorCode.Err_DataProcessError;
        }

        private static bool IsDiskFull(IOException ex)
        {
            // ERROR_DISK_FULL, ERROR_HANDLE_DISK_FULL
            int nCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & 0xFFFF;
            // The low 16 bits of the HRESULT hold the Win32 code, so for example 0x80070070 masks
            // to 0x70.
            return nCode == 0x70 || nCode == 0x27;
        }

        private ResponseData Send(Guid guid, RequestData requestData, Callback callback, out ErrorCode errorCode)
        {
            errorCode = ErrorCode.RET_OK;
            HttpHead head = requestData.httpHead;
            // Without a host there is no URL to build, so the request fails as NotFound before
            // anything is sent.
            if (string.IsNullOrEmpty(head.HTTPHost))
            {
                errorCode = ErrorCode.NotFound;
                return null;
            }

            // The body is built anew on every try, so a re-queued request sends it again.
            List<byte[]> parts = new List<byte[]>();
            // Runs parallel to parts. At each index either parts holds bytes and files holds null,
            // or parts holds null and files holds the path of a file to stream from disk.
            List<string> files = new List<string>();
            string sContentType = head.HTTPContentType;
            // Raw bytes take precedence over fields and files, and the three kinds of body never
            // mix in one request.
            if (requestData.PostDataArray != null)
            {
                parts.Add(requestData.PostDataArray);
                files.Add(null);
            }
            else if (requestData.PostFiles.Count > 0 || (sContentType != null && sContentType.StartsWith("multipart/form-data")))
            {
                // A fresh random boundary is made on each try, and the header's own content type
                // is replaced so that its boundary matches the body.
                string sBoundary = "----PhoebeBoundary" + Guid.NewGuid().ToString("N");
                sContentType = "multipart/form-data; boundary=" + sBoundary;
                foreach (KeyValuePair<string, string> field in requestData.PostFields)
                {
                    parts.Add(Encoding.UTF8.GetBytes("--" + sBoundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n"));
                    files.Add(null);
                }
                foreach (KeyValuePair<string, string> file in requestData.PostFiles)
                {
                    // A file that is missing now fails the whole request before any connection is
                    // opened.
                    if (!File.Exists(file.Value))
                    {
                        errorCode = ErrorCode.NotFound;
                        return null;
                    }
                    // Each file adds three entries: its part header, a null placeholder whose path
                    // is streamed from disk, and the closing CRLF.
                    parts.Add(Encoding.UTF8.GetBytes("--" + sBoundary + "\r\nContent-Disposition: form-data; name=\"" + file.Key + "\"; filename=\"" + Path.GetFileName(file.Value) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n"));
                    files.Add(null);
                    parts.Add(null);
                    files.Add(file.Value);
                    parts.Add(Encoding.UTF8.GetBytes("\r\n"));
                    files.Add(null);
                }
                parts.Add(Encoding.UTF8.GetBytes("--" + sBoundary + "--\r\n"));
                files.Add(null);
            }
            else if (requestData.PostFields.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> field in requestData.PostFields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    // Null values are sent as empty, and keys and values are percent-encoded; for
                    // example a&b=c becomes a%26b%3Dc.
                    sb.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value == null ? "" : field.Value));
                }
                parts.Add(Encoding.UTF8.GetBytes(sb.ToString()));
                files.Add(null);
                // A multipart type left in the header would not match an encoded body, so it is
                // replaced as well.
                if (sContentType == null || sContentType.StartsWith("multipart"))
                {
                    sContentType = "application/x-www-form-urlencoded";
                }
            }

            string sMethod = head.HTTPMethod;
            if (string.IsNullOrEmpty(sMethod))
            {
                // Without a given method, a request with a body is sent as POST and one without a
                // body as GET.
                sMethod = parts.Count > 0 ? "POST" : "GET";
            }
            if (sMethod == "GET")
            {
                // An explicit GET sends no body even when one was built.
                parts.Clear();
                files.Clear();
            }

            long nTotal = 0;
            for (int i = 0; i < parts.Count; i++)
            {
                if (files[i] != null)
                {
                    // File sizes are read from disk, so ContentLength is known before the first
                    // byte is sent. Example: 120 bytes of fields, 180 bytes of headers and
                    // boundaries and a 2 000 000-byte file give 2 000 300.
                    nTotal += new FileInfo(files[i]).Length;
                }
                else
                {
                    nTotal += parts[i].Length;
                }
            }

            HttpWebRequest request;
            try
            {
                // A host that can't be turned into a request URL is reported as NotFound.
                request = (HttpWebRequest)WebRequest.Create(NetLinkManager.GetRequestUrl(head.HTTPHost));
            }
            catch (Exception)
            {
                errorCode = ErrorCode.NotFound;
                return null;
            }
            request.Method = sMethod;
            request.Timeout = s_nTimeout;
            request.ReadWriteTimeout = s_nTimeout;
            // The connection is not kept open after the request.
            request.KeepAlive = false;
            Proxy.Apply(request);

            HttpWebResponse response = null;
            try
            {
                if (parts.Count > 0)
                {
                    request.ContentType = sContentType;
                    request.ContentLength = nTotal;
                    // With write buffering off and ContentLength set, the body goes straight to
                    // the network. A large file is then not held in memory, and the progress
                    // reports follow the actual sending.
                    request.AllowWriteStreamBuffering = false;
                    long nSent = 0;
                    using (Stream reqStream = request.GetRequestStream())
                    {
                        byte[] buffer = new byte[s_nBufferSize];
                        for (int i = 0; i < parts.Count; i++)
                        {
                            if (files[i] == null)
                            {
                                reqStream.Write(parts[i], 0, parts[i].Length);
                                nSent += parts[i].Length;
                                // Progress is reported after each bytes part and after each file
                                // chunk, as bytes sent against the total.
                                callback.ExecuteSendDelegate(guid, nSent, nTotal);
                                continue;
                            }
                            FileStream fs;
                            try
                            {
                                fs = new FileStream(files[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                            }
                            catch (FileNotFoundException)
                            {
                                // A file deleted since the earlier check is NotFound; any other
                                // failure to open it is IOError.
                                errorCode = ErrorCode.NotFound;
                                return null;
                            }
                            catch (Exception)
                            {
                                errorCode = ErrorCode.IOError;
                                return null;
                            }
                            using (fs)
                            {
                                int nRead;
                                while ((nRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    reqStream.Write(buffer, 0, nRead);
                                    nSent += nRead;
                                    callback.ExecuteSendDelegate(guid, nSent, nTotal);
                                }
                            }
                        }
                    }
                }
                // GetResponse throws a WebException for non-success statuses, which is handled
                // below.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // A reply that carries a status maps through HttpStatusError. No reply at all, as
                // on a refused connection or a timeout, is a network error.
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                if (errorResponse != null)
                {
                    errorCode = HttpStatusError(errorResponse.StatusCode);
                    errorResponse.Close();
                }
                else
                {
                    errorCode = NetworkError(requestData);
                }
                return null;
            }
            catch (IOException)
            {
                errorCode = NetworkError(requestData);
                return null;
            }

            using (response)
            {
                ResponseData responseData = new ResponseData();
                responseData.DataRequestToResponse = requestData.DataRequestToResponse;
                responseData.httpHead.HTTPHost = head.HTTPHost;
                responseData.httpHead.HTTPMethod = sMethod;
                responseData.httpHead.HTTPContentType = response.ContentType;
                responseData.httpHead.ContentEncoding = response.ContentEncoding;
                // ContentLength is -1 when the server sends no length; progress then reports -1 as
                // the total, and the short-body check below is skipped.
                long nLength = response.ContentLength;
                long nReceived = 0;
                Stream output;
                string sTempFile = null;
                if (requestData.ResponseUsingFile)
                {
                    try
                    {
                        string sDir = Path.GetDirectoryName(Path.GetFullPath(requestData.ResponseFile));
                        if (!Directory.Exists(sDir))
                        {
                            Directory.CreateDirectory(sDir);
                        }
                        // The body is written to ResponseFile plus .part and renamed only on
                        // success, so a failed download never leaves a partial file under the real
                        // name.
                        sTempFile = requestData.ResponseFile + ".part";
                        output = new FileStream(sTempFile, FileMode.Create, FileAccess.Write);
                    }
                    catch (IOException ex)
                    {
                        errorCode = IsDiskFull(ex) ? ErrorCode.Error_DiskFullSpace : ErrorCode.IOError;
                        return null;
                    }
                    catch (Exception)
                    {
                        // Any failure here that is not an IOException, such as an
                        // UnauthorizedAccessException, is reported as AccessDenied.
                        errorCode = ErrorCode.AccessDenied;
                        return null;
                    }
                }
                else
                {
                    output = new MemoryStream();
                }

                bool bOk = false;
                try
                {
                    using (Stream respStream = response.GetResponseStream())
                    {
                        byte[] buffer = new byte[s_nBufferSize];
                        while (true)
                        {
                            int nRead;
                            try
                            {
                                // A read that fails partway through the body is a network error,
                                // so a failed download reports the transfer code.
                                nRead = respStream.Read(buffer, 0, buffer.Length);
                            }
                            catch (IOException)
                            {
                                errorCode = NetworkError(requestData);
                                return null;
                            }
                            catch (WebException)
                            {
                                errorCode = NetworkError(requestData);
                                return null;
                            }
                            if (nRead <= 0)
                            {
                                break;
                            }
                            try
                            {
                                output.Write(buffer, 0, nRead);
                            }
                            catch (IOException ex)
                            {
                                // A full disk gets its own code; other write failures are IOError.
                                errorCode = IsDiskFull(ex) ? ErrorCode.Error_DiskFullSpace : ErrorCode.IOError;
                                return null;
                            }
                            nReceived += nRead;
                            callback.ExecuteRevDelegate(guid, nReceived, nLength);
                        }
                    }
                    // Example: a stated length of 1 000 000 with 600 000 bytes received ends on a
                    // zero-byte read and then fails here.
                    if (nLength >= 0 && nReceived < nLength)
                    {
                        // The connection ended before the whole body came.
                        errorCode = NetworkError(requestData);
                        return null;
                    }
                    bOk = true;
                }
                finally
                {
                    // Runs on every path, the early returns above included: the output is always
                    // closed, and the .part file is deleted whenever the body was not read in
                    // full.
                    output.Close();
                    if (!bOk && sTempFile != null)
                    {
                        try
                        {
                            File.Delete(sTempFile);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (sTempFile != null)
                {
                    try
                    {
                        // An older ResponseFile is replaced, and a failure to delete or move it is
                        // reported as IOError.
                        if (File.Exists(requestData.ResponseFile))
                        {
                            File.Delete(requestData.ResponseFile);
                        }
                        File.Move(sTempFile, requestData.ResponseFile);
                    }
                    catch (Exception)
                    {
                        errorCode = ErrorCode.IOError;
                        return null;
                    }
                    responseData.ResponseDataFile = requestData.ResponseFile;
                }
                else
                {
                    // MemoryStream.ToArray still works after the stream was closed in the finally
                    // block above.
                    responseData.ResponseDataArray = ((MemoryStream)output).ToArray();
                }
                return responseData;
            }
        }
    }
}
