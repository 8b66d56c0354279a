// Replacement for Plugin.FileUploader: a real multipart/form-data POST with HttpClient that
// reports progress, completion (2xx) and errors through events carrying the caller's tag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.FileUploader.Abstractions;

namespace Plugin.FileUploader.Abstractions
{
    public class FilePathItem
    {
        public FilePathItem(string fieldName, string path)
        {
            FieldName = fieldName;
            Path = path;
        }

        public string FieldName { get; }
        public string Path { get; }
    }

    public class FileUploadResponse
    {
        public FileUploadResponse(string message, int statusCode, string tag)
        {
            Message = message;
            StatusCode = statusCode;
            Tag = tag;
        }

        public string Message { get; }
        public int StatusCode { get; }
        public string Tag { get; }
    }

    public class FileUploadProgress
    {
        public FileUploadProgress(long totalBytesSent, long totalLength, string tag)
        {
            TotalBytesSent = totalBytesSent;
            Percentage = totalLength == 0 ? 100 : totalBytesSent * 100.0 / totalLength;
            Tag = tag;
        }

        public long TotalBytesSent { get; }
        public double Percentage { get; }
        public string Tag { get; }
    }
}

namespace Plugin.FileUploader
{
    public class CrossFileUploader
    {
        public static CrossFileUploader Current { get; } = new CrossFileUploader();

        public event EventHandler<FileUploadResponse> FileUploadCompleted;
        public event EventHandler<FileUploadResponse> FileUploadError;
        public event EventHandler<FileUploadProgress> FileUploadProgress;

        public async Task<FileUploadResponse> UploadFileAsync(string url, FilePathItem[] files, string tag,
            IDictionary<string, string> headers = null, IDictionary<string, string> parameters = null, string boundary = null)
        {
            FileUploadResponse response;
            try
            {
                var form = boundary == null ? new MultipartFormDataContent() : new MultipartFormDataContent(boundary);
                foreach (var file in files)
                    form.Add(new ByteArrayContent(File.ReadAllBytes(file.Path)), file.FieldName, Path.GetFileName(file.Path));
                foreach (var parameter in parameters ?? new Dictionary<string, string>())
                    form.Add(new StringContent(parameter.Value), parameter.Key);

                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ProgressContent(await form.ReadAsByteArrayAsync(), form, this, tag) })
                {
                    foreach (var header in headers ?? new Dictionary<string, string>())
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (var reply = await client.SendAsync(request))
                        response = new FileUploadResponse(await reply.Content.ReadAsStringAsync(), (int)reply.StatusCode, tag);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException)
            {
                response = new FileUploadResponse(e.Message, 0, tag);
            }

            if (response.StatusCode >= 200 && response.StatusCode < 300)
                FileUploadCompleted?.Invoke(this, response);
            else
                FileUploadError?.Invoke(this, response);
            return response;
        }

        /// <summary>
        /// Sends the body in chunks and reports each one as it goes out.
        /// </summary>
        class ProgressContent : HttpContent
        {
            readonly byte[] body;
            readonly CrossFileUploader uploader;
            readonly string tag;

            public ProgressContent(byte[] body, HttpContent form, CrossFileUploader uploader, string tag)
            {
                this.body = body;
                this.uploader = uploader;
                this.tag = tag;
                Headers.ContentType = form.Headers.ContentType;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (var sent = 0; sent < body.Length;)
                {
                    var count = Math.Min(16 * 1024, body.Length - sent);
                    await stream.WriteAsync(body, sent, count);
                    sent += count;
                    uploader.FileUploadProgress?.Invoke(uploader, new FileUploadProgress(sent, body.Length, tag));
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = body.Length;
                return true;
            }
        }
    }
}
