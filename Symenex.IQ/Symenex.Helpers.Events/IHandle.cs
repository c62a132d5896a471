namespace Symenex.Helpers.Events
{
    /// <summary>
    /// Handles an event of type T published by the host.
    /// </summary>
    public interface IHandle<T>
    {
        void Handle(T args);
    }
}
