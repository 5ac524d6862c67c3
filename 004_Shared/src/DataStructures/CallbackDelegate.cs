/*
 * Declares the void callback signature that receives an AsyncResults argument.
 */
namespace Shared.DataStructures
{
    public delegate void CallbackDelegate(AsyncResults yourResults);
}
