// Stand-in for the stock service (the program's HTTP backend in server mode): starts the in-memory server.
// dotnet run --project stubs/StockService -- --urls http://127.0.0.1:8888
namespace StockService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--urls");
            string url = at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:8888";
            using var server = new StockServer(url);
            server.Start();
            Console.WriteLine("Stock service stand-in listening on " + url + StockServer.BasePath);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
