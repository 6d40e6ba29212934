namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Отметка сборки или класса как встроенного, для исключения повторного объявления
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
