namespace Torvavan.Model
{
    /// <summary>
    /// 服务端消息
    /// </summary>
    public class JsonMsg
    {
        public string Msg { get; set; }
    }
}
