/*
 * One-method contract: implementers do their work in Upgrade, which takes and returns nothing.
 */
namespace Facilities.Upgrade
{
    public interface IUpgrade
    {
        void Upgrade();
    }
}
