namespace TR.Zenrenor.Weigh.Models
{
    /// <summary>
    /// Reply envelope written by the local DAOs; serializes as code and message, read back as Response.
    /// </summary>
    public class Message<T1, T2>
    {
        public T1 code { get; set; }

        public T2 message { get; set; }

        public Message(T1 code, T2 message)
        {
            this.code = code;
            this.message = message;
        }
    }

    /// <summary>
    /// Reply envelope with its payload; serializes as code, message and data.
    /// </summary>
    public class Message<T1, T2, T3> : Message<T1, T2>
    {
        public T3 data { get; set; }

        public Message(T1 code, T2 message, T3 data) : base(code, message)
        {
            this.data = data;
        }
    }
}
