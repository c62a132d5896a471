namespace Symenex.Helpers { internal class Placeholder { } }
