using System.Collections.Generic;

namespace Drarivan
{
    /// <summary>
    /// A model that can check itself; Validate throws when the model is not consistent.
    /// </summary>
    public interface IValidatable
    {
        void Validate();
    }

    /// <summary>
    /// A model whose children are validated after it (ValidationContext.Validate).
    /// </summary>
    public interface IHasValidatables
    {
        IEnumerable<IValidatable> validatables { get; }
    }
}
