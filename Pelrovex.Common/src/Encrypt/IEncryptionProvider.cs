namespace Pelrovex.Common.Encrypt
{
    /// <summary>
    /// Провайдер шифрования
    /// </summary>
    public interface IEncryptionProvider
    {
    }
}
