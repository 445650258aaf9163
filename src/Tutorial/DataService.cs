/*
 * Fetches a URI over HTTP with HttpWebRequest and returns the body in one of two forms: JSON text
 * parsed by Json.NET into an untyped object, or the raw bytes. Both methods catch every exception
 * and return null instead, so a null result can mean a network error, a bad status, unreadable
 * content or a parse failure, and callers must check for it. Because of ConfigureAwait(false), the
 * code after the awaited response may run on a thread-pool thread rather than the caller's thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Tutorial.Tutorial
{
    /// <summary>
    /// ウェブサービス経由でデータにアクセスするクラス。
    /// HttpWebRequest および HttpWebResponse を使用してサービスを呼び出します。
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// web サービスから Json データを取得し、Json.Net でデシリアライズします。
        /// </summary>
        /// <param name="queryString">取得するデータ フィードの URI です。</param>
        /// <returns>デシリアライズしたオブジェクトです。失敗時は null です。</returns>
        public static async Task<object> GetDataFromServiceAsync(string queryString)
        {
            // Stays null unless the request, the read and the parse all succeed; the inner and
            // outer catch blocks both leave it null.
            object data = null;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(queryString);
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            try
                            {
                                // The whole body is read synchronously after the async response
                                // arrives. StreamReader's default decoding is UTF-8 with
                                // byte-order-mark detection.
                                string locationsJSONText = streamReader.ReadToEnd();
                                // With no target type, Json.NET returns JObject or JArray tokens
                                // for objects and arrays, or a primitive for a bare value. A
                                // literal null body also yields null.
                                data = JsonConvert.DeserializeObject(locationsJSONText);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return data;
        }

        public static async Task<byte[]> GetBinaryFromServiceAsync(string queryString)
        {
            // Null is returned on any failure, on a Content-Length of exactly 0 (neither branch
            // runs), or when the stream ends before the announced length.
            byte[] readData = null;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(queryString);
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                {
                    // ContentLength is -1 when the response has no Content-Length header. That
                    // case is handled by the copy-to-end branch below.
                    var contentLength = response.ContentLength;
                    if (contentLength > 0)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            try
                            {
                                // A failed allocation for a very large announced length leaves
                                // readData null, which skips the read loop.
                                readData = new byte[contentLength];
                            }
                            catch (Exception)
                            {
                                readData = null;
                            }
                            if (readData != null)
                            {
                                try
                                {
                                    int offset = 0;
                                    // Read may return fewer bytes than requested, so the loop
                                    // continues until the buffer is full. For example,
                                    // Content-Length 10000 might arrive as 4096 + 4096 + 1808,
                                    // leaving offset at 10000.
                                    while (offset < (int)contentLength)
                                    {
                                        int read = stream.Read(readData, offset, (int)contentLength - offset);
                                        // If the stream ends early, the partial buffer is
                                        // discarded and the method returns null rather than a
                                        // truncated array.
                                        if (read <= 0)
                                        {
                                            readData = null;
                                            break;
                                        }
                                        offset += read;
                                    }
                                }
                                catch (Exception)
                                {
                                    readData = null;
                                }
                            }
                        }
                    }
                    else if (contentLength < 0)
                    {
                        // 長さの無い応答（chunked など）は最後まで読む
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                // This copies until the stream ends, so an empty body gives an
                                // empty array, not null. Exceptions here are caught only by the
                                // outer catch.
                                stream.CopyTo(memoryStream);
                                readData = memoryStream.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return readData;
        }
    }
}
