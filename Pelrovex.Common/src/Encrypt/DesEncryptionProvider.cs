namespace Pelrovex.Common.Encrypt
{
    /// <summary>
    /// Провайдер шифрования DES
    /// </summary>
    public class DesEncryptionProvider : IEncryptionProvider
    {
    }
}
