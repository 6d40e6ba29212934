/*
 * Data shapes for the update service: the configuration with its version, download permission and
 * per-platform links, plus the command body that raises the download counter.
 */
namespace Pelrovex.Updater
{
    public class IncreaseDownloadCounterCommand
    {
        public string Version { get; set; }
    }

    public class Link42ConfigurationDto
    {
        public Guid Id { get; set; }

        public string Version { get; set; }

        public List<Link42ConfigurationBitDepthDto> BitDepths { get; set; }

        public bool AllowDownload { get; set; }
    }

    public class Link42ConfigurationBitDepthDto
    {
        public LinkAppType LinkAppType { get; set; }

        public BitDepth BitDepth { get; set; }

        public string DownloadLink { get; set; }
    }
}
