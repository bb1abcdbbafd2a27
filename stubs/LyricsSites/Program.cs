// Stands in for the lyrics sites (PhoneLyrics, AZLyrics, SongLyrics) and the suggest service.
namespace LyricsSites
{
    /// <summary>Runs the sites on the port given as the first argument until killed.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port) || port is < 1 or > 65535)
            {
                Console.Error.WriteLine("usage: LyricsSites PORT");
                return 2;
            }
            using var server = new SitesServer(port) { Log = line => Console.Error.WriteLine(line) };
            Console.WriteLine($"LyricsSites listening on {server.BaseUrl}/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
