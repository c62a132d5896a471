namespace Symenex.IQ.Build.Extensions { internal class Placeholder { } }
