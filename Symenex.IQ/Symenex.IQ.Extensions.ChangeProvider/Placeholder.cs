namespace Symenex.IQ.Extensions.ChangeProvider { internal class Placeholder { } }
