/*
 * Contract with one callback, OnChanged, taking and returning nothing.
 */
namespace Pelbenor
{
    public interface IPrintProperties
    {
        void OnChanged();
    }
}
