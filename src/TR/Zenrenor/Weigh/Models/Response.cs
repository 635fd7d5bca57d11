/*
 * Response envelopes that share code and message. ResponseData holds data as raw text, and
 * ResponseDataGeneric types it as T, matching the code, message and data JSON that the DAOs build.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Response
    {
        public int code { get; set; }

        public string? message { get; set; }
    }

    public class ResponseData
    {
        public int code { get; set; }

        public string? message { get; set; }
        public string? data { get; set; }
    }

    public class ResponseDataGeneric<T>
    {
        public int code { get; set; }

        public string? message { get; set; }
        public T? data { get; set; }
    }
}
