namespace Drarivan
{
    /// <summary>
    /// Cursor over a parsed JSON tree (Dictionary&lt;string, object&gt; / List&lt;object&gt;).
    /// DeserializationRoot is the implementation; its Push calls return this type for chaining.
    /// </summary>
    public interface IDeserializationRoot
    {
    }
}
