// Stand-in for the host platform: when a dependency rule runs.
namespace Kingdee.BOS.Core.DependencyRules
{
    public enum RaiseEventType
    {
        FieldChanged = 0,
        /// <summary>Any field of the entity changed.</summary>
        EntityChanged = 1,
        /// <summary>One of the rule's fields changed.</summary>
        ValueChanged = 2,
        /// <summary>A value's change (the stand-in runs such rules as FieldChanged ones).</summary>
        OnPropertyChanged = FieldChanged
    }
}
