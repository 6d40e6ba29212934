namespace Pelrovex.Updater
{
    /// <summary>
    /// Описание потенциальной разрядности свойства (exe, платформы...)
    /// </summary>
    public enum BitDepth
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        X86 = 1,
        X64 = 2
    }
}
