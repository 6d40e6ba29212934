using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelrovex.Updater
{
    public static class ParallelDownloader
    {
        static ParallelDownloader()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.MaxServicePointIdleTime = 1000;
        }

        public static async Task<DownloadResult> Download(Uri uri, string destinationFolderPath,
            int numberOfParallelDownloads = 0,
            bool validateSSL = default)
        {
            // Get the file name from the URL
            var destinationFilePath = Path.Combine(destinationFolderPath, uri.Segments.Last());
            var result = new DownloadResult
            {
                FilePath = destinationFilePath
            };

            // If the number of parallel downloads is equal to zero, then use the number of processors
            // available.
            if (numberOfParallelDownloads <= 0)
                numberOfParallelDownloads = Environment.ProcessorCount;

            using var client = new HttpClient();

            // Determine how many bytes each download should retrieve
            var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri));
            response.EnsureSuccessStatusCode();
            var contentSize = response.Content.Headers.ContentLength ?? 0;
            // Without a known size the whole file comes in one request with no range
            if (contentSize == 0)
                numberOfParallelDownloads = 1;

            // Prepare existing files for writing if exists
            if (File.Exists(destinationFilePath)) File.Delete(destinationFilePath);

            await using var writeStream = new FileStream(destinationFilePath, FileMode.Append);

            // For each parallel ranged request, download the content and save it to local disk,
            // which will be joined to a single file later.
            var tempFilesDictionary = new ConcurrentDictionary<int, string>();
            var ranges = new List<Range>();
            for (var i = 0; i < numberOfParallelDownloads - 1; i++)
                ranges.Add(new Range
                {
                    Start = i * (contentSize / numberOfParallelDownloads),
                    End = (i + 1) * (contentSize / numberOfParallelDownloads) - 1
                });

            ranges.Add(new Range { Start = ranges.Any() ? ranges.Last().End + 1 : 0, End = contentSize - 1 });

            var startTime = DateTime.Now;
            var completedDownloads = 0;
            try
            {
                Parallel.ForEach(ranges,
                    new ParallelOptions { MaxDegreeOfParallelism = numberOfParallelDownloads },
                    readRange =>
                    {
                        var rangeIndex = ranges.IndexOf(readRange);
                        var handler = new HttpClientHandler();
                        handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        using var httpClient = new HttpClient(handler);
                        var message = new HttpRequestMessage
                        {
                            RequestUri = uri
                        };
                        if (readRange.End >= 0)
                            message.Headers.Range =
                                new System.Net.Http.Headers.RangeHeaderValue(readRange.Start, readRange.End);
                        var response = httpClient.Send(message);
                        // A ranged request must get just its part; the whole body or an error page would corrupt the file
                        if (response.StatusCode != (message.Headers.Range == null ? HttpStatusCode.OK : HttpStatusCode.PartialContent))
                            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}", null, response.StatusCode);
                        var tempFilePath = Path.GetTempFileName();
                        tempFilesDictionary.TryAdd(rangeIndex, tempFilePath);
                        using var tempFileStream = new FileStream(tempFilePath, FileMode.Create,
                            FileAccess.Write,
                            FileShare.Write);
                        response.Content.ReadAsStream().CopyTo(tempFileStream);
                        Interlocked.Increment(ref completedDownloads);
                    });
            }
            catch
            {
                // A failed range leaves neither its temp files nor a partial destination file behind
                foreach (var tempFilePath in tempFilesDictionary.Values)
                    File.Delete(tempFilePath);
                await writeStream.DisposeAsync();
                File.Delete(destinationFilePath);
                throw;
            }

            result.ParallelDownloads = completedDownloads;
            result.TimeTaken = DateTime.Now.Subtract(startTime);

            // For each file on disk, write the file content and delete the original file
            foreach (var pair in tempFilesDictionary.OrderBy(b => b.Key))
            {
                var bytes = await File.ReadAllBytesAsync(pair.Value);
                writeStream.Write(bytes, 0, bytes.Length);
                File.Delete(pair.Value);
            }

            return result;
        }
    }

    public class Range
    {
        public long Start { get; set; }

        public long End { get; set; }
    }
}
