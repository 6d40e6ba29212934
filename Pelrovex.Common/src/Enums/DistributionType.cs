namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Тип дистрибутива платформы 1С
    /// </summary>
    public enum DistributionType
    {
        Stable,
        Alpha
    }
}
