/*
 * Posts a child's book-reading records in one request to "child/{userId}/readBook". Records are
 * sorted by startedAt ascending, each passed through Copy(), and wrapped as {"results":[...]}. The
 * JSON is indented and leaves out null-valued fields. The reply body is ignored, and callback runs
 * with no arguments.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Calrorio.DataConnection.API
{

    internal class ReadBookEndpoint : IMultipleSendEndpoint<BookReadingData>
    {
        public void SendData(Action callback, ErrorMessage errorCallback, BookReadingData[] bookReadingData, string userId)
        {
            try
            {
                var result = new SendResult()
                {
                    results = bookReadingData.OrderBy(data => data.startedAt).Select(data => data.Copy()).ToArray()
                };
                var json = JsonConvert.SerializeObject(result,
                    Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = json,
                    path = $"child/{userId}/readBook",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = errorCallback
                });
            }
            catch (Exception e)
            {
                // A null array makes OrderBy throw ArgumentNullException. It is reported here as
                // DESERIALIZATION_FAILED, and no request is sent.
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }

        class SendResult
        {
            public BookReadingData[] results;
        }
    }
}
