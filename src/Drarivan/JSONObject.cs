using System.Collections.Generic;

namespace Drarivan
{
    /// <summary>
    /// A JSON object node of a parsed tree: keys to values that are strings, numbers, bools, null,
    /// List&lt;object&gt; or further objects (the shape PureObjectWrapper reads).
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
    }
}
