// Stand-in for the host platform: the base of the platform's bill operation services (save, submit,
// audit...); a marker here, the operations are declared on the services that extend it.
namespace Kingdee.BOS.Contracts
{
    public interface IOperationService
    {
    }
}
