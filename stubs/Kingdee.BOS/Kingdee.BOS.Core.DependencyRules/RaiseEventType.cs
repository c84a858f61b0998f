// Stand-in for the host platform: when a dependency rule runs.
namespace Kingdee.BOS.Core.DependencyRules
{
    public enum RaiseEventType
    {
        FieldChanged = 0,
        /// <summary>Any field of the entity changed.</summary>
        EntityChanged = 1
    }
}
