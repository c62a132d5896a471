namespace Symenex.IQ.Build.Utils { internal class Placeholder { } }
