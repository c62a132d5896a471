namespace Symenex.IQ.Build.LogHelpers { internal class Placeholder { } }
