namespace Symenex.Helpers.Events
{
    public partial interface IHandle<T>
    {
    }
}
