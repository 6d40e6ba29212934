/*
 * Holds the outcome of a download: size, saved path, time taken and number of parallel parts.
 */
namespace Pelrovex.Updater
{
    public class DownloadResult
    {
        public long Size { get; set; }

        public string FilePath { get; set; }

        public TimeSpan TimeTaken { get; set; }

        public int ParallelDownloads { get; set; }
    }
}
