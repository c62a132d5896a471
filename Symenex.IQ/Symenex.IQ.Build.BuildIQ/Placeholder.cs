namespace Symenex.IQ.Build.BuildIQ { internal class Placeholder { } }
