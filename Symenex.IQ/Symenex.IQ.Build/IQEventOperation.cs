namespace Symenex.IQ.Build
{
    public partial interface IQEventOperation
    {
    }
}
