namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Разрядность приложения 1С: 0 - 32х битное, 1 - 64х битное
    /// </summary>
    public enum ApplicationBitDepthEnum
    {
        X86 = 0,
        X64 = 1
    }
}
