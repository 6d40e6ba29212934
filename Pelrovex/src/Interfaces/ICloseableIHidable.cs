namespace Pelrovex.Interfaces
{
    /// <summary>
    /// Форма, которую можно и скрыть, и закрыть.
    /// </summary>
    public interface ICloseableIHidable : ICloseable, IHideable
    {
    }
}
