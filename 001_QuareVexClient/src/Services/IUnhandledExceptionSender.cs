/*
 * Declares an event that passes an exception to every subscribed handler.
 */
namespace QuareVex.Client.Services
{
    public interface IUnhandledExceptionSender
    {
        event EventHandler<Exception> UnhandledExceptionThrown;
    }
}
