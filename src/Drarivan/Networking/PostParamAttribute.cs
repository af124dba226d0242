/*
 * Marks a field as a POST parameter; the given name is the serialized key, read back through name.
 */
namespace Drarivan.Networking
{
    public class PostParamAttribute : SerializableFieldAttribute, IHasDescriptionAttribute
    {
        public PostParamAttribute(string name) : base(name) { }
        public PostParamAttribute(string name, string description) : base(name, description) { }

        public string name { get { return fieldName; } }
    }
}
