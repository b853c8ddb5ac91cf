/*
 * Posts JSON-serialized arguments to BaseUrl plus a call name and decodes the reply into a
 * ServiceResult envelope; Call lets every error propagate, while CallData turns failures into a
 * log entry and default(T).
 */
using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Torvavan.TradeEngine.Model;

namespace Torvavan.Common
{
    /// <summary>
    /// 平台服务端的客户端：JSON 以 POST 发到 ServiceUrl + 调用名
    /// </summary>
    public static class ServiceClient
    {
        /// <summary>
        /// 服务端地址，取 appSetting ServiceUrl
        /// </summary>
        public static string BaseUrl { get; set; } = ConfigurationManager.AppSettings["ServiceUrl"];

        public static ServiceResult<T> Call<T>(string name, object args)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The URL is plain concatenation, so BaseUrl must already end with any separator
                // the name needs; UploadString sends a POST and throws on HTTP or network errors.
                string json = client.UploadString(BaseUrl + name, JsonConvert.SerializeObject(args));
                return JsonConvert.DeserializeObject<ServiceResult<T>>(json);
            }
        }

        /// <summary>
        /// 调用并取 Data；失败或出错时记日志，返回 default
        /// </summary>
        public static T CallData<T>(string name, object args)
        {
            try
            {
                var result = Call<T>(name, args);
                if (result.Success)
                {
                    return result.Data;
                }
                Logger.Error(name, new Exception(result.Msg));
            }
            catch (Exception ex)
            {
                Logger.Error(name, ex);
            }
            // For the list and object types used here, default(T) is null, so callers test for
            // null to detect a failed call.
            return default(T);
        }
    }
}
