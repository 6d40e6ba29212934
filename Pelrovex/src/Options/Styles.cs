namespace Pelrovex.Options
{
    /// <summary>
    /// Цвета текста в списке баз (секция Styles в appsettings.json), строки для BrushConverter
    /// </summary>
    public class Styles
    {
        public string DbIsInTomb { get; set; }

        public string DbIsInProcessingColor { get; set; }

        public string DbIsLockedColor { get; set; }

        public string DefaultPublishTextColor { get; set; }
    }
}
