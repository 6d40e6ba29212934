/*
 * Envelope for service replies: success flag, payload, message, optional code.
 */
namespace Pelrovex.Updater
{
    public class ResponseResultDto<T>
    {
        public bool Success { get; set; }

        public T Data { get; set; }

        public string Message { get; set; }

        public int? Code { get; set; }
    }
}
